using Autodesk.Revit.DB;

namespace Tallenex.Revit.UnitUtilities
{
    /// <summary>
    /// Converts between the host's internal units and the document's display units.
    /// </summary>
    public static class UnitConverter
    {
        public static string ConvertFromApiToVisibleStringValue(this double value, Document document, ForgeTypeId spec)
        {
            return UnitFormatUtils.Format(document.GetUnits(), spec, value, false);
        }

        public static string ConvertFromApiToVisibleStringValue(this double value, Document document, Parameter parameter)
        {
            return value.ConvertFromApiToVisibleStringValue(document, parameter.Definition.GetDataType());
        }

        /// <summary>
        /// The number in the unit the document shows for this spec.
        /// </summary>
        public static double CovertFromAPI(this Document document, ForgeTypeId spec, double value)
        {
            return MyUnit.CovertFromAPI(document.GetUnits().GetFormatOptions(spec).GetUnitTypeId(), value);
        }

        public static double ConvertFromInternalUnitsParameter(this double value, Parameter parameter)
        {
            return parameter.Element.Document.CovertFromAPI(parameter.Definition.GetDataType(), value);
        }

        /// <summary>
        /// Reads display text in the document's units; text that does not parse throws
        /// FormatException.
        /// </summary>
        public static double ConvertToApiFromVisibleStringValue(this string value, Document document, ForgeTypeId spec)
        {
            if (UnitFormatUtils.TryParse(document.GetUnits(), spec, value, out var result))
                return result;
            throw new FormatException($"'{value}' is not a value of {spec.TypeId}");
        }
    }

    public static class MyUnit
    {
        public static double CovertFromAPI(ForgeTypeId unit, double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, unit);
        }
    }
}
