namespace Tallenex.ModelExporter.HardCore.Auth.Data
{
    /// <summary>
    /// The cloud project a model is linked to.
    /// </summary>
    public class ProjectData
    {
        public string ProjectIdentifier { get; set; }

        public string Endpoint { get; set; }
    }
}
