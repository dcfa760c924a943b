/*
 * Builds table rows for elements given by unique id or by numeric id, directly or as a task.
 */
namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface IElementModelFactory
    {
        List<IElementModel> GetItems(string[] elementGuids);

        List<IElementModel> GetItems(long[] elementIds);

        Task<List<IElementModel>> GetElementModelsAsync(string[] elementGuids);

        Task<List<IElementModel>> GetElementModelsAsync(long[] elementIds);
    }
}
