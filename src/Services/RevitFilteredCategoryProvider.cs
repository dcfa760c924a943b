/*
 * Collects unique ids of non-type elements by built-in category and builds the categories offered
 * for filtering. GetFilterCategories walks a fixed list of built-in categories, keeps those the
 * document defines, wraps each one in a CategoryModel, fills its ElementGuids through the
 * single-category overload, and drops any with no elements. A CategoryModel stores the category's
 * numeric id in InternalId, and the lookups cast it back to BuiltInCategory.
 */
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Tallenex.Revit.Core.Services
{
    public class RevitFilteredCategoryProvider : IFilteredCategoryProvider
    {
        Document doc;
        IAsyncExecutor exe;

        public RevitFilteredCategoryProvider(Document doc, IAsyncExecutor exe)
        {
            this.exe = exe;
            this.doc = doc;
        }

        public async Task<string[]> GetElementGuidsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels)
        {
            return await exe.Run(() => GetElementGuidsFromCategories(categoryModels));
        }

        public string[] GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels)
        {
            var collector = new FilteredElementCollector(doc);
            // Every model counts here, whatever its IsChecked state.
            var categories = categoryModels.Select(x => (BuiltInCategory)x.InternalId).ToArray();
            var categoryFilter = new ElementMulticategoryFilter(categories);
            // Passing true inverts the filter, so element types are excluded and only instances
            // pass.
            var instanceFilter = new ElementIsElementTypeFilter(true);
            var logicalFilter = new LogicalAndFilter(instanceFilter, categoryFilter);
            // The results are returned in collector order, and the same element cannot appear
            // twice even if categories repeat.
            return collector.WherePasses(logicalFilter).ToElements().Select(x => x.UniqueId).ToArray();
        }

        public string[] GetElementGuidsFromCategories(CategoryModel categoryModel)
        {
            var collector = new FilteredElementCollector(doc);
            var category = (BuiltInCategory)categoryModel.InternalId;
            var instanceFilter = new ElementIsElementTypeFilter(true);
            ElementCategoryFilter categoryFilter = new ElementCategoryFilter(category);
            LogicalAndFilter logicalFilter = new LogicalAndFilter(instanceFilter, categoryFilter);
            return collector.WherePasses(logicalFilter).ToElements().Select(x => x.UniqueId).ToArray();
        }

        public CategoryModel[] GetFilterCategories()
        {
            var allowedCategories = InfiniConstants.BimNavigatorHardCodedCategories
                .Select(x => doc.Settings.Categories.get_Item(x))
                .Where(x => x != null);

            var categoryModels = allowedCategories
                .Select(x => new CategoryModel(x.Name, Enum.GetName(typeof(BuiltInCategory), x.Id.IntOrLong()), x.Id.IntOrLong()))
                .ToArray();

            foreach (var categoryModel in categoryModels)
            {
                categoryModel.ElementGuids = GetElementGuidsFromCategories(categoryModel);
            }
            // Categories whose ElementCount is zero are left out of the result.
            return categoryModels.Where(x => x.ElementCount > 0).ToArray();
        }
    }
}
