/*
 * Unhides the given elements in one view, passing the ids straight on.
 */
using Autodesk.Revit.DB;

namespace Tallenex.ElementUtils
{
    public static class ViewUtils
    {
        public static void UnHideElements(View view, List<ElementId> elementIds)
        {
            view.UnhideElements(elementIds);
        }
    }
}
