/*
 * Builds sync data for elements by guid, as a task, directly, or from a delta map, reporting
 * progress through an event.
 */
using Tallenex.ModelExporter.HardCore.CloudAPI.Data;
using Tallenex.ModelExporter.HardCore.UserInterface;

namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface IDtoExtractor
    {
        event EventHandler<ProgressEventArgs> Progress;

        Task<ModelSyncDto> GetSyncDataAsync(IEnumerable<string> guids, CancellationTokenSource token);

        ModelSyncDto GetImportData(IEnumerable<string> guids, CancellationTokenSource tokenSource);

        ModelSyncDto GetSyncData(Dictionary<string, SyncAction> delta);
    }
}
