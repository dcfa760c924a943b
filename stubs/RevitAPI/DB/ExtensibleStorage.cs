// Stand-in for Revit's API: extensible storage (schemas and entities kept on elements).

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public,
        Vendor,
        Application
    }

    public class FieldBuilder
    {
        internal FieldBuilder()
        {
        }
    }

    public class SchemaBuilder
    {
        private static readonly Type[] simpleTypes =
            { typeof(string), typeof(int), typeof(short), typeof(double), typeof(float), typeof(bool), typeof(Guid), typeof(ElementId) };

        private readonly Guid guid;
        private readonly Dictionary<string, Type> fields = new Dictionary<string, Type>();
        private string name;

        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        // Documentation and access levels are not enforced by the stand-in.
        public SchemaBuilder SetDocumentation(string documentation) => this;
        public SchemaBuilder SetReadAccessLevel(AccessLevel readAccessLevel) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel writeAccessLevel) => this;

        public SchemaBuilder SetSchemaName(string schemaName)
        {
            name = schemaName;
            return this;
        }

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            // Only empty, blank or repeated names are refused here; Revit also refuses a name that
            // SchemaBuilder.AcceptableName rejects, such as one with spaces.
            if (string.IsNullOrWhiteSpace(fieldName) || fields.ContainsKey(fieldName))
                throw new ArgumentException($"Field name '{fieldName}' is empty or already used.", nameof(fieldName));
            // Revit takes more field types, such as byte, XYZ, UV and Entity, and needs a spec set
            // on a double or float field; this list has none of those extra types, and no spec is
            // asked for.
            if (!simpleTypes.Contains(fieldType))
                throw new ArgumentException($"{fieldType} is not a simple field type.", nameof(fieldType));
            fields[fieldName] = fieldType;
            return new FieldBuilder();
        }

        /// <summary>Registers the schema for the session; a GUID can be registered only once.</summary>
        public Schema Finish()
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new InvalidOperationException("The schema has no name.");
            var schema = new Schema(guid, name, new Dictionary<string, Type>(fields));
            if (!Schema.Registered.TryAdd(guid, schema))
                throw new ArgumentException("A schema with this GUID already exists.");
            return schema;
        }
    }

    public class Schema
    {
        internal Schema(Guid guid, string name, Dictionary<string, Type> fields)
        {
            GUID = guid;
            SchemaName = name;
            Fields = fields;
        }

        internal static readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, Schema> Registered =
            new System.Collections.Concurrent.ConcurrentDictionary<Guid, Schema>();

        public static Schema Lookup(Guid guid) => Registered.TryGetValue(guid, out var schema) ? schema : null;

        public Guid GUID { get; }
        public string SchemaName { get; }
        internal Dictionary<string, Type> Fields { get; }
    }

    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>An invalid entity (no schema).</summary>
        public Entity()
        {
        }

        public Entity(Schema schema)
        {
            Schema = schema ?? throw new ArgumentNullException(nameof(schema));
        }

        public Schema Schema { get; }
        public bool IsValid() => Schema != null;

        public void Set<FieldType>(string fieldName, FieldType value)
        {
            CheckField(fieldName, typeof(FieldType));
            values[fieldName] = value;
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            CheckField(fieldName, typeof(FieldType));
            return values.TryGetValue(fieldName, out var value) ? (FieldType)value : default;
        }

        internal Entity Copy()
        {
            var copy = new Entity(Schema);
            foreach (var pair in values)
                copy.values[pair.Key] = pair.Value;
            return copy;
        }

        private void CheckField(string fieldName, Type type)
        {
            if (!IsValid())
                throw new InvalidOperationException("The entity is not valid.");
            if (fieldName == null || !Schema.Fields.TryGetValue(fieldName, out var fieldType))
                throw new ArgumentException($"The schema has no field '{fieldName}'.", nameof(fieldName));
            if (fieldType != type)
                throw new ArgumentException($"Field '{fieldName}' holds {fieldType.Name}, not {type.Name}.");
        }
    }
}
