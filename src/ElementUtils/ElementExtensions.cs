/*
 * Element helpers: find a parameter by name on the instance or else on its type, and test an
 * element's category against a built-in one.
 */
using Autodesk.Revit.DB;
using Tallenex.Utilities.Extensions;

namespace Tallenex.ElementUtils
{
    public static class ElementExtensions
    {
        /// <summary>
        /// The instance's parameter of that name, else its type's, else null.
        /// </summary>
        public static object GetParameter_InstanceOrType(this Element element, string name)
        {
            // Instance parameters win; the type is fetched through GetTypeId only when the
            // instance has no parameter of that name.
            return element.LookupParameter(name) ?? element.Document.GetElement(element.GetTypeId())?.LookupParameter(name);
        }

        public static bool IsElementOfCategory(this Element element, BuiltInCategory category)
        {
            return element.Category != null && element.Category.Id.IntOrLong() == (long)category;
        }
    }
}
