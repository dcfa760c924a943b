/*
 * Keeps a map of guid to sync action, adds or merges changes into it, and builds the sync data for
 * them.
 */
using Tallenex.ModelExporter.HardCore.CloudAPI.Data;

namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface ISyncCache
    {
        Dictionary<string, SyncAction> DeltaMap { get; }

        void AddChanges(IEnumerable<string> guids, SyncAction action);

        ModelSyncDto GetDeltaModel();

        void MergeChanges(Dictionary<string, SyncAction> map);
    }
}
