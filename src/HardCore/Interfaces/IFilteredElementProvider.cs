/*
 * Gives rows or guids for the whole model or for chosen categories, some of the calls as tasks.
 */
namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface IFilteredElementProvider
    {
        IElementModel[] GetAllModelElements();

        Task<string[]> GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels);

        Task<IElementModel[]> GetElementsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels);

        IElementModel[] GetElementsFromCategories(IEnumerable<CategoryModel> categoryModels);
    }
}
