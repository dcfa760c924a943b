using Tallenex.ModelExporter.HardCore.CloudAPI.Data;
using Tallenex.ModelExporter.HardCore.Interfaces;

namespace Tallenex.Revit.Core.Services;

/// <summary>
///   Класс хранит в себе дельту для синхронизации
/// </summary>
public class RevitSyncCache : ISyncCache
{
  private IDtoExtractor extractor;
  private int[] categoryWhitelist;
  public RevitSyncCache(IDtoExtractor extractor)
  {
    this.extractor = extractor;
    delta = new Dictionary<string, SyncAction>(1000);
  }

  private Dictionary<string, SyncAction> delta;
  public Dictionary<string, SyncAction> DeltaMap => delta;

  /// <param name="guids"></param>
  /// <param name="action">Действие с элементом модифицирован , ремувед</param>
  public void AddChanges(IEnumerable<string> guids, SyncAction action)
  {
    // A later action for the same guid replaces the earlier one, so only the last reported change
    // of each element is kept.
    foreach (string guid in guids)
    {
      if (delta.ContainsKey(guid))
      {
        delta[guid]=action;
      }
      else
      {
        delta.Add(guid, action);
      }
    }
  }

  /// <summary>
  ///   Create model dto for server
  /// </summary>
  /// <returns></returns>
  public ModelSyncDto GetDeltaModel()
  {
    // The delta is handed over as it stands and is not cleared here, so it keeps growing until
    // something outside empties it.
    return extractor.GetSyncData(delta);
  }

  /// <summary>
  ///   Клиент кеш отдает в серверный
  /// </summary>
  /// <param name="map"></param>
  public void MergeChanges(Dictionary<string, SyncAction> map)
  {
    // Entries from the incoming map overwrite local ones with the same guid, and local entries not
    // in the map are kept.
    foreach (string itemKey in map.Keys)
    {
      if (delta.ContainsKey(itemKey))
        delta[itemKey] = map[itemKey];
      else
      {
        delta.Add(itemKey, map[itemKey]);
      }
    }
  }
}
