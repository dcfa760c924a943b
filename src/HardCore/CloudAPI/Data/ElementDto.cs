/*
 * One element in a sync: id, create or delete action, category and parameter values.
 */
namespace Tallenex.ModelExporter.HardCore.CloudAPI.Data
{
    public class ElementDto
    {
        public string UniqueId { get; set; }

        public SyncAction Action { get; set; }

        public string Category { get; set; }

        public List<ParameterSyncDto> Parameters { get; set; }
    }
}
