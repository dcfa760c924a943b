/*
 * Finds non-type elements in a set of built-in categories and returns them as unique ids or as
 * element models from the injected factory. When no category set is passed, the set comes from the
 * predefined categories given at construction. GetBaseFilter builds the instance-and-category
 * filter that every query here uses. The Task-returning methods run their work through the
 * executor.
 */
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Services
{
    public class RevitFilteredElementProvider : IFilteredElementProvider
    {
        Document doc;
        IAsyncExecutor exe;
        IElementModelFactory factory;
        BuiltInCategory[] predefinedCategories;

        public RevitFilteredElementProvider(Document doc, IAsyncExecutor exe, IElementModelFactory factory, BuiltInCategory[] predefinedCategories)
        {
            this.predefinedCategories = predefinedCategories;
            this.exe = exe;
            this.doc = doc;
            this.factory = factory;
        }

        private ElementFilter GetBaseFilter(BuiltInCategory[] categories = null)
        {
            // A null argument means the default set, as in GetAllModelElements, which passes none.
            if (categories ==  null)
                categories = this.predefinedCategories;
            ElementMulticategoryFilter categoryFilter = new ElementMulticategoryFilter(categories);
            ElementIsElementTypeFilter instanceFilter = new ElementIsElementTypeFilter(true);
            return new LogicalAndFilter(instanceFilter, categoryFilter);
        }

        public IElementModel[] GetAllModelElements()
        {
            var collector = new FilteredElementCollector(doc);
            var filter = GetBaseFilter();
            // Ids are converted with IntOrLong so that the long overload of factory.GetItems can
            // look them up again.
            var ids = collector.WherePasses(filter).ToElementIds().Select(x => x.IntOrLong()).ToArray();
            return factory.GetItems(ids).ToArray();
        }

        public Task<string[]> GetElementGuidsFromCategories(IEnumerable<CategoryModel> categoryModels)
        {
            return exe.Run(() =>
            {
                var collector = new FilteredElementCollector(doc);
                // Only checked categories count here, while GetElementsFromCategories below uses
                // every model regardless of IsChecked.
                var categories = categoryModels.Where(x => x.IsChecked).Select(x => (BuiltInCategory)x.InternalId).ToArray();
                // No category gives no elements; the category filter takes no empty list.
                if (categories.Length == 0) return new string[0];
                var baseFilter = GetBaseFilter(categories);
                // The unique ids come from the collected elements directly, with no factory models
                // built.
                return collector.WherePasses(baseFilter).ToElements().Select(x => x.UniqueId).ToArray();
            });
        }

        public Task<IElementModel[]> GetElementsFromCategoriesAsync(IEnumerable<CategoryModel> categoryModels)
        {
            // Hands the synchronous method to the executor and returns its task without awaiting
            // it.
            return exe.Run(() => GetElementsFromCategories(categoryModels));
        }

        public IElementModel[] GetElementsFromCategories(IEnumerable<CategoryModel> categoryModels)
        {
            var collector = new FilteredElementCollector(doc);
            var categories = categoryModels.Select(x => (BuiltInCategory)x.InternalId).ToArray();
            // An empty category list returns an empty array before any filter is built, matching
            // the guard above.
            if (categories.Length == 0) return new IElementModel[0];
            var baseFilter = GetBaseFilter(categories);
            var ids = collector.WherePasses(baseFilter).ToElementIds().Select(x => x.IntOrLong()).ToArray();
            // The factory's synchronous GetItems runs here, inside whatever executor call invoked
            // this method.
            return factory.GetItems(ids).ToArray();
        }

        
    }
}
