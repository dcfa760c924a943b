/*
 * Looks up an element in the given document by its unique id string.
 */
using Autodesk.Revit.DB;

namespace Tallenex.ElementUtils
{
    public static class CollectorUtils
    {
        public static Element GetElement(Document document, string uniqueId)
        {
            return document.GetElement(uniqueId);
        }
    }
}
