// Stand-in for Revit's API: ElementId and the element classes. Elements register themselves in
// the document passed to their constructor (a caller builds the model in code).
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>
    {
        public ElementId(long id)
        {
            Value = id;
        }

        public ElementId(BuiltInCategory id) : this((long)id)
        {
        }

        public ElementId(BuiltInParameter id) : this((long)id)
        {
        }

        public static ElementId InvalidElementId { get; } = new ElementId(-1L);
        public long Value { get; }
        public bool Equals(ElementId other) => other is not null && Value == other.Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
    }

    public class Element
    {
        private readonly List<Parameter> parameters = new List<Parameter>();
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        private ElementId typeId = ElementId.InvalidElementId;
        private string name;

        /// <summary>An element without a category.</summary>
        public Element(Document document) : this(document, (Category)null)
        {
        }

        /// <summary>A plain element of a category, e.g. a wall.</summary>
        public Element(Document document, BuiltInCategory category)
            : this(document, document?.Settings.Categories.get_Item(category))
        {
        }

        internal Element(Document document, Category category)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Category = category;
            // Construction registers the element at once, with no open transaction needed; Revit
            // gives most element classes no public constructor and accepts model changes only
            // inside a transaction.
            document.Register(this, out var id, out var uniqueId);
            Id = id;
            UniqueId = uniqueId;
        }

        public ElementId Id { get; }
        public string UniqueId { get; }
        public Document Document { get; }
        public Category Category { get; }

        /// <summary>The name set, else the type's name, else empty.</summary>
        public string Name
        {
            get => name ?? (Document.GetElement(typeId) is ElementType type ? type.Name : string.Empty);
            // Renaming needs no transaction here; Revit's setter needs one open.
            set => name = value;
        }

        /// <summary>
        /// Settable here; Revit's Element.LevelId is read-only.
        /// </summary>
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;
        public ParameterSet Parameters => new ParameterSet(parameters);
        public ElementId GetTypeId() => typeId;

        /// <summary>Sets the element's type (no transaction needed here); keeps ELEM_TYPE_PARAM in step.</summary>
        public ElementId ChangeTypeId(ElementId typeId)
        {
            // Any element type of the document is accepted, whatever its category; Revit's
            // ChangeTypeId rejects a type that is not valid for the element and needs an open
            // transaction.
            if (!(Document.GetElement(typeId) is ElementType))
                throw new ArgumentException("Not an element type of this document.", nameof(typeId));
            this.typeId = typeId;
            get_Parameter(BuiltInParameter.ELEM_TYPE_PARAM)?.Store(typeId);
            return typeId;
        }

        /// <summary>The ElementTypes in the same category as this element's type.</summary>
        public ICollection<ElementId> GetValidTypes()
        {
            if (!(Document.GetElement(typeId) is ElementType type))
                return new List<ElementId>();
            return Document.Snapshot().Where(e => e is ElementType && e.Category == type.Category).Select(e => e.Id).ToList();
        }

        /// <summary>Whether the element is permanently hidden in the view.</summary>
        public bool IsHidden(View view) => view.IsHiddenPermanently(Id);

        public Parameter LookupParameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            parameters.FirstOrDefault(p => ((InternalDefinition)p.Definition).BuiltInParameter == parameterId && parameterId != BuiltInParameter.INVALID);

        public Parameter get_Parameter(Guid guid) => parameters.FirstOrDefault(p => p.IsShared && p.GUID == guid);

        /// <summary>Stand-in builder: adds a built-in parameter. A null value means no value.</summary>
        public Parameter AddParameter(BuiltInParameter bip, StorageType storageType, ForgeTypeId spec, ForgeTypeId group, object value, bool readOnly = false)
        {
            if (bip == BuiltInParameter.INVALID)
                throw new ArgumentException("INVALID is not a parameter.", nameof(bip));
            var definition = Document.GetDefinition("bip:" + bip,
                _ => new InternalDefinition(LabelUtils.GetLabelFor(bip), bip, new ElementId(bip), storageType, spec, group, null));
            return Add(definition, storageType, value, readOnly);
        }

        /// <summary>Stand-in builder: adds a project parameter (one definition per name in the document).</summary>
        public Parameter AddParameter(string name, StorageType storageType, ForgeTypeId spec, ForgeTypeId group, object value, bool readOnly = false)
        {
            var definition = Document.GetDefinition("name:" + name,
                id => new InternalDefinition(name, BuiltInParameter.INVALID, id, storageType, spec, group, null));
            return Add(definition, storageType, value, readOnly);
        }

        /// <summary>Stand-in builder: adds a shared parameter (one definition per GUID in the document).</summary>
        public Parameter AddSharedParameter(string name, Guid guid, StorageType storageType, ForgeTypeId spec, ForgeTypeId group, object value, bool readOnly = false)
        {
            var definition = Document.GetDefinition("guid:" + guid,
                id => new InternalDefinition(name, BuiltInParameter.INVALID, id, storageType, spec, group, guid));
            return Add(definition, storageType, value, readOnly);
        }

        private Parameter Add(InternalDefinition definition, StorageType storageType, object value, bool readOnly)
        {
            if (definition.StorageType != storageType)
                throw new ArgumentException($"Parameter '{definition.Name}' is stored as {definition.StorageType}.", nameof(storageType));
            if (parameters.Any(p => p.Definition == definition))
                throw new InvalidOperationException($"The element already has parameter '{definition.Name}'.");
            var parameter = new Parameter(this, definition, readOnly);
            parameters.Add(parameter);
            parameter.Store(Parameter.Normalize(storageType, value));
            return parameter;
        }

        internal void SetTypeFromParameter(ElementId id)
        {
            typeId = id;
        }

        /// <summary>A copy of the stored entity, or an invalid Entity when none is stored.</summary>
        public Entity GetEntity(Schema schema)
        {
            ArgumentNullException.ThrowIfNull(schema);
            lock (entities)
                return entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            if (!entity.IsValid())
                throw new ArgumentException("The entity is not valid.", nameof(entity));
            Document.EnsureModifiable();
            lock (entities)
                entities[entity.Schema.GUID] = entity.Copy();
        }

        public bool DeleteEntity(Schema schema)
        {
            ArgumentNullException.ThrowIfNull(schema);
            Document.EnsureModifiable();
            lock (entities)
                return entities.Remove(schema.GUID);
        }
    }

    public class ElementType : Element
    {
        public ElementType(Document document, BuiltInCategory category, string name) : base(document, category)
        {
            Name = name;
        }
    }

    public class InsertableObject : ElementType
    {
        public InsertableObject(Document document, BuiltInCategory category, string name) : base(document, category, name)
        {
        }
    }

    public class FamilySymbol : InsertableObject
    {
        public FamilySymbol(Document document, BuiltInCategory category, string name) : base(document, category, name)
        {
        }
    }

    public class FamilyInstance : Element
    {
        /// <summary>An instance of the symbol (its type and category), optionally hosted.</summary>
        public FamilyInstance(Document document, FamilySymbol symbol, Element host = null)
            : base(document, (symbol ?? throw new ArgumentNullException(nameof(symbol))).Category)
        {
            ChangeTypeId(symbol.Id);
            Host = host;
        }

        /// <summary>
        /// Settable here; Revit's FamilyInstance.Host is read-only.
        /// </summary>
        public Element Host { get; set; }
        public FamilySymbol Symbol => Document.GetElement(GetTypeId()) as FamilySymbol;
    }

    public class Level : Element
    {
        public Level(Document document, string name, double elevation) : base(document, BuiltInCategory.OST_Levels)
        {
            Name = name;
            Elevation = elevation;
        }

        /// <summary>In internal units (feet).</summary>
        public double Elevation { get; set; }
    }

    public class AssemblyInstance : Element
    {
        private readonly List<ElementId> memberIds;

        /// <summary>An assembly of existing elements; each member's AssemblyInstanceId becomes this one.</summary>
        public AssemblyInstance(Document document, ICollection<ElementId> memberIds) : base(document, BuiltInCategory.OST_Assemblies)
        {
            this.memberIds = memberIds.Distinct().ToList();
            foreach (var id in this.memberIds)
            {
                var member = document.GetElement(id) ?? throw new ArgumentException($"No element {id} in the document.", nameof(memberIds));
                member.AssemblyInstanceId = Id;
            }
        }

        public ICollection<ElementId> GetMemberIds() => new List<ElementId>(memberIds);
    }

    public class SpatialElement : Element
    {
        protected SpatialElement(Document document, BuiltInCategory category, string name, string number) : base(document, category)
        {
            Name = name;
            Number = number;
        }

        public string Number { get; set; }
    }

    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document) : base(document, BuiltInCategory.OST_ProjectInformation)
        {
            Name = "Project Name";
        }
    }

    public class Reference
    {
        public Reference(Element element)
        {
            ElementId = (element ?? throw new ArgumentNullException(nameof(element))).Id;
        }

        public ElementId ElementId { get; }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public Room(Document document, string name, string number) : base(document, BuiltInCategory.OST_Rooms, name, number)
        {
        }
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class Space : SpatialElement
    {
        /// <summary>A space in the given zone, else in the document's "Default" zone.</summary>
        public Space(Document document, string name, string number, Zone zone = null)
            : base(document, BuiltInCategory.OST_MEPSpaces, name, number)
        {
            Zone = zone ?? document.DefaultZone;
        }

        public Zone Zone { get; set; }
    }

    public class Zone : Element
    {
        public Zone(Document document, string name) : base(document, BuiltInCategory.OST_HVAC_Zones)
        {
            Name = name;
        }
    }
}
