// Stand-in for Revit's API: parameters, their definitions and labels.
using System.Globalization;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates Revit's parameters by keeping each value in the parameter object itself. The
    /// storage type, id and shared GUID come from the definition. A typed Set checks read-only
    /// first, then the document's modifiable state, then the storage type. Setting an ElementId on
    /// the type parameter also retypes the element.
    /// </summary>
    public abstract class Definition
    {
        private readonly ForgeTypeId spec;
        private readonly ForgeTypeId group;

        internal Definition(string name, ForgeTypeId spec, ForgeTypeId group)
        {
            Name = name;
            this.spec = spec;
            this.group = group;
        }

        /// <summary>Settable in the stand-in so a caller can rename a parameter.</summary>
        public string Name { get; set; }

        public ForgeTypeId GetDataType() => spec ?? new ForgeTypeId();
        public ForgeTypeId GetGroupTypeId() => group ?? new ForgeTypeId();
    }

    public class InternalDefinition : Definition
    {
        internal InternalDefinition(string name, BuiltInParameter bip, ElementId id, StorageType storageType,
            ForgeTypeId spec, ForgeTypeId group, Guid? sharedGuid) : base(name, spec, group)
        {
            BuiltInParameter = bip;
            Id = id;
            StorageType = storageType;
            SharedGuid = sharedGuid;
        }

        public BuiltInParameter BuiltInParameter { get; }
        internal ElementId Id { get; }
        internal StorageType StorageType { get; }
        internal Guid? SharedGuid { get; }
    }

    public class Parameter
    {
        private readonly InternalDefinition definition;
        private object value;

        internal Parameter(Element element, InternalDefinition definition, bool readOnly)
        {
            Element = element;
            this.definition = definition;
            IsReadOnly = readOnly;
        }

        public Element Element { get; }
        public Definition Definition => definition;
        public ElementId Id => definition.Id;
        public StorageType StorageType => definition.StorageType;
        public bool IsReadOnly { get; }

        /// <summary>Settable in the stand-in.</summary>
        public bool UserModifiable { get; set; } = true;

        public bool IsShared => definition.SharedGuid.HasValue;
        public Guid GUID => definition.SharedGuid ?? throw new InvalidOperationException("The parameter is not shared.");
        public bool HasValue => value != null;
        public double AsDouble() => value is double d ? d : 0;
        public int AsInteger() => value is int i ? i : 0;
        public string AsString() => value as string;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>The value as Revit shows it: doubles in the document's units, ids as the element's name.</summary>
        public string AsValueString()
        {
            switch (value)
            {
                case double d:
                    return UnitFormatUtils.Format(Element.Document.GetUnits(), definition.GetDataType(), d, false);
                case int i:
                    return i.ToString(CultureInfo.InvariantCulture);
                case string s:
                    return s;
                case ElementId id:
                    return Element.Document.GetElement(id)?.Name ?? string.Empty;
                default:
                    return string.Empty;
            }
        }

        public bool Set(double value) => Set(StorageType.Double, value);
        public bool Set(int value) => Set(StorageType.Integer, value);
        public bool Set(string value) => Set(StorageType.String, value);
        public bool Set(ElementId value) => Set(StorageType.ElementId, value ?? throw new ArgumentNullException(nameof(value)));

        private bool Set(StorageType storageType, object newValue)
        {
            if (IsReadOnly)
                throw new InvalidOperationException($"The parameter '{Definition.Name}' is read-only.");
            Element.Document.EnsureModifiable();
            if (StorageType != storageType)
                return false;
            Store(newValue);
            return true;
        }

        internal void Store(object newValue)
        {
            value = newValue;
            if (newValue is ElementId id && definition.BuiltInParameter == BuiltInParameter.ELEM_TYPE_PARAM)
                Element.SetTypeFromParameter(id);
        }

        internal static object Normalize(StorageType storageType, object value)
        {
            if (value == null)
                return null;
            switch (storageType)
            {
                case StorageType.Double:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case StorageType.Integer:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case StorageType.String:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
                case StorageType.ElementId:
                    return value as ElementId ?? (value as Element)?.Id
                        ?? throw new ArgumentException("An ElementId parameter takes an ElementId or an Element.", nameof(value));
                default:
                    throw new ArgumentException("A parameter of storage None has no value.", nameof(value));
            }
        }
    }

    public class ParameterSet : System.Collections.IEnumerable
    {
        private readonly List<Parameter> parameters;

        internal ParameterSet(IEnumerable<Parameter> parameters)
        {
            this.parameters = new List<Parameter>(parameters);
        }

        public System.Collections.IEnumerator GetEnumerator() => parameters.GetEnumerator();
    }

    public static class LabelUtils
    {
        /// <summary>
        /// Revit returns a label for every built-in parameter, in the UI's language. Here only
        /// these entries are known, in English. Any other built-in parameter makes GetLabelFor
        /// throw ArgumentException, even where Revit has a label for it.
        /// </summary>
        private static readonly Dictionary<BuiltInParameter, string> labels = new Dictionary<BuiltInParameter, string>
        {
            { BuiltInParameter.ELEM_TYPE_PARAM, "Type" },
            { BuiltInParameter.ELEM_FAMILY_PARAM, "Family" },
            { BuiltInParameter.ELEM_CATEGORY_PARAM, "Category" },
            { BuiltInParameter.ALL_MODEL_TYPE_NAME, "Type Name" },
            { BuiltInParameter.ALL_MODEL_MARK, "Mark" },
            { BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS, "Comments" },
            { BuiltInParameter.FAMILY_LEVEL_PARAM, "Level" },
            { BuiltInParameter.CURVE_ELEM_LENGTH, "Length" },
            { BuiltInParameter.HOST_AREA_COMPUTED, "Area" },
            { BuiltInParameter.HOST_VOLUME_COMPUTED, "Volume" },
            { BuiltInParameter.DOOR_WIDTH, "Width" },
            { BuiltInParameter.DOOR_HEIGHT, "Height" },
            { BuiltInParameter.ROOF_SLOPE, "Slope" }
        };

        /// <summary>
        /// Revit labels every parameter group. Here only the empty id and these six groups are
        /// known, and any other group id makes GetLabelForGroup throw ArgumentException.
        /// </summary>
        private static readonly Dictionary<ForgeTypeId, string> groups = new Dictionary<ForgeTypeId, string>
        {
            { new ForgeTypeId(), "Other" },
            { GroupTypeId.Constraints, "Constraints" },
            { GroupTypeId.Dimensions, "Dimensions" },
            { GroupTypeId.IdentityData, "Identity Data" },
            { GroupTypeId.Data, "Data" },
            { GroupTypeId.Geometry, "Geometry" },
            { GroupTypeId.Text, "Text" }
        };

        public static string GetLabelFor(BuiltInParameter parameterId) =>
            labels.TryGetValue(parameterId, out var label) ? label
                : throw new ArgumentException($"{parameterId} is not a built-in parameter.", nameof(parameterId));

        /// <summary>The group's label; an empty group id is "Other".</summary>
        public static string GetLabelForGroup(ForgeTypeId groupTypeId) =>
            groups.TryGetValue(groupTypeId ?? new ForgeTypeId(), out var label) ? label
                : throw new ArgumentException($"{groupTypeId} is not a parameter group.", nameof(groupTypeId));
    }
}
