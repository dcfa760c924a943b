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
    /// Equality compares the family parameters with ==, while the hash is the element's own Id.
    /// Elements with different Ids therefore hash differently even when Equals would hold.
    /// </summary>
    public class RevitElementFamilyComparer : IEqualityComparer<Element>
    {
        public bool Equals(Element x, Element y)
        {
            return x.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM) == y.get_Parameter(BuiltInParameter.ELEM_FAMILY_PARAM);
        }

        public int GetHashCode(Element obj)
        {
            return (obj.Id.IntOrLong()).GetHashCode();
        }
    }
}
