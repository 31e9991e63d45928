// Stand-in for Revit 2015's API: the elements of Autodesk.Revit.DB (families, symbols, instances, groups, levels,
// phases, views, spatial elements) and the element sets. Host-side constructors build what a model already holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override bool Equals(object obj) => obj is ElementId && ((ElementId)obj).IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
    }

    public class Category
    {
        private Category(BuiltInCategory bic) { Id = new ElementId((int)bic); }
        public ElementId Id { get; }
        /// <summary>The category of a built-in category (host side; Revit's is Category.GetCategory(doc, bic)).</summary>
        public static Category Of(BuiltInCategory bic) => new Category(bic);
    }

    public class Element
    {
        private List<Parameter> _parameters = new List<Parameter>();
        private Dictionary<Guid, Entity> _entities = new Dictionary<Guid, Entity>();
        private string _name = string.Empty;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public virtual string Name { get { return _name; } set { var old = _name; _name = value; Document?.Log(() => _name = old); } }
        public Category Category { get; set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
        public WorksetId WorksetId { get; set; } = WorksetId.InvalidWorksetId;
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;
        public Location Location { get; set; }
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        public ParameterMap ParametersMap => new ParameterMap(_parameters);
        public Parameter get_Parameter(string name) => _parameters.FirstOrDefault(p => p.Definition.Name == name);
        public Parameter get_Parameter(BuiltInParameter parameterId) => _parameters.FirstOrDefault(p => p.Id.IntegerValue == (int)parameterId && parameterId != BuiltInParameter.INVALID);
        public Parameter LookupParameter(string name) => get_Parameter(name);

        /// <summary>Adds a parameter to the element (host side; Revit adds them through families and bindings).</summary>
        public Parameter AddParameter(Definition definition, StorageType storageType, BuiltInParameter builtIn = BuiltInParameter.INVALID)
        {
            var p = new Parameter(this, definition, storageType, builtIn);
            _parameters.Add(p);
            return p;
        }

        public Entity GetEntity(Schema schema)
        {
            if (schema == null) throw new ArgumentNullException(nameof(schema));
            Entity e;
            return _entities.TryGetValue(schema.GUID, out e) ? e.Copy() : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            if (!entity.IsValid()) throw new ArgumentException("The entity is not valid.");
            Guid g = entity.Schema.GUID;
            Entity old;
            bool had = _entities.TryGetValue(g, out old);
            _entities[g] = entity.Copy();
            Document?.Log(() => { if (had) _entities[g] = old; else _entities.Remove(g); });
        }

        public bool DeleteEntity(Schema schema)
        {
            Entity old;
            if (!_entities.TryGetValue(schema.GUID, out old)) return false;
            _entities.Remove(schema.GUID);
            Document?.Log(() => _entities[schema.GUID] = old);
            return true;
        }

        /// <summary>
        /// The view argument is ignored here, and the box is the span of the location points
        /// widened by Extent on every side. Revit computes the box from the element's geometry, for
        /// the given view when one is passed. For example, a point-placed family instance at (1, 2,
        /// 3) gets Min (0.5, 1.5, 2.5) and Max (1.5, 2.5, 3.5), because its Extent is 0.5.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var pts = Location?.Points().ToList();
            if (pts == null || pts.Count == 0) return null;
            double pad = Extent;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(pts.Min(p => p.X) - pad, pts.Min(p => p.Y) - pad, pts.Min(p => p.Z) - pad),
                Max = new XYZ(pts.Max(p => p.X) + pad, pts.Max(p => p.Y) + pad, pts.Max(p => p.Z) + pad),
            };
        }

        /// <summary>Half-size of the element around its location, used for its bounding box.</summary>
        internal virtual double Extent => 0;
        /// <summary>True when deleting <paramref name="other"/> deletes this element too.</summary>
        internal virtual bool DependsOn(Element other) => other is Group && other.Id == GroupId;
        /// <summary>Gives a fresh copy its own collections.</summary>
        internal virtual void AfterCopy() { }

        /// <summary>A copy of the element with its parameters, storage and location (not yet in a document).</summary>
        internal Element CopyElement()
        {
            var c = (Element)MemberwiseClone();
            c.Id = ElementId.InvalidElementId;
            c.Document = null;
            c.Location = Location?.Copy();
            c._parameters = _parameters.Select(p => new Parameter(c, p.Definition, p.StorageType, p.BuiltIn) { Value = p.Value }).ToList();
            c._entities = _entities.ToDictionary(kv => kv.Key, kv => kv.Value.Copy());
            c.AfterCopy();
            return c;
        }
    }

    public class ElementType : Element { }

    public class Family : Element
    {
        internal FamilyManager Definition;
        public Category FamilyCategory { get; set; }
        public FamilySymbolSet Symbols => new FamilySymbolSet(Document?.Elements.OfType<FamilySymbol>().Where(s => s.Family == this) ?? Enumerable.Empty<FamilySymbol>());
    }

    public class FamilySymbolSet : IEnumerable
    {
        private readonly List<FamilySymbol> _items;
        internal FamilySymbolSet(IEnumerable<FamilySymbol> items) { _items = items.ToList(); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Family family) { Family = family; Category = family.FamilyCategory; }
        public Family Family { get; }
        internal override bool DependsOn(Element other) => other == Family || base.DependsOn(other);
    }

    public class FamilyInstance : Element
    {
        internal FamilyInstance(FamilySymbol symbol) { Symbol = symbol; Category = symbol.Category; Name = symbol.Name; }
        public FamilySymbol Symbol { get; set; }
        public Element Host { get; internal set; }
        public bool Mirrored { get; internal set; }
        /// <summary>The room the instance stands in (the host sets it; Revit computes it from room boundaries).</summary>
        public Architecture.Room Room { get; set; }
        /// <summary>The MEP part of the instance (connectors, fitting part type); the host sets it for MEP families.</summary>
        public MEPModel MEPModel { get; set; }
        /// <summary>
        /// Built only from the location point's position and its rotation about Z, with BasisZ left
        /// as the global Z. An instance with no point location gets the zero origin and no
        /// rotation. Revit returns the instance's actual placement instead.
        /// </summary>
        public Transform GetTransform()
        {
            var lp = Location as LocationPoint;
            double r = lp?.Rotation ?? 0;
            var t = new Transform { Origin = lp?.Point ?? XYZ.Zero, BasisX = new XYZ(Math.Cos(r), Math.Sin(r), 0), BasisY = new XYZ(-Math.Sin(r), Math.Cos(r), 0) };
            if (Mirrored) t.BasisX = t.BasisX * -1;
            return t;
        }
        internal override double Extent => 0.5;
        internal override bool DependsOn(Element other) => other == Symbol || (Host != null && other == Host) || base.DependsOn(other);
    }

    public class GroupType : ElementType { }

    public class Group : Element
    {
        internal List<ElementId> Members = new List<ElementId>();
        internal override void AfterCopy() { Members = Members.ToList(); }
        public GroupType GroupType { get; set; }
        public IList<ElementId> GetMemberIds() => Members.ToList();
        public ICollection<ElementId> UngroupMembers()
        {
            var ids = Members.ToList();
            var doc = Document;
            foreach (var e in ids.Select(doc.GetElement).Where(x => x != null)) { var g = e.GroupId; e.GroupId = ElementId.InvalidElementId; doc.Log(() => e.GroupId = g); }
            Members.Clear();
            doc.Log(() => Members.AddRange(ids));
            Document.Delete(Id);
            return ids;
        }
        internal override bool DependsOn(Element other) => other == GroupType || base.DependsOn(other);
    }

    public class Level : Element
    {
        public Level(string name, double elevation) { Name = name; Elevation = elevation; Category = Category.Of(BuiltInCategory.OST_Levels); }
        public double Elevation { get; set; }
        /// <summary>
        /// Always equals Elevation here. Revit measures ProjectElevation from the project origin,
        /// so the two can differ there.
        /// </summary>
        public double ProjectElevation => Elevation;
    }

    public class Phase : Element
    {
        public Phase(string name) { Name = name; }
    }

    public class ProjectInfo : Element
    {
        public string Number { get; set; } = string.Empty;
    }

    public class View : Element
    {
        private Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        internal override void AfterCopy() { _overrides = _overrides.ToDictionary(kv => kv.Key, kv => kv.Value); }
        public View(ViewType viewType, Level genLevel, string name) { ViewType = viewType; GenLevel = genLevel; Name = name; Category = Category.Of(BuiltInCategory.OST_Views); }
        public ViewType ViewType { get; }
        public Level GenLevel { get; }
        public string ViewName { get { return Name; } set { Name = value; } }
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId)
        {
            OverrideGraphicSettings o;
            return _overrides.TryGetValue(elementId, out o) ? o : new OverrideGraphicSettings();
        }
        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) { _overrides[elementId] = overrideGraphicSettings; }
    }

    public class ViewSet : IEnumerable
    {
        private readonly List<View> _items = new List<View>();
        public bool Insert(View item) { if (_items.Contains(item)) return false; _items.Add(item); return true; }
        public int Size => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class SpatialElement : Element
    {
        /// <summary>
        /// Settable here; in Revit a spatial element's area is read-only and computed from its
        /// boundaries.
        /// </summary>
        public double Area { get; set; }
        public Level Level => Document?.GetElement(LevelId) as Level;
    }

    public class Area : SpatialElement
    {
        public Area() { Category = Category.Of(BuiltInCategory.OST_Areas); }
    }

    public class Wall : Element
    {
        public Wall(Curve curve, double width) { Location = new LocationCurve(curve); Width = width; Category = Category.Of(BuiltInCategory.OST_Walls); }
        /// <summary>
        /// Settable here; in Revit a wall's width is read-only and comes from its wall type.
        /// </summary>
        public double Width { get; set; }
        internal override double Extent => Width / 2;
    }

    public class Dimension : Element
    {
        public Dimension(double? value) { Value = value; Category = Category.Of(BuiltInCategory.OST_Dimensions); }
        /// <summary>
        /// Settable here; in Revit a dimension's value is read-only and measured from its
        /// references.
        /// </summary>
        public double? Value { get; set; }
    }

    public class SketchPlane : Element
    {
        public Plane Plane { get; private set; }
        public static SketchPlane Create(Document document, Plane plane) => document.Add(new SketchPlane { Plane = plane });
    }

    public class Extrusion : Element
    {
        public bool IsSolid { get; internal set; }
        public CurveArrArray Profile { get; internal set; }
        public SketchPlane SketchPlane { get; internal set; }
        public double Height { get; internal set; }
    }

    public class ImportInstance : Element
    {
        internal DWGImportOptions Options;
        internal View OwnerView;
        public FamilyElementVisibility Visibility { get; private set; }
        public void SetVisibility(FamilyElementVisibility visibility) { Visibility = visibility; }
    }

    public class FamilyElementVisibility
    {
        public FamilyElementVisibility(FamilyElementVisibilityType type) { VisibilityType = type; }
        public FamilyElementVisibilityType VisibilityType { get; }
        public bool IsShownInCoarse { get; set; } = true;
        public bool IsShownInMedium { get; set; } = true;
        public bool IsShownInFine { get; set; } = true;
    }

    public class ElementSet : IEnumerable
    {
        internal readonly List<Element> Items = new List<Element>();
        public bool Insert(Element element) { if (Items.Contains(element)) return false; Items.Add(element); return true; }
        public bool Contains(Element element) => Items.Contains(element);
        public void Clear() { Items.Clear(); }
        public int Size => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class ElementArray : IEnumerable
    {
        private readonly List<Element> _items = new List<Element>();
        public void Append(Element element) { _items.Add(element); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public Room() { Category = Category.Of(BuiltInCategory.OST_Rooms); }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam, Brace, Column, Footing, UnknownFraming }
}
