/*
 * Converts ElementId to and from its long Value: IntOrLong reads it, ElementIdWrapper.Create
 * builds an id from one.
 */
using Autodesk.Revit.DB;

namespace Tallenex.Utilities.Extensions
{
    public static class ElementIdExtensions
    {
        public static long IntOrLong(this ElementId id)
        {
            return id.Value;
        }
    }

    public static class ElementIdWrapper
    {
        public static ElementId Create(long id)
        {
            return new ElementId(id);
        }
    }
}
