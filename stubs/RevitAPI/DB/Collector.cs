// Stand-in for Revit's API: element collection and filters over the in-memory document.

namespace Autodesk.Revit.DB
{
    /// <summary>The document's elements in id order that pass every filter applied.</summary>
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private readonly Document document;
        private readonly List<ElementFilter> filters = new List<ElementFilter>();

        public FilteredElementCollector(Document document)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            filters.Add(filter ?? throw new ArgumentNullException(nameof(filter)));
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public IList<Element> ToElements() => this.ToList();
        public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();

        /// <summary>
        /// With no filter applied this yields every element of the document; Revit throws
        /// InvalidOperationException when a collector with no filter is iterated.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() =>
            document.Snapshot().Where(e => filters.All(f => f.PassesFilter(e))).GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId categoryId;

        public ElementCategoryFilter(BuiltInCategory category)
        {
            categoryId = new ElementId(category);
        }

        public override bool PassesFilter(Element element) => element.Category?.Id == categoryId;
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<ElementId> categoryIds;

        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories)
            : this(categories.Select(c => new ElementId(c)).ToList())
        {
        }

        public ElementMulticategoryFilter(ICollection<ElementId> categoryIds)
        {
            if (categoryIds.Count == 0)
                throw new ArgumentException("The list of categories is empty.", nameof(categoryIds));
            this.categoryIds = new HashSet<ElementId>(categoryIds);
        }

        public override bool PassesFilter(Element element) => element.Category != null && categoryIds.Contains(element.Category.Id);
    }

    /// <summary>Passes element types; inverted, passes everything else.</summary>
    public class ElementIsElementTypeFilter : ElementFilter
    {
        private readonly bool inverted;

        public ElementIsElementTypeFilter(bool inverted = false)
        {
            this.inverted = inverted;
        }

        public override bool PassesFilter(Element element) => (element is ElementType) != inverted;
    }

    /// <summary>Passes elements of the class or a subclass.</summary>
    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;

        public ElementClassFilter(Type type)
        {
            this.type = type ?? throw new ArgumentNullException(nameof(type));
        }

        public override bool PassesFilter(Element element) => type.IsInstanceOfType(element);
    }

    public class LogicalAndFilter : ElementFilter
    {
        private readonly ElementFilter first;
        private readonly ElementFilter second;

        public LogicalAndFilter(ElementFilter filter1, ElementFilter filter2)
        {
            first = filter1 ?? throw new ArgumentNullException(nameof(filter1));
            second = filter2 ?? throw new ArgumentNullException(nameof(filter2));
        }

        public override bool PassesFilter(Element element) => first.PassesFilter(element) && second.PassesFilter(element);
    }
}
