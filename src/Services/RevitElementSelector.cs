/*
 * Drives the Revit UI selection from element unique id strings and reads it back as unique ids.
 * The single and multiple select calls and UnselectElement run through the executor and do nothing
 * while SelectionSuspended is true. SelectOneMore and UnselectElement edit the tracked
 * selectedElements list and push the whole list to the document, and SelectMany replaces that
 * list. SelectOne sets the document selection directly and leaves the tracked list alone, so a
 * later SelectOneMore rebuilds the selection from the older tracked list. PickElements gathers
 * elements one click at a time until the user cancels.
 */
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.Core.Extentions;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace Tallenex.Revit.Core.Services
{
    public class RevitElementSelector : IElementSelector, ISimpleSelector
    {
        UIDocument activeDoc;
        List<ElementId> selectedElements;
        IAsyncExecutor executor;

        public bool SelectionSuspended { get; set; }

        public RevitElementSelector(UIDocument activeDoc, IAsyncExecutor executor)
        {
            this.executor = executor;
            this.activeDoc = activeDoc;
            this.selectedElements = new List<ElementId>();
        }

        /// <summary>
        /// The tracked list is cleared first and the document selection is then set from the empty
        /// list, so nothing stays selected.
        /// </summary>
        public void ClearSelection()
        {
            // Unlike the other selection changes, this is not gated by SelectionSuspended, and the
            // task from executor.Run is discarded rather than returned.
            executor.Run(() =>
            {
                selectedElements.Clear();
                activeDoc.Selection.SetElementIds(selectedElements);
            });
        }

        public async Task<string[]> GetSelectedAsync()
        {
            return await executor.Run(() => GetSelected());
        }

        public string[] GetSelected()
        {
            var ids = activeDoc.Selection.GetElementIds();
            var list = new List<Element>(ids.Count);
            foreach (var id in ids)
            {
                list.Add(activeDoc.Document.GetElement(id));
            }
            // Reads the live document selection, not the tracked list, so it also reflects
            // selections made directly in Revit.
            return list.Select(x => x.UniqueId).ToArray();
        }

        public void SelectOneMore(string guid)
        {
            if (!SelectionSuspended)
                executor.Run(() =>
                {
                    var el = activeDoc.Document.GetElement(guid);
                    // List.Add keeps duplicates, so selecting the same guid twice adds its id
                    // twice.
                    selectedElements.Add(el.Id);
                    activeDoc.Selection.SetElementIds(selectedElements);
                });
        }

        public void SelectMany(IEnumerable<string> guids)
        {
            if (!SelectionSuspended)
                executor.Run(() =>
                {
                    // Distinct drops repeated guids before lookup, and the new list replaces the
                    // tracked one instead of extending it.
                    selectedElements = activeDoc.Document.GetElementIds(guids.Distinct()).ToList();
                    activeDoc.Selection.SetElementIds(selectedElements);
                });
        }

        public void SelectOne(string guid)
        {
            if (!SelectionSuspended)
                executor.Run(() =>
                {
                    var el = activeDoc.Document.GetElement(guid);
                    // Only this element ends up selected in the document, while selectedElements
                    // keeps its earlier contents.
                    activeDoc.Selection.SetElementIds(new ElementId[] { el.Id });
                });
        }

        public void UnselectElement(string guid)
        {
            if (!SelectionSuspended)
                executor.Run(() =>
                {
                    var el = activeDoc.Document.GetElement(guid);
                    // List.Remove removes only the first occurrence of the id.
                    selectedElements.Remove(el.Id);
                    activeDoc.Selection.SetElementIds(selectedElements);
                });
        }

        public async Task<string[]> PickElements()
        {
            return await executor.Run(() =>
            {
                return CustomPicker();
            });
        }

        /// <summary>
        /// Picks several elements in one PickObjects session and maps each reference to its
        /// element's UniqueId.
        /// </summary>
        private string[] RevitPicker()
        {
            IList<Reference> selection = activeDoc.Selection.PickObjects(ObjectType.Element);
            var selectedGuids = selection.Select(x => activeDoc.Document.GetElement(x.ElementId).UniqueId);
            return selectedGuids.ToArray();
        }

        private string[] CustomPicker()
        {
            // Unique ids are collected in the order the user clicks.
            var list = new List<string>(5);
            try
            {
                // The loop exits only through the cancellation exception below; any other
                // exception leaves the method and the temporary hides stay in place.
                while (true)
                {
                    var selection = activeDoc.Selection.PickObject(ObjectType.Element);
                    var el = activeDoc.Document.GetElement(selection.ElementId);
                    // Hiding each picked element in the active view takes it out of the way, so
                    // the next click reaches a different element.
                    activeDoc.ActiveView.HideElementTemporary(selection.ElementId);
                    list.Add(el.UniqueId);
                }
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Turning off temporary hide/isolate mode brings back every element hidden during
                // picking, along with any temporary hide active before picking began.
                activeDoc.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                return list.ToArray();
            }
        }

        public Task Select(string[] guids)
        {
            // SelectMany goes through executor.Run itself, so this queues a call that queues the
            // actual selection change.
            return executor.Run(() => SelectMany(guids));
        }
    }
}
