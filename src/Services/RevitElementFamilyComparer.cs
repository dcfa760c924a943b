using System.Collections.Generic;
using Tallenex.Revit.UnitUtilities;
using Tallenex.Revit.Core;
using Tallenex.ElementUtils;
using Tallenex.Utilities.Extensions;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Tallenex.Revit.Core.Services
{
    /// <summary>
    /// Equality and the hash both use the family parameter's element id, so elements of one family
    /// compare equal and land in the same hash bucket.
    /// </summary>
    public class RevitElementFamilyComparer : IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            return x.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsElementId().IntOrLong() == y.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsElementId().IntOrLong();
        }

        public int GetHashCode(Element obj)
        {
            return (obj.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM).AsElementId().IntOrLong()).GetHashCode();
        }
    }
}
