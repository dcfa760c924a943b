using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Services
{
    public class RevitElementCategoryCompater : IEqualityComparer<Element>
    {
        /// <summary>
        /// Equal when categories match; elements without a Category are equal to each other, and
        /// GetHashCode maps a null Category to 0.
        /// </summary>
        public bool Equals(Element x, Element y)
        {
            return x.Category?.Id.IntOrLong() == y.Category?.Id.IntOrLong();
        }

        public int GetHashCode(Element obj)
        {
            if (obj.Category == null)
                return 0;
            return obj.Category.Id.IntOrLong().GetHashCode();
        }
    }
}
