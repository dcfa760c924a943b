// Stand-in for Revit's API: the document (an in-memory model built in code), its categories,
// transactions and export ids.
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly object sync = new object();
        private readonly List<Element> elements = new List<Element>();
        private readonly Dictionary<ElementId, Element> byId = new Dictionary<ElementId, Element>();
        private readonly Dictionary<string, Element> byUniqueId = new Dictionary<string, Element>();
        private readonly Dictionary<string, InternalDefinition> definitions = new Dictionary<string, InternalDefinition>();
        private readonly Units units = new Units();
        private Transaction openTransaction;
        private Zone defaultZone;
        private long nextId = 1000;

        /// <summary>An empty model: every built-in category, project information, metric units.</summary>
        public Document()
        {
            // Revit's Document has no public constructor, since documents come from the
            // application; here a caller builds the model directly.
            Settings = new Settings();
            PrintManager = new PrintManager();
            ProjectInformation = new ProjectInfo(this);
        }

        public Settings Settings { get; }
        public ProjectInfo ProjectInformation { get; }
        public PrintManager PrintManager { get; }
        public View ActiveView { get; set; }

        public bool IsModifiable
        {
            get { lock (sync) return openTransaction != null; }
        }

        public Element GetElement(ElementId id)
        {
            // A null id gives null here, as does a null unique id below; Revit throws
            // ArgumentNullException for a null argument.
            lock (sync)
                return id is not null && byId.TryGetValue(id, out var e) ? e : null;
        }

        public Element GetElement(string uniqueId)
        {
            lock (sync)
                return uniqueId != null && byUniqueId.TryGetValue(uniqueId, out var e) ? e : null;
        }

        public Units GetUnits() => units;

        /// <summary>DWF export: writes a small text file at folder/name that names the views.</summary>
        public bool Export(string folder, string name, ViewSet views, DWFExportOptions options)
        {
            if (views == null || views.Size == 0)
                throw new ArgumentException("No views to export.", nameof(views));
            var lines = new List<string> { "DWF export", $"CropBoxVisible: {options?.CropBoxVisible}, ExportingAreas: {options?.ExportingAreas}" };
            foreach (View view in views)
                lines.Add("View: " + view.Name);
            File.WriteAllLines(Path.Combine(folder, name), lines);
            return true;
        }

        internal void Register(Element element, out ElementId id, out string uniqueId)
        {
            lock (sync)
            {
                id = new ElementId(nextId++);
                uniqueId = Guid.NewGuid().ToString() + "-" + id.Value.ToString("x8");
                elements.Add(element);
                byId[id] = element;
                byUniqueId[uniqueId] = element;
            }
        }

        internal List<Element> Snapshot()
        {
            lock (sync)
                return new List<Element>(elements);
        }

        /// <summary>One definition per built-in parameter, project parameter name or shared GUID.</summary>
        internal InternalDefinition GetDefinition(string key, Func<ElementId, InternalDefinition> create)
        {
            lock (sync)
            {
                if (!definitions.TryGetValue(key, out var definition))
                    definitions[key] = definition = create(new ElementId(nextId++));
                return definition;
            }
        }

        internal Zone DefaultZone
        {
            get { return defaultZone ??= new Zone(this, "Default"); }
        }

        internal bool TryOpen(Transaction transaction)
        {
            lock (sync)
            {
                if (openTransaction != null)
                    return false;
                openTransaction = transaction;
                return true;
            }
        }

        internal void Close(Transaction transaction)
        {
            lock (sync)
            {
                if (openTransaction == transaction)
                    openTransaction = null;
            }
        }

        internal void EnsureModifiable()
        {
            if (!IsModifiable)
                throw new InvalidOperationException("Attempt to modify the model outside of a transaction.");
        }
    }

    public class Settings
    {
        internal Settings()
        {
            Categories = new Categories();
        }

        public Categories Categories { get; }
    }

    /// <summary>One Category per declared BuiltInCategory.</summary>
    public class Categories : System.Collections.IEnumerable
    {
        private readonly Dictionary<BuiltInCategory, Category> all = new Dictionary<BuiltInCategory, Category>();

        internal Categories()
        {
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                all[bic] = new Category(bic);
        }

        public Category get_Item(BuiltInCategory categoryId) => all.TryGetValue(categoryId, out var c) ? c : null;
        public System.Collections.IEnumerator GetEnumerator() => all.Values.GetEnumerator();
    }

    public class Category
    {
        private static readonly Dictionary<BuiltInCategory, string> names = new Dictionary<BuiltInCategory, string>
        {
            { BuiltInCategory.OST_PipeCurves, "Pipes" },
            { BuiltInCategory.OST_DuctCurves, "Ducts" },
            { BuiltInCategory.OST_MEPSpaces, "Spaces" },
            { BuiltInCategory.OST_StructConnections, "Structural Connections" },
            { BuiltInCategory.OST_GenericModel, "Generic Models" }
        };

        /// <summary>
        /// Names come from the table or from the enum text, always in English; Revit gives category
        /// names in the language of the user interface.
        /// </summary>
        internal Category(BuiltInCategory bic)
        {
            BuiltInCategory = bic;
            Id = new ElementId(bic);
            // OST_StructuralFraming -> "Structural Framing"
            Name = names.TryGetValue(bic, out var name) ? name
                : Regex.Replace(bic.ToString().Substring(4).Replace('_', ' '), "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
            CategoryType = bic switch
            {
                BuiltInCategory.OST_Levels or BuiltInCategory.OST_Sheets or BuiltInCategory.OST_Views => CategoryType.Annotation,
                BuiltInCategory.OST_ProjectInformation => CategoryType.Internal,
                _ => CategoryType.Model
            };
        }

        public ElementId Id { get; }
        public string Name { get; }
        public CategoryType CategoryType { get; }
        public BuiltInCategory BuiltInCategory { get; }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private string name;
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document) : this(document, null)
        {
        }

        public Transaction(Document document, string name)
        {
            this.document = document ?? throw new ArgumentNullException(nameof(document));
            this.name = name;
        }

        public TransactionStatus Start() => Start(name);

        /// <summary>Started, or Error when another transaction is open in the document.</summary>
        public TransactionStatus Start(string transactionName)
        {
            if (status == TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has already been started.");
            // Any name is taken here, null or empty included; Revit refuses to start a transaction
            // that has no non-empty name.
            name = transactionName;
            // When another transaction is open, the result is Error and nothing throws; Revit
            // throws InvalidOperationException instead.
            status = document.TryOpen(this) ? TransactionStatus.Started : TransactionStatus.Error;
            return status;
        }

        public TransactionStatus Commit() => Close(TransactionStatus.Committed);
        public TransactionStatus RollBack() => Close(TransactionStatus.RolledBack);
        public TransactionStatus GetStatus() => status;

        public void Dispose()
        {
            if (status == TransactionStatus.Started)
                RollBack();
        }

        private TransactionStatus Close(TransactionStatus result)
        {
            if (status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction has not been started.");
            document.Close(this);
            return status = result;
        }
    }

    public static class ExportUtils
    {
        /// <summary>A GUID derived from the element's UniqueId, so stable per element.</summary>
        public static Guid GetExportId(Document document, ElementId elementId)
        {
            var element = document.GetElement(elementId)
                ?? throw new ArgumentException("The element does not exist in the document.", nameof(elementId));
            return new Guid(MD5.HashData(Encoding.UTF8.GetBytes(element.UniqueId)));
        }
    }
}
