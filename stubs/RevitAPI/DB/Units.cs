// Stand-in for Revit's API: ForgeTypeId specs/units/groups, unit conversion and formatting.
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates Revit's unit handling with small fixed tables. Each spec maps to a kind, each kind
    /// to a metric display unit and rounding step, and each unit to a factor from the internal
    /// feet-based units. Conversion, formatting and parsing all look up these tables.
    /// </summary>
    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId() : this(string.Empty)
        {
        }

        public ForgeTypeId(string typeId)
        {
            TypeId = typeId ?? string.Empty;
        }

        public string TypeId { get; }
        public bool Equals(ForgeTypeId other) => other is not null && TypeId == other.TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId.GetHashCode();
        public override string ToString() => TypeId;
        public static bool operator ==(ForgeTypeId a, ForgeTypeId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ForgeTypeId a, ForgeTypeId b) => !(a == b);
    }

    public static class SpecTypeId
    {
        // Each measurable spec maps to its kind: Length, Area, Volume or Angle (declared first).
        private static readonly Dictionary<ForgeTypeId, ForgeTypeId> kinds = new Dictionary<ForgeTypeId, ForgeTypeId>();
        public static ForgeTypeId Length { get; } = Spec("length", null);
        public static ForgeTypeId Area { get; } = Spec("area", null);
        public static ForgeTypeId Volume { get; } = Spec("volume", null);
        public static ForgeTypeId Angle { get; } = Spec("angle", null);
        public static ForgeTypeId Number { get; } = new ForgeTypeId("autodesk.spec.aec:number");
        public static ForgeTypeId CrackWidth { get; } = Spec("crackWidth", Length);
        public static ForgeTypeId WireDiameter { get; } = Spec("wireDiameter", Length);
        public static ForgeTypeId CableTraySize { get; } = Spec("cableTraySize", Length);
        public static ForgeTypeId ConduitSize { get; } = Spec("conduitSize", Length);
        public static ForgeTypeId DuctSize { get; } = Spec("ductSize", Length);
        public static ForgeTypeId PipingRoughness { get; } = Spec("pipingRoughness", Length);
        public static ForgeTypeId PipeSize { get; } = Spec("pipeSize", Length);
        public static ForgeTypeId PipeDimension { get; } = Spec("pipeDimension", Length);
        public static ForgeTypeId PipeInsulationThickness { get; } = Spec("pipeInsulationThickness", Length);
        public static ForgeTypeId SectionDimension { get; } = Spec("sectionDimension", Length);
        public static ForgeTypeId BarDiameter { get; } = Spec("barDiameter", Length);
        public static ForgeTypeId DecimalSheetLength { get; } = Spec("decimalSheetLength", Length);
        public static ForgeTypeId ReinforcementLength { get; } = Spec("reinforcementLength", Length);
        public static ForgeTypeId HvacRoughness { get; } = Spec("hvacRoughness", Length);
        public static ForgeTypeId DuctInsulationThickness { get; } = Spec("ductInsulationThickness", Length);
        public static ForgeTypeId DuctLiningThickness { get; } = Spec("ductLiningThickness", Length);
        public static ForgeTypeId SectionProperty { get; } = Spec("sectionProperty", Length);
        public static ForgeTypeId ReinforcementArea { get; } = Spec("reinforcementArea", Area);
        public static ForgeTypeId SectionArea { get; } = Spec("sectionArea", Area);
        public static ForgeTypeId PipingVolume { get; } = Spec("pipingVolume", Volume);
        public static ForgeTypeId ReinforcementVolume { get; } = Spec("reinforcementVolume", Volume);
        public static ForgeTypeId SectionModulus { get; } = Spec("sectionModulus", Volume);

        public static class String
        {
            public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.spec:text");
        }

        public static class Int
        {
            public static ForgeTypeId Integer { get; } = new ForgeTypeId("autodesk.spec:integer");
        }

        private static ForgeTypeId Spec(string name, ForgeTypeId kind)
        {
            var id = new ForgeTypeId("autodesk.spec.aec:" + name);
            kinds[id] = kind ?? id;
            return id;
        }

        /// <summary>Length, Area, Volume or Angle for a measurable spec; else the spec itself.</summary>
        internal static ForgeTypeId KindOf(ForgeTypeId spec) =>
            spec is not null && kinds.TryGetValue(spec, out var kind) ? kind : spec;
    }

    public static class UnitTypeId
    {
        // Per unit: how many of it make one internal unit (ft, ft², ft³, rad), and its symbol.
        private static readonly Dictionary<ForgeTypeId, (double Factor, string Symbol)> units =
            new Dictionary<ForgeTypeId, (double, string)>();

        public static ForgeTypeId General { get; } = Unit("general", 1, "");
        public static ForgeTypeId Feet { get; } = Unit("feet", 1, "ft");
        public static ForgeTypeId Millimeters { get; } = Unit("millimeters", 304.8, "mm");
        public static ForgeTypeId Meters { get; } = Unit("meters", 0.3048, "m");
        public static ForgeTypeId SquareFeet { get; } = Unit("squareFeet", 1, "ft²");
        public static ForgeTypeId SquareMillimeters { get; } = Unit("squareMillimeters", 304.8 * 304.8, "mm²");
        public static ForgeTypeId SquareMeters { get; } = Unit("squareMeters", 0.3048 * 0.3048, "m²");
        public static ForgeTypeId CubicFeet { get; } = Unit("cubicFeet", 1, "ft³");
        public static ForgeTypeId CubicMillimeters { get; } = Unit("cubicMillimeters", 304.8 * 304.8 * 304.8, "mm³");
        public static ForgeTypeId CubicMeters { get; } = Unit("cubicMeters", 0.3048 * 0.3048 * 0.3048, "m³");
        public static ForgeTypeId Radians { get; } = Unit("radians", 1, "rad");
        public static ForgeTypeId Degrees { get; } = Unit("degrees", 180 / Math.PI, "°");

        private static ForgeTypeId Unit(string name, double factor, string symbol)
        {
            var id = new ForgeTypeId("autodesk.unit.unit:" + name);
            units[id] = (factor, symbol);
            return id;
        }

        /// <summary>
        /// Revit converts any of its units. Here only the units declared above are known, and any
        /// other unit throws ArgumentException in conversion, FormatOptions, Format and TryParse.
        /// </summary>
        internal static (double Factor, string Symbol) Info(ForgeTypeId unit)
        {
            if (unit is null || !units.TryGetValue(unit, out var info))
                throw new ArgumentException("Not a known unit: " + unit, nameof(unit));
            return info;
        }
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId Constraints { get; } = new ForgeTypeId("autodesk.parameter.group:constraints");
        public static ForgeTypeId Dimensions { get; } = new ForgeTypeId("autodesk.parameter.group:geometry.dimensions");
        public static ForgeTypeId IdentityData { get; } = new ForgeTypeId("autodesk.parameter.group:identityData");
        public static ForgeTypeId Data { get; } = new ForgeTypeId("autodesk.parameter.group:data");
        public static ForgeTypeId Geometry { get; } = new ForgeTypeId("autodesk.parameter.group:geometry");
        public static ForgeTypeId Text { get; } = new ForgeTypeId("autodesk.parameter.group:text");
    }

    public static class UnitUtils
    {
        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) =>
            value * UnitTypeId.Info(unitTypeId).Factor;

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) =>
            value / UnitTypeId.Info(unitTypeId).Factor;
    }

    public class FormatOptions
    {
        private readonly ForgeTypeId unit;

        public FormatOptions(ForgeTypeId unitTypeId)
        {
            UnitTypeId.Info(unitTypeId);
            unit = unitTypeId;
        }

        /// <summary>Rounding step in the display unit, e.g. 1 or 0.01.</summary>
        public double Accuracy { get; set; } = 0.01;

        public ForgeTypeId GetUnitTypeId() => unit;
    }

    /// <summary>A document's (metric) units: length mm, area m², volume m³, angle degrees, else General.</summary>
    public class Units
    {
        private static readonly Dictionary<ForgeTypeId, (ForgeTypeId Unit, double Accuracy)> byKind =
            new Dictionary<ForgeTypeId, (ForgeTypeId, double)>
            {
                { SpecTypeId.Length, (UnitTypeId.Millimeters, 1) },
                { SpecTypeId.Area, (UnitTypeId.SquareMeters, 0.01) },
                { SpecTypeId.Volume, (UnitTypeId.CubicMeters, 0.01) },
                { SpecTypeId.Angle, (UnitTypeId.Degrees, 0.01) }
            };

        internal Units()
        {
        }

        /// <summary>
        /// Revit throws ArgumentException for a spec that is not measurable. Here a spec outside
        /// the kind table, such as the text or integer spec, gets General options instead.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId) =>
            specTypeId is not null && byKind.TryGetValue(SpecTypeId.KindOf(specTypeId), out var f)
                ? new FormatOptions(f.Unit) { Accuracy = f.Accuracy }
                : new FormatOptions(UnitTypeId.General);
    }

    public static class UnitFormatUtils
    {
        /// <summary>
        /// The forEditing argument is ignored here. In Revit it asks for text meant for editing
        /// rather than for display.
        /// </summary>
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing)
        {
            var fo = units.GetFormatOptions(specTypeId);
            var (factor, symbol) = UnitTypeId.Info(fo.GetUnitTypeId());
            double shown = value * factor;
            double accuracy = fo.Accuracy > 0 ? fo.Accuracy : 0.01;
            int digits = accuracy >= 1 ? 0 : (int)Math.Ceiling(-Math.Log10(accuracy) - 1e-9);
            shown = Math.Round(Math.Round(shown / accuracy) * accuracy, digits);
            if (shown == 0)
                shown = 0; // no "-0"
            string text = shown.ToString(digits == 0 ? "0" : "0." + new string('#', digits), CultureInfo.InvariantCulture);
            return symbol.Length == 0 ? text : text + " " + symbol;
        }

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value)
        {
            value = 0;
            if (stringToParse == null)
                return false;
            var fo = units.GetFormatOptions(specTypeId);
            var (factor, symbol) = UnitTypeId.Info(fo.GetUnitTypeId());
            string text = stringToParse.Trim();
            if (symbol.Length > 0 && text.EndsWith(symbol, StringComparison.Ordinal))
                text = text.Substring(0, text.Length - symbol.Length).TrimEnd();
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) || !double.IsFinite(number))
                return false;
            value = number / factor;
            return true;
        }
    }
}
