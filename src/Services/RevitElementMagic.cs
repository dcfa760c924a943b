/*
 * Changes and reads element visibility in the active Revit view for elements given by unique id,
 * each call running its work through the injected executor. Every guid is resolved through
 * GetElementId, which expands an assembly instance into its lowest-level subcomponents and turns
 * lookup failure into an empty list, so the hide, unhide, isolate and visibility calls skip
 * unknown guids. Permanent hide and unhide go through the active view's hide calls and ViewUtils.
 * Temporary hide and isolate use the view's temporary mode, which ResetTempView turns off.
 * Failures inside the hide and unhide paths are written to the console instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using Tallenex.ElementUtils;
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.Revit.Core.Executors.Executors;

namespace Tallenex.Revit.Core.Services
{
    public class RevitElementMagic : IElementMagic, IDisposable
    {
        #region Private Fields

        private readonly UIDocument uiDoc;
        /// <summary>
        /// Disposed by Dispose only when it is a RevitIdlingAsyncEventExecutor.
        /// </summary>
        private IAsyncExecutor exe;

        #endregion Private Fields

        public RevitElementMagic(UIDocument uiDocument, IAsyncExecutor exe)
        {
            this.exe = exe;
            uiDoc = uiDocument;
        }

        /// <summary>
        /// The executor task is not awaited, so the caller cannot see when the unhide finishes or
        /// whether it threw.
        /// </summary>
        public void UnhideElement(string guid)
        {
            exe.Run(() =>
            {
                var ids = GetElementId(guid);
                UnhideElements(ids);
            }).ConfigureAwait(false);
        }

        public async Task ShowElements(string[] guidList)
        {
            await exe.Run(() =>
            {
                foreach (var guid in guidList)
                {
                    var ids = GetElementId(guid);
                    UnhideElements(ids);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only InvalidOperationException from ViewUtils is caught and logged; any other exception
        /// propagates out of the executor task.
        /// </summary>
        private void UnhideElements(List<ElementId> listToUnhide)
        {
            // GetElementId gives an empty list when lookup fails, so there is nothing to unhide.
            // A null list means the same.
            if (listToUnhide == null) return;
            if (listToUnhide.Count == 0) return;
            try
            {
                ViewUtils.UnHideElements(uiDoc.ActiveView, listToUnhide);
            }
            catch (InvalidOperationException ioe)
            {
                Console.WriteLine("Failed to unhide list of elements {0}", ioe.Message);
            }
        }

        public async Task HideElements(string[] guidList)
        {
            await exe.Run(() =>
            {
                foreach (var guid in guidList)
                {
                    var ids = GetElementId(guid);
                    HideElements(ids);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Every resolved id across all guids is isolated in one call, and the view is then
        /// refreshed.
        /// </summary>
        public async Task IsolateElements(string[] guids)
        {
            await exe.Run(() =>
            {
                // An unknown guid adds no ids.
                var ids = guids.SelectMany(x => GetElementId(x)).ToArray();
                uiDoc.Document.ActiveView.IsolateElementsTemporary(ids);
                uiDoc.RefreshActiveView();

            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the unhide path, any exception from the view's hide call is caught and logged.
        /// </summary>
        private void HideElements(List<ElementId> listToHide)
        {
            try
            {
                if (listToHide == null) return;
                if (listToHide.Count == 0) return;
                uiDoc.Document.ActiveView.HideElements(listToHide);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to hide list of elements {0}", ex.Message);
            }
        }

        /// <summary>
        /// Fire-and-forget like the string overload. A null element throws inside the try and ends
        /// up logged, not thrown.
        /// </summary>
        public void UnhideElement(Element element)
        {
            exe.Run(() =>
            {
                try
                {
                    if (element == null) throw new ArgumentNullException();

                    var elementId = GetElementId(element);
                    // GetElementId gives null after logging its own failure, which makes this a
                    // no-op.
                    if (elementId == null) return;
                    uiDoc.Document.ActiveView.UnhideElements(elementId);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Failed to unhide element {0}", ex.Message);
                }
            }).ConfigureAwait(false);
        }

        public async Task HideElement(string guid)
        {
            await exe.Run(() =>
            {
                var ids = GetElementId(guid);
                HideElements(ids);
            }).ConfigureAwait(false);
        }

        #region private methods

        /// <summary>
        /// Returns an empty list if the guid resolves to no element. The Element overload logs the
        /// null argument and gives null, which is turned into no ids here.
        /// </summary>
        private List<ElementId> GetElementId(string guid)
        {
            return GetElementId(uiDoc.Document.GetElement(guid)) ?? new List<ElementId>();
        }

        /// <summary>
        /// An assembly instance is fetched again by UniqueId and replaced by its lowest-level
        /// subcomponents; any other element contributes its own id. Any exception is logged and
        /// yields null.
        /// </summary>
        private List<ElementId> GetElementId(Element revitElement)
        {
            try
            {
                if (revitElement == null) throw new ArgumentNullException();
                var result = new List<ElementId>();
                if (revitElement is AssemblyInstance)
                {
                    var asmInstance = CollectorUtils.GetElement(uiDoc.Document, revitElement.UniqueId) as AssemblyInstance;
                    var subcomponents = new List<Element>();
                    AssemblyUtils.GetAllLowestLevelSubcomonents(asmInstance, ref subcomponents);
                    result.AddRange(subcomponents.Select(element => element.Id));
                }
                else
                {
                    result.Add(revitElement.Id);
                }
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to Get Element Id {0}", ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Same expansion as the single-element overload applied to each list item. One failure
        /// anywhere discards the whole result and returns null.
        /// </summary>
        private List<ElementId> GetElementId(List<Element> listOfRevitElements)
        {
            try
            {
                if (listOfRevitElements == null) throw new ArgumentNullException();
                var result = new List<ElementId>();

                foreach (var revitElement in listOfRevitElements)
                {
                    if (revitElement is AssemblyInstance)
                    {
                        var asmInstance = CollectorUtils.GetElement(uiDoc.Document, revitElement.UniqueId) as AssemblyInstance;
                        var subcomponents = new List<Element>();
                        AssemblyUtils.GetAllLowestLevelSubcomonents(asmInstance, ref subcomponents);
                        result.AddRange(subcomponents.Select(element => element.Id));
                    }
                    else
                    {
                        result.Add(revitElement.Id);
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Failed to Get Elements Id {0}", ex.Message);
                return null;
            }
        }

        #endregion private methods

        /// <summary>
        /// Hides temporarily in the active view, so ResetTempView can undo it.
        /// </summary>
        public async Task HideElementsTemporarel(string[] guids)
        {
            await exe.Run(() =>
            {
                // Same rule as IsolateElements: an unresolved guid adds no ids.
                var elementsId = guids.SelectMany(x => GetElementId(x)).ToArray();
                uiDoc.ActiveView.HideElementsTemporary(elementsId);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Keys are UniqueIds of the expanded elements, so an assembly guid yields entries for its
        /// subcomponents rather than itself. The value is !IsHidden, so true means visible.
        /// Unresolved guids are skipped, and an element reached twice gives one entry.
        /// </summary>
        public async Task<Dictionary<string, bool>> GetElementVisibility(string[] guids)
        {
            return await exe.Run(() =>
            {
                var idsToCheck = guids.SelectMany(x => GetElementId(x)).Distinct();

                // Every id reaching this point came from an element that resolved, so GetElement
                // is expected to find it again.
                var result = idsToCheck.Select(x => uiDoc.Document.GetElement(x))
                                       .Select(x => new { guid = x.UniqueId, visible = !x.IsHidden(uiDoc.ActiveView) })
                                       .ToDictionary(x => x.guid, y => y.visible);

                return result;
            }).ConfigureAwait(false);

        }

        /// <summary>
        /// Only disables temporary hide/isolate when it is active, so calling it with no temporary
        /// mode on does nothing.
        /// </summary>
        public async Task ResetTempView()
        {
            await exe.Run(() =>
                {
                    if (uiDoc.ActiveView.IsTemporaryHideIsolateActive())
                        uiDoc.ActiveView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Any other executor type is left undisposed.
        /// </summary>
        public void Dispose()
        {
            if (exe is RevitIdlingAsyncEventExecutor executor)
                executor.Dispose();
        }

    }
}
