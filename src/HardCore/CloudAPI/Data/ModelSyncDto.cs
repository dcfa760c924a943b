namespace Tallenex.ModelExporter.HardCore.CloudAPI.Data
{
    /// <summary>
    /// What is sent to the cloud: the elements and the categories they belong to.
    /// </summary>
    public class ModelSyncDto
    {
        public CategoryDto[] Categories { get; set; }

        public ElementDto[] Elements { get; set; }
    }
}
