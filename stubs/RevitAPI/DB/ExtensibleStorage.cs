// Stand-in for Autodesk.Revit.DB.ExtensibleStorage (Revit API): schemas of simple fields and the
// entities an add-in stores on elements; entities are saved in the model file with their element.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel
    {
        Public
    }

    public class Field
    {
        internal Field(string name, Type valueType)
        {
            FieldName = name;
            ValueType = valueType;
        }

        public string FieldName { get; }

        public Type ValueType { get; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string name, Type type) { Name = name; Type = type; }

        internal string Name { get; }

        internal Type Type { get; }
    }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> registry = new Dictionary<Guid, Schema>();
        private readonly List<Field> fields = new List<Field>();

        private Schema(Guid guid, string name)
        {
            GUID = guid;
            SchemaName = name;
        }

        public Guid GUID { get; }

        public string SchemaName { get; }

        public static Schema Lookup(Guid guid) => registry.TryGetValue(guid, out Schema s) ? s : null;

        public Field GetField(string name) => fields.FirstOrDefault(f => f.FieldName == name);

        /// <summary>Registers a schema (from a builder, or read from a model file).</summary>
        internal static Schema Register(Guid guid, string name, IEnumerable<(string, Type)> fieldList)
        {
            if (registry.TryGetValue(guid, out Schema existing))
            {
                foreach (var (n, t) in fieldList)
                    if (existing.GetField(n) == null) existing.fields.Add(new Field(n, t));
                return existing;
            }
            var schema = new Schema(guid, name);
            foreach (var (n, t) in fieldList) schema.fields.Add(new Field(n, t));
            registry[guid] = schema;
            return schema;
        }
    }

    public class SchemaBuilder
    {
        private readonly Guid guid;
        private string name = "";
        private readonly List<FieldBuilder> fields = new List<FieldBuilder>();

        public SchemaBuilder(Guid guid) { this.guid = guid; }

        public SchemaBuilder SetSchemaName(string schemaName) { name = schemaName; return this; }

        /// <summary>
        /// The level is ignored here, while Revit records read and write levels on the schema and
        /// enforces them.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) => this;

        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) => this;

        public FieldBuilder AddSimpleField(string fieldName, Type fieldType)
        {
            // Only string, int, double and bool fields are accepted here, while Revit also allows
            // fields of types such as ElementId, XYZ, UV and Guid.
            if (!Entity.Supported.Contains(fieldType))
                throw new ArgumentException($"The stand-in stores fields of type string, int, double and bool, not {fieldType}.");
            var fb = new FieldBuilder(fieldName, fieldType);
            fields.Add(fb);
            return fb;
        }

        public Schema Finish() => Schema.Register(guid, name, fields.Select(f => (f.Name, f.Type)));
    }

    public class Entity
    {
        internal static readonly Type[] Supported = { typeof(string), typeof(int), typeof(double), typeof(bool) };
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Entity() { }

        public Entity(Schema schema) { Schema = schema; }

        public Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public T Get<T>(string fieldName)
        {
            if (Schema == null) throw new InvalidOperationException("The entity is not valid.");
            var field = Schema.GetField(fieldName) ?? throw new ArgumentException($"The schema has no field {fieldName}.");
            return Get<T>(field);
        }

        /// <summary>
        /// Unlike Revit, this stub checks neither that the field belongs to this entity's schema
        /// nor that T matches the field's type: an unset field gives default(T) and a stored value
        /// is simply cast.
        /// </summary>
        public T Get<T>(Field field)
        {
            if (values.TryGetValue(field.FieldName, out object v)) return (T)v;
            return default(T);
        }

        public void Set<T>(string fieldName, T value)
        {
            if (Schema == null) throw new InvalidOperationException("The entity is not valid.");
            var field = Schema.GetField(fieldName) ?? throw new ArgumentException($"The schema has no field {fieldName}.");
            Set(field, value);
        }

        public void Set<T>(Field field, T value)
        {
            if (field.ValueType != typeof(T)) throw new ArgumentException($"The field {field.FieldName} holds {field.ValueType}.");
            values[field.FieldName] = value;
        }

        internal Entity Copy()
        {
            var e = new Entity(Schema);
            foreach (var kv in values) e.values[kv.Key] = kv.Value;
            return e;
        }

        internal static string Format(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);

        internal static object Parse(Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(double)) return double.Parse(text, CultureInfo.InvariantCulture);
            return bool.Parse(text);
        }
    }
}
