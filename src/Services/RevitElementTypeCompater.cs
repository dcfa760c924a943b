/*
 * Treats elements as equal when their type ids match, and hashes that same id so equal elements
 * share a hash code.
 */
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.DB;

namespace Tallenex.Revit.Core.Services
{
    public class RevitElementTypeCompater : IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            return x.GetTypeId().IntOrLong() == y.GetTypeId().IntOrLong();
        }

        public int GetHashCode(Element obj)
        {
            return obj.GetTypeId().IntOrLong().GetHashCode();
        }
    }
}
