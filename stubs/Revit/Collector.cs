// Stand-in for Revit 2015's API: FilteredElementCollector, element filters and ElementTransformUtils.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class BoundingBoxContainsPointFilter : ElementFilter
    {
        private readonly XYZ _point;
        public BoundingBoxContainsPointFilter(XYZ point) { _point = point; }
        public override bool PassesFilter(Element element)
        {
            var b = element.get_BoundingBox(null);
            const double tol = 1e-9;
            return b != null && _point.X >= b.Min.X - tol && _point.X <= b.Max.X + tol && _point.Y >= b.Min.Y - tol && _point.Y <= b.Max.Y + tol
                && _point.Z >= b.Min.Z - tol && _point.Z <= b.Max.Z + tol;
        }
    }

    internal class ElementClassFilter : ElementFilter
    {
        private readonly Type _type;
        public ElementClassFilter(Type type) { _type = type; }
        public override bool PassesFilter(Element element) => _type.IsInstanceOfType(element);
    }

    internal class ElementCategoryFilter : ElementFilter
    {
        private readonly int _category;
        public ElementCategoryFilter(BuiltInCategory category) { _category = (int)category; }
        public override bool PassesFilter(Element element) => element.Category != null && element.Category.Id.IntegerValue == _category;
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _items;
        public FilteredElementCollector(Document document) { _items = document.Elements.ToList(); }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category) => WherePasses(new ElementCategoryFilter(category));
        public FilteredElementCollector WherePasses(ElementFilter filter) { _items = _items.Where(filter.PassesFilter).ToList(); return this; }
        public FilteredElementCollector WhereElementIsNotElementType() { _items = _items.Where(e => !(e is ElementType)).ToList(); return this; }
        public IList<Element> ToElements() => _items.ToList();
        public IEnumerator<Element> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementToMove, XYZ translation)
            => Change(document, elementToMove, p => p + translation, 0);

        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)
        {
            XYZ a = axis.GetEndPoint(0), u = axis.Direction;
            Change(document, elementToRotate, p =>
            {
                // Rodrigues' rotation of p about the axis through a along u.
                XYZ v = p - a;
                XYZ r = v * Math.Cos(angle) + u.CrossProduct(v) * Math.Sin(angle) + u * (u.DotProduct(v) * (1 - Math.Cos(angle)));
                return a + r;
            }, angle);
        }

        /// <summary>Creates a mirrored copy of the element (Revit 2015 keeps the original).</summary>
        public static void MirrorElement(Document document, ElementId elementToMirror, Plane plane) { MirrorCopy(document, elementToMirror, plane); }

        private static Element MirrorCopy(Document document, ElementId id, Plane plane)
        {
            var copy = Get(document, id).CopyElement();
            var lp = copy.Location as LocationPoint;
            if (lp != null)
            {
                var d = plane.Reflect(new XYZ(Math.Cos(lp.Rotation), Math.Sin(lp.Rotation), 0)) - plane.Reflect(XYZ.Zero);
                copy.Location = new LocationPoint(plane.Reflect(lp.Point), Math.Atan2(d.Y, d.X));
            }
            else copy.Location?.Apply(plane.Reflect, 0);
            var fi = copy as FamilyInstance;
            if (fi != null) fi.Mirrored = !fi.Mirrored;
            document.Add(copy);
            var group = copy as Group;
            if (group != null)
            {
                var members = group.Members.ToList();
                group.Members.Clear();
                foreach (var m in members)
                {
                    var mc = MirrorCopy(document, m, plane);
                    mc.GroupId = group.Id;
                    group.Members.Add(mc.Id);
                }
            }
            return copy;
        }

        private static Element Get(Document document, ElementId id)
        {
            var e = document.GetElement(id);
            if (e == null) throw new ArgumentException("The element " + id + " does not exist in the document.");
            return e;
        }

        private static void Change(Document document, ElementId id, Func<XYZ, XYZ> f, double rotation)
        {
            var e = Get(document, id);
            var old = e.Location?.Copy();
            e.Location?.Apply(f, rotation);
            document.Log(() => e.Location = old);
            var g = e as Group;
            if (g != null) foreach (var m in g.Members) Change(document, m, f, rotation);
        }
    }
}
