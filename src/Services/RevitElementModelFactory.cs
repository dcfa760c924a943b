/*
 * Builds one element model per requested identifier, using RevitElementModel for elements found in
 * the document and a MissingElementModel placeholder for the rest. The string overload looks up
 * each unique id and passes it on as given. The long overload looks up a wrapped ElementId and
 * passes the element's UniqueId, so both overloads hand RevitElementModel the same kind of key.
 * The async variants pass the synchronous overloads to the shared executor and await the list they
 * return.
 */
using Tallenex.ModelExporter.HardCore.Interfaces;
using Tallenex.ModelExporter.HardCore.Models;
using Tallenex.Revit.Core.Extentions;
using Tallenex.Revit.Core.Models;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Services
{
    public class RevitElementModelFactory : IElementModelFactory
    {
        Document doc;
        IAsyncExecutor executor;
        ITableHeaders _headers;

        public RevitElementModelFactory(Document doc, IAsyncExecutor executor, ITableHeaders headers)
        {
            this.executor = executor;
            this.doc = doc;
            this._headers = headers;
        }

        public List<IElementModel> GetItems(string[] elementGuids)
        {
            // Exactly one model is added per input entry, so result index i always matches input
            // index i, and duplicate ids give duplicate models.
            var rv = new List<IElementModel>(elementGuids.Length);
            for (int i = 0; i < elementGuids.Length; i++)
            { 
                var el = doc.GetElement(elementGuids[i]);
                IElementModel m;
                // A null lookup still fills the slot with a placeholder, so callers can line
                // results up with their input.
                if (el == null)
                    m = new MissingElementModel();
                else
                    m = new RevitElementModel(elementGuids[i], doc, _headers);
                rv.Add(m);
            }
            return rv;
        }

        /// <summary>
        /// Like the string overload, ids with no element in the document become MissingElementModel
        /// placeholders.
        /// </summary>
        public List<IElementModel> GetItems(long[] elementIds)
        {
            var rv = new List<IElementModel>(elementIds.Length);
            for (int i = 0; i < elementIds.Length; i++)
            {
                var el = doc.GetElement(ElementIdWrapper.Create(elementIds[i]));
                // For example, ids [5, 99] where only 5 exists give [RevitElementModel for 5's
                // UniqueId, MissingElementModel].
                IElementModel m = el == null ? new MissingElementModel() : new RevitElementModel(el.UniqueId, doc, _headers);
                rv.Add(m);
            }
            return rv;
        }

        public async Task<List<IElementModel>> GetElementModelsAsync(string[] elementGuids)
        {
            return await executor.Run(() => GetItems(elementGuids));
        }

        public async Task<List<IElementModel>> GetElementModelsAsync(long[] elementIds)
        {
            return await executor.Run(() => GetItems(elementIds));
        }
    }
}
