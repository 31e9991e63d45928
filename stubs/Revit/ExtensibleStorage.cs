// Stand-in for Revit 2015's API: Autodesk.Revit.DB.ExtensibleStorage (schemas registered for the session, entities
// that keep typed field values on an element).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor, Application }
    public enum ContainerType { Simple, Array, Map }

    public class Field
    {
        internal Field(Schema schema, string name, Type valueType, ContainerType container, UnitType unitType)
        { Schema = schema; FieldName = name; ValueType = valueType; ContainerType = container; UnitType = unitType; }
        public Schema Schema { get; }
        public string FieldName { get; }
        public Type ValueType { get; }
        public ContainerType ContainerType { get; }
        public UnitType UnitType { get; }
    }

    public class FieldBuilder
    {
        internal FieldBuilder(string name, Type valueType, ContainerType container) { Name = name; ValueType = valueType; Container = container; }
        internal readonly string Name;
        internal readonly Type ValueType;
        internal readonly ContainerType Container;
        internal UnitType Unit = UnitType.UT_Undefined;
        public FieldBuilder SetUnitType(UnitType unitType)
        {
            // Revit also gives unit types to float, XYZ and UV fields, while this stub throws for
            // any type but double.
            if (ValueType != typeof(double)) throw new InvalidOperationException("Only double fields take a unit type.");
            Unit = unitType;
            return this;
        }
    }

    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();
        private readonly List<Field> _fields = new List<Field>();
        private Schema() { }
        public Guid GUID { get; private set; }
        public string SchemaName { get; private set; }
        public static Schema Lookup(Guid guid) { Schema s; return Registered.TryGetValue(guid, out s) ? s : null; }
        public Field GetField(string fieldName) => _fields.FirstOrDefault(f => f.FieldName == fieldName);

        internal static Schema Build(SchemaBuilder b)
        {
            if (Registered.ContainsKey(b.Guid)) throw new InvalidOperationException("A schema with GUID " + b.Guid + " already exists.");
            var s = new Schema { GUID = b.Guid, SchemaName = b.Name };
            foreach (var f in b.Fields) s._fields.Add(new Field(s, f.Name, f.ValueType, f.Container, f.Unit));
            Registered[b.Guid] = s;
            return s;
        }
    }

    public class SchemaBuilder
    {
        /// <summary>
        /// Revit also accepts UV and Entity fields, which this stub rejects with an
        /// ArgumentException.
        /// </summary>
        private static readonly Type[] Allowed = { typeof(bool), typeof(short), typeof(int), typeof(float), typeof(double), typeof(string), typeof(Guid), typeof(ElementId), typeof(XYZ) };
        internal readonly Guid Guid;
        internal readonly List<FieldBuilder> Fields = new List<FieldBuilder>();
        internal string Name;
        internal AccessLevel Read = AccessLevel.Public, Write = AccessLevel.Public;

        public SchemaBuilder(Guid guid) { Guid = guid; }
        /// <summary>
        /// The access levels are only stored and never checked here. Revit enforces them on reads
        /// and writes of the schema's entities and needs a vendor id for Vendor access.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) { Read = level; return this; }
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) { Write = level; return this; }
        public SchemaBuilder SetSchemaName(string schemaName) { Name = schemaName; return this; }
        public FieldBuilder AddSimpleField(string fieldName, Type fieldType) => Add(fieldName, fieldType, ContainerType.Simple);
        /// <summary>
        /// No map field can be added here, although Revit's builder has AddMapField and
        /// ContainerType lists Map.
        /// </summary>
        public FieldBuilder AddArrayField(string fieldName, Type fieldType) => Add(fieldName, fieldType, ContainerType.Array);
        public Schema Finish()
        {
            if (string.IsNullOrEmpty(Name)) throw new InvalidOperationException("The schema has no name.");
            return Schema.Build(this);
        }

        private FieldBuilder Add(string name, Type type, ContainerType container)
        {
            if (!Allowed.Contains(type)) throw new ArgumentException("Type " + type + " cannot be stored in a field.");
            if (Fields.Any(f => f.Name == name)) throw new ArgumentException("The field " + name + " already exists.");
            var fb = new FieldBuilder(name, type, container);
            Fields.Add(fb);
            return fb;
        }
    }

    /// <summary>The values of one schema's fields for one element.</summary>
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        public Entity() { }
        public Entity(Schema schema) { Schema = schema ?? throw new ArgumentNullException(nameof(schema)); }
        public Schema Schema { get; }
        public bool IsValid() => Schema != null;

        public T Get<T>(Field field) => Read<T>(field, null);
        public T Get<T>(Field field, DisplayUnitType unitType) => Read<T>(field, unitType);

        public void Set<T>(Field field, T value) => Write(field, value, null);
        public void Set<T>(Field field, T value, DisplayUnitType unitType) => Write(field, value, unitType);

        private void Check<T>(Field field, DisplayUnitType? unit)
        {
            if (!IsValid()) throw new InvalidOperationException("The entity is not valid.");
            if (field == null) throw new ArgumentNullException(nameof(field));
            if (field.Schema != Schema) throw new ArgumentException("The field belongs to another schema.");
            bool match = field.ContainerType == ContainerType.Array
                ? typeof(T) == typeof(IList<>).MakeGenericType(field.ValueType)
                : typeof(T) == field.ValueType;
            if (!match) throw new InvalidOperationException("The type " + typeof(T) + " does not match field " + field.FieldName + ".");
            if (field.UnitType != UnitType.UT_Undefined && unit == null) throw new ArgumentException("The field " + field.FieldName + " has a unit type; give a display unit.");
            if (field.UnitType == UnitType.UT_Undefined && unit != null && field.ValueType == typeof(double)) throw new ArgumentException("The field " + field.FieldName + " has no unit type.");
        }

        private T Read<T>(Field field, DisplayUnitType? unit)
        {
            Check<T>(field, unit);
            object v;
            if (!_values.TryGetValue(field.FieldName, out v))
            {
                if (field.ContainerType == ContainerType.Array) return (T)Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType));
                return field.ValueType == typeof(string) ? (T)(object)string.Empty : field.ValueType == typeof(ElementId) ? (T)(object)ElementId.InvalidElementId : default(T);
            }
            if (v is double && unit != null) return (T)(object)UnitConversion.FromInternal((double)v, unit.Value);
            if (v is System.Collections.IList) return (T)Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType), v);
            return (T)v;
        }

        private void Write<T>(Field field, T value, DisplayUnitType? unit)
        {
            Check<T>(field, unit);
            object v = value;
            if (v is double && unit != null) v = UnitConversion.ToInternal((double)v, unit.Value);
            if (v is System.Collections.IEnumerable && !(v is string)) v = Activator.CreateInstance(typeof(List<>).MakeGenericType(field.ValueType), v);
            _values[field.FieldName] = v;
        }

        internal Entity Copy()
        {
            var e = Schema == null ? new Entity() : new Entity(Schema);
            foreach (var kv in _values) e._values[kv.Key] = kv.Value is System.Collections.IList ? Activator.CreateInstance(kv.Value.GetType(), kv.Value) : kv.Value;
            return e;
        }
    }
}
