/*
 * Lists the categories offered for export and gives the element guids of chosen categories,
 * directly or as a task.
 */
namespace Tallenex.ModelExporter.HardCore.Interfaces
{
    public interface IFilteredCategoryProvider
    {
        Task<string[]> GetElementGuidsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels);

        string[] GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels);

        string[] GetElementGuidsFromCategories(CategoryModel categoryModel);

        CategoryModel[] GetFilterCategories();
    }
}
