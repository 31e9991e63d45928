// Stand-in for Revit 2015's API: parameters, definitions, shared parameter files, the family manager and size tables.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Definition
    {
        private static int _nextId = 1;
        internal readonly int Key = _nextId++;
        internal Definition(string name, ParameterType type, BuiltInParameterGroup group) { Name = name; ParameterType = type; ParameterGroup = group; }
        public string Name { get; internal set; }
        public ParameterType ParameterType { get; }
        public BuiltInParameterGroup ParameterGroup { get; internal set; }
        internal static StorageType StorageOf(ParameterType t)
        {
            switch (t)
            {
                case ParameterType.Text: case ParameterType.URL: case ParameterType.Invalid: return StorageType.String;
                case ParameterType.Integer: case ParameterType.YesNo: case ParameterType.NumberOfPoles: return StorageType.Integer;
                case ParameterType.FamilyType: case ParameterType.Material: case ParameterType.Image: return StorageType.ElementId;
                default: return StorageType.Double;
            }
        }
    }

    public class InternalDefinition : Definition
    {
        /// <summary>A definition of a project or built-in parameter (host side).</summary>
        public InternalDefinition(string name, ParameterType type, BuiltInParameterGroup group = BuiltInParameterGroup.INVALID) : base(name, type, group) { }
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ParameterType type, Guid guid, bool visible) : base(name, type, BuiltInParameterGroup.INVALID) { GUID = guid; Visible = visible; }
        public Guid GUID { get; }
        public bool Visible { get; }
    }

    public class Parameter
    {
        private object _value;
        internal readonly BuiltInParameter BuiltIn;
        internal Func<object> Getter;
        internal Action<object> Setter;

        internal Parameter(Element owner, Definition definition, StorageType storageType, BuiltInParameter builtIn)
        {
            Element = owner; Definition = definition; StorageType = storageType; BuiltIn = builtIn;
            Id = new ElementId(builtIn != BuiltInParameter.INVALID ? (int)builtIn : definition.Key);
        }

        public Element Element { get; }
        public Definition Definition { get; }
        public ElementId Id { get; }
        public StorageType StorageType { get; }
        public bool IsReadOnly { get; set; }
        public bool HasValue => Value != null;

        internal object Value
        {
            get { return Getter != null ? Getter() : _value; }
            set { if (Setter != null) Setter(value); else _value = value; }
        }

        public string AsString() => StorageType == StorageType.String ? (string)Value : null;
        public double AsDouble() => StorageType == StorageType.Double && Value != null ? (double)Value : 0;
        public int AsInteger() => StorageType == StorageType.Integer && Value != null ? (int)Value : 0;
        public ElementId AsElementId() => StorageType == StorageType.ElementId ? (ElementId)Value ?? ElementId.InvalidElementId : null;
        public string AsValueString()
        {
            var v = Value;
            if (v == null) return null;
            if (v is double) return ((double)v).ToString(CultureInfo.CurrentCulture);
            if (v is ElementId) return Element?.Document?.GetElement((ElementId)v)?.Name ?? v.ToString();
            return v.ToString();
        }

        public bool Set(string value) => Store(StorageType.String, value);
        public bool Set(double value) => Store(StorageType.Double, value);
        public bool Set(int value) => Store(StorageType.Integer, value);
        public bool Set(ElementId value) => Store(StorageType.ElementId, value);

        public bool SetValueString(string valueString)
        {
            double d; int i;
            switch (StorageType)
            {
                case StorageType.Double: return double.TryParse(valueString, NumberStyles.Float, CultureInfo.CurrentCulture, out d) && Set(d);
                case StorageType.Integer: return int.TryParse(valueString, out i) && Set(i);
                case StorageType.String: return Set(valueString);
                default: return false;
            }
        }

        private bool Store(StorageType type, object value)
        {
            if (IsReadOnly) throw new InvalidOperationException("The parameter " + Definition.Name + " is read-only.");
            if (type != StorageType) return false;
            var old = Value;
            Value = value;
            Element?.Document?.Log(() => Value = old);
            return true;
        }
    }

    public class ParameterMap : IEnumerable
    {
        private readonly List<Parameter> _items;
        internal ParameterMap(IEnumerable<Parameter> items) { _items = items.ToList(); }
        public bool Contains(string key) => _items.Any(p => p.Definition.Name == key);
        public Parameter this[string key] => _items.FirstOrDefault(p => p.Definition.Name == key);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>A shared parameter file, read from and written back to Application.SharedParametersFilename.</summary>
    public class DefinitionFile
    {
        internal readonly string Path;
        internal DefinitionFile(string path) { Path = path; Groups = new DefinitionGroups(this); }
        public DefinitionGroups Groups { get; }

        internal static DefinitionFile Read(string path)
        {
            var file = new DefinitionFile(path);
            var groups = new Dictionary<string, DefinitionGroup>();
            foreach (var line in File.ReadAllLines(path))
            {
                var f = line.Split('\t');
                if (f[0] == "GROUP" && f.Length > 2) groups[f[1]] = file.Groups.Add(f[2]);
                else if (f[0] == "PARAM" && f.Length > 6 && groups.ContainsKey(f[5]))
                {
                    ParameterType t;
                    if (!Enum.TryParse(f[3], true, out t)) t = ParameterType.Text;
                    groups[f[5]].Definitions.Add(new ExternalDefinition(f[2], t, new Guid(f[1]), f[6] == "1"));
                }
            }
            return file;
        }

        internal void Save()
        {
            var lines = new List<string> { "# This is a Revit shared parameter file.", "# Do not edit manually.", "*META\tVERSION\tMINVERSION", "META\t2\t1", "*GROUP\tID\tNAME" };
            var gs = Groups.Cast<DefinitionGroup>().ToList();
            for (int i = 0; i < gs.Count; i++) lines.Add("GROUP\t" + (i + 1) + "\t" + gs[i].Name);
            lines.Add("*PARAM\tGUID\tNAME\tDATATYPE\tDATACATEGORY\tGROUP\tVISIBLE\tDESCRIPTION\tUSERMODIFIABLE");
            for (int i = 0; i < gs.Count; i++)
                foreach (ExternalDefinition d in gs[i].Definitions)
                    lines.Add(string.Join("\t", "PARAM", d.GUID.ToString(), d.Name, d.ParameterType.ToString().ToUpperInvariant(), "", (i + 1).ToString(), d.Visible ? "1" : "0", "", "1"));
            File.WriteAllLines(Path, lines);
        }
    }

    public class DefinitionGroups : IEnumerable
    {
        private readonly DefinitionFile _file;
        private readonly List<DefinitionGroup> _items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { _file = file; }
        internal DefinitionGroup Add(string name) { var g = new DefinitionGroup(_file, name); _items.Add(g); return g; }
        public DefinitionGroup Create(string name)
        {
            if (this[name] != null) throw new ArgumentException("A group named " + name + " already exists.");
            var g = Add(name);
            _file.Save();
            return g;
        }
        public DefinitionGroup this[string name] => _items.FirstOrDefault(g => g.Name == name);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name) { Name = name; Definitions = new Definitions(file, this); }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions : IEnumerable
    {
        private readonly DefinitionFile _file;
        private readonly DefinitionGroup _group;
        private readonly List<Definition> _items = new List<Definition>();
        internal Definitions(DefinitionFile file, DefinitionGroup group) { _file = file; _group = group; }
        internal void Add(Definition d) { _items.Add(d); }
        public Definition Create(string name, ParameterType type, bool visible)
        {
            if (this[name] != null) throw new ArgumentException("A definition named " + name + " already exists.");
            var d = new ExternalDefinition(name, type, Guid.NewGuid(), visible);
            _items.Add(d);
            _file.Save();
            return d;
        }
        public Definition this[string name] => _items.FirstOrDefault(d => d.Name == name);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class FamilyParameter
    {
        internal FamilyParameter(Definition definition, bool isInstance, BuiltInParameter builtIn = BuiltInParameter.INVALID)
        {
            Definition = definition; IsInstance = isInstance; BuiltIn = builtIn;
            Id = new ElementId(builtIn != BuiltInParameter.INVALID ? (int)builtIn : definition.Key);
        }
        internal readonly BuiltInParameter BuiltIn;
        public ElementId Id { get; }
        public Definition Definition { get; }
        public bool IsInstance { get; internal set; }
        public bool IsReadOnly { get; internal set; }
        public string Formula { get; internal set; }
        public bool IsDeterminedByFormula => !string.IsNullOrEmpty(Formula);
        public bool CanAssignFormula => !IsReadOnly && StorageType != StorageType.ElementId;
        public bool IsLocked { get; internal set; }
        public StorageType StorageType => Definition.StorageOf(Definition.ParameterType);
    }

    public class FamilyType
    {
        internal readonly Dictionary<int, object> Values = new Dictionary<int, object>();
        internal FamilyType(string name) { Name = name; }
        public string Name { get; internal set; }
        public bool HasValue(FamilyParameter p) => Values.ContainsKey(p.Definition.Key);
        internal object Get(FamilyParameter p) { object v; return Values.TryGetValue(p.Definition.Key, out v) ? v : null; }
    }

    /// <summary>The parameters and types of a family document.</summary>
    public class FamilyManager
    {
        private readonly Document _doc;
        internal readonly List<FamilyParameter> Params = new List<FamilyParameter>();
        internal readonly List<FamilyType> TypeList = new List<FamilyType>();

        internal FamilyManager(Document doc)
        {
            _doc = doc;
            Params.Add(new FamilyParameter(new InternalDefinition("Manufacturer", ParameterType.Text, BuiltInParameterGroup.PG_IDENTITY_DATA), false, BuiltInParameter.ALL_MODEL_MANUFACTURER));
            CurrentType = new FamilyType(" ");
            TypeList.Add(CurrentType);
        }

        public IEnumerable<FamilyParameter> Parameters => Params.ToList();
        public IEnumerable<FamilyType> Types => TypeList.ToList();
        public FamilyType CurrentType { get; set; }

        public FamilyType NewType(string typeName)
        {
            if (TypeList.Any(x => x.Name == typeName)) throw new ArgumentException("The type name " + typeName + " is already in use.");
            var t = new FamilyType(typeName);
            if (CurrentType != null) foreach (var kv in CurrentType.Values) t.Values[kv.Key] = kv.Value;
            if (TypeList.Count == 1 && TypeList[0].Name == " ") TypeList.Clear();
            TypeList.Add(t);
            return CurrentType = t;
        }

        public FamilyParameter get_Parameter(string name) => Params.FirstOrDefault(p => p.Definition.Name == name);
        public FamilyParameter get_Parameter(BuiltInParameter builtIn) => Params.FirstOrDefault(p => p.BuiltIn == builtIn && builtIn != BuiltInParameter.INVALID);

        public FamilyParameter AddParameter(string parameterName, BuiltInParameterGroup parameterGroup, ParameterType parameterType, bool isInstance)
        {
            if (get_Parameter(parameterName) != null) throw new InvalidOperationException("The parameter " + parameterName + " already exists in the family.");
            return Added(new FamilyParameter(new InternalDefinition(parameterName, parameterType, parameterGroup), isInstance));
        }

        public FamilyParameter AddParameter(ExternalDefinition familyDefinition, BuiltInParameterGroup parameterGroup, bool isInstance)
        {
            if (get_Parameter(familyDefinition.Name) != null) throw new InvalidOperationException("The parameter " + familyDefinition.Name + " already exists in the family.");
            familyDefinition.ParameterGroup = parameterGroup;
            return Added(new FamilyParameter(familyDefinition, isInstance));
        }

        private FamilyParameter Added(FamilyParameter p)
        {
            Params.Add(p);
            _doc?.Log(() => Params.Remove(p));
            return p;
        }

        public void RemoveParameter(FamilyParameter familyParameter)
        {
            if (familyParameter.BuiltIn != BuiltInParameter.INVALID) throw new ArgumentException("Built-in parameters cannot be removed.");
            Params.Remove(familyParameter);
            foreach (var t in TypeList) t.Values.Remove(familyParameter.Definition.Key);
        }

        public void MakeInstance(FamilyParameter familyParameter) { familyParameter.IsInstance = true; }
        public void MakeType(FamilyParameter familyParameter) { familyParameter.IsInstance = false; }

        public void SetFormula(FamilyParameter familyParameter, string formula)
        {
            if (formula != null && !familyParameter.CanAssignFormula) throw new InvalidOperationException("A formula cannot be assigned to " + familyParameter.Definition.Name + ".");
            familyParameter.Formula = formula;
        }

        public bool IsParameterLockable(FamilyParameter familyParameter) => familyParameter.StorageType == StorageType.Double;
        public void SetParameterLocked(FamilyParameter familyParameter, bool locked)
        {
            if (!IsParameterLockable(familyParameter)) throw new InvalidOperationException("The parameter cannot be locked.");
            familyParameter.IsLocked = locked;
        }

        public void Set(FamilyParameter familyParameter, string value) => Store(familyParameter, StorageType.String, value);
        public void Set(FamilyParameter familyParameter, double value) => Store(familyParameter, StorageType.Double, value);
        public void Set(FamilyParameter familyParameter, int value) => Store(familyParameter, StorageType.Integer, value);

        public void SetValueString(FamilyParameter familyParameter, string value)
        {
            switch (familyParameter.StorageType)
            {
                case StorageType.Double: Set(familyParameter, double.Parse(value, CultureInfo.CurrentCulture)); break;
                case StorageType.Integer: Set(familyParameter, int.Parse(value, CultureInfo.CurrentCulture)); break;
                default: Set(familyParameter, value); break;
            }
        }

        private void Store(FamilyParameter p, StorageType type, object value)
        {
            if (CurrentType == null) throw new InvalidOperationException("There is no current type.");
            if (p.IsReadOnly || p.IsDeterminedByFormula) throw new InvalidOperationException("The parameter " + p.Definition.Name + " is read-only or driven by a formula.");
            if (p.StorageType != type) throw new ArgumentException("The value does not match the storage type of " + p.Definition.Name + ".");
            CurrentType.Values[p.Definition.Key] = value;
        }

        internal FamilyManager Clone(Document doc)
        {
            var m = new FamilyManager(doc);
            m.CopyFrom(this);
            return m;
        }

        internal void CopyFrom(FamilyManager other)
        {
            Params.Clear(); TypeList.Clear();
            Params.AddRange(other.Params);
            foreach (var t in other.TypeList)
            {
                var c = new FamilyType(t.Name);
                foreach (var kv in t.Values) c.Values[kv.Key] = kv.Value;
                TypeList.Add(c);
                if (t == other.CurrentType) CurrentType = c;
            }
            if (CurrentType == null) CurrentType = TypeList.FirstOrDefault();
        }
    }

    public class FamilySizeTableErrorInfo
    {
        public FamilySizeTableErrorType FamilySizeTableErrorType { get; internal set; }
    }

    /// <summary>The lookup (size) tables imported into a family document.</summary>
    public class FamilySizeTableManager
    {
        private static readonly Dictionary<Tuple<Document, int>, FamilySizeTableManager> Managers = new Dictionary<Tuple<Document, int>, FamilySizeTableManager>();
        private readonly Dictionary<string, string[]> _tables = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        public static FamilySizeTableManager GetFamilySizeTableManager(Document document, ElementId familyId)
        {
            FamilySizeTableManager m;
            return Managers.TryGetValue(Tuple.Create(document, familyId.IntegerValue), out m) ? m : null;
        }

        public static bool CreateFamilySizeTableManager(Document document, ElementId familyId)
        {
            var key = Tuple.Create(document, familyId.IntegerValue);
            if (Managers.ContainsKey(key)) return false;
            Managers[key] = new FamilySizeTableManager();
            return true;
        }

        public ICollection<string> GetAllSizeTableNames() => _tables.Keys.ToList();

        public bool ImportSizeTable(Document document, string filePath, FamilySizeTableErrorInfo errorInfo)
        {
            if (!File.Exists(filePath)) { errorInfo.FamilySizeTableErrorType = FamilySizeTableErrorType.FileNotFound; return false; }
            if (!filePath.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) { errorInfo.FamilySizeTableErrorType = FamilySizeTableErrorType.UnsupportedFileType; return false; }
            _tables[Path.GetFileNameWithoutExtension(filePath)] = File.ReadAllLines(filePath);
            return true;
        }
    }
}
