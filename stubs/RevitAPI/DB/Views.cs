// Stand-in for Revit's API: views with hidden and temporarily hidden/isolated elements, and
// printing/DWF options (a printer is a device: printing to file writes a small text file).
using System.IO;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates Revit views by only recording hidden, temporarily hidden and isolated element ids
    /// in sets. Nothing is drawn or redrawn.
    /// </summary>
    public class View : Element
    {
        private readonly HashSet<ElementId> hidden = new HashSet<ElementId>();
        private readonly HashSet<ElementId> temporarilyHidden = new HashSet<ElementId>();
        private HashSet<ElementId> isolated;

        public View(Document document, string name) : this(document, BuiltInCategory.OST_Views, name)
        {
        }

        protected View(Document document, BuiltInCategory category, string name) : base(document, category)
        {
            Name = name;
        }

        /// <summary>Stand-in: the ids hidden by the temporary hide/isolate mode.</summary>
        public IReadOnlyCollection<ElementId> TemporarilyHiddenIds => temporarilyHidden.ToList();

        /// <summary>Stand-in: the ids isolated by the temporary hide/isolate mode (empty when none).</summary>
        public IReadOnlyCollection<ElementId> TemporarilyIsolatedIds => isolated?.ToList() ?? new List<ElementId>();

        public void HideElements(ICollection<ElementId> elementIds)
        {
            Document.EnsureModifiable();
            hidden.UnionWith(Check(elementIds));
        }

        public void UnhideElements(ICollection<ElementId> elementIds)
        {
            Document.EnsureModifiable();
            hidden.ExceptWith(Check(elementIds));
        }

        public void HideElementsTemporary(ICollection<ElementId> elementIds) => temporarilyHidden.UnionWith(Check(elementIds));

        public void HideElementTemporary(ElementId elementId) => HideElementsTemporary(new[] { elementId });

        public void IsolateElementsTemporary(ICollection<ElementId> elementIds) => isolated = new HashSet<ElementId>(Check(elementIds));
        public bool IsTemporaryHideIsolateActive() => temporarilyHidden.Count > 0 || isolated != null;

        /// <summary>
        /// Revit turns off only the mode it is given. Here the mode is ignored, and any mode clears
        /// both temporary hide and isolate.
        /// </summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            temporarilyHidden.Clear();
            isolated = null;
        }

        internal bool IsHiddenPermanently(ElementId id) => hidden.Contains(id);

        private ICollection<ElementId> Check(ICollection<ElementId> elementIds)
        {
            ArgumentNullException.ThrowIfNull(elementIds);
            if (elementIds.Any(id => Document.GetElement(id) == null))
                throw new ArgumentException("One or more ids are not elements of the document.", nameof(elementIds));
            return elementIds;
        }
    }

    public class ViewSheet : View
    {
        public ViewSheet(Document document, string name) : base(document, BuiltInCategory.OST_Sheets, name)
        {
        }
    }

    public class ViewSet : System.Collections.IEnumerable
    {
        private readonly List<View> views = new List<View>();
        public int Size => views.Count;

        public bool Insert(View item)
        {
            if (item == null || views.Contains(item))
                return false;
            views.Add(item);
            return true;
        }

        public System.Collections.IEnumerator GetEnumerator() => views.GetEnumerator();
    }

    public class PrintManager
    {
        internal PrintManager()
        {
        }

        public string PrinterName { get; private set; } = string.Empty;
        public bool PrintToFile { get; set; }
        public string PrintToFileName { get; set; }
        public PrintRange PrintRange { get; set; } = PrintRange.Current;

        public void SelectNewPrintDriver(string printerName)
        {
            PrinterName = printerName ?? throw new ArgumentNullException(nameof(printerName));
        }

        /// <summary>Printing to file writes a small text file at PrintToFileName naming the view.</summary>
        public bool SubmitPrint(View view)
        {
            ArgumentNullException.ThrowIfNull(view);
            // Revit sends the view to the selected printer. Here, without PrintToFile, nothing is
            // printed and the call still returns true.
            if (!PrintToFile)
                return true;
            if (string.IsNullOrEmpty(PrintToFileName))
                throw new InvalidOperationException("PrintToFileName is not set.");
            File.WriteAllLines(PrintToFileName, new[] { "Printed on " + PrinterName, "Range: " + PrintRange, "View: " + view.Name });
            return true;
        }
    }

    public class DWFExportOptions
    {
        public bool CropBoxVisible { get; set; }
        public bool ExportingAreas { get; set; }
    }
}
