// Stand-in for Revit 2015's API: geometry of Autodesk.Revit.DB (XYZ, Transform, curves, planes, locations, colours).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ Zero => new XYZ();
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public bool IsZeroLength() => GetLength() < 1e-9;
        public XYZ Normalize() { var l = GetLength(); return l < 1e-9 ? this : this * (1 / l); }
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double DistanceTo(XYZ o) => (this - o).GetLength();
        /// <summary>Angle from this vector to <paramref name="right"/> around <paramref name="normal"/>, in [0, 2π).</summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ a = Project(this, normal), b = Project(right, normal);
            double ang = Math.Atan2(normal.Normalize().DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }
        private static XYZ Project(XYZ v, XYZ n) { var u = n.Normalize(); return v - u * v.DotProduct(u); }
        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public override string ToString() => string.Format("({0}, {1}, {2})", X, Y, Z);
    }

    public class Transform
    {
        public static Transform Identity => new Transform();
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public double Determinant => BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
    }

    public class Plane
    {
        public Plane(XYZ normal, XYZ origin) { Normal = normal.Normalize(); Origin = origin; }
        public XYZ Normal { get; }
        public XYZ Origin { get; }
        /// <summary>The point reflected across this plane.</summary>
        internal XYZ Reflect(XYZ p) => p - Normal * (2 * (p - Origin).DotProduct(Normal));
    }

    public abstract class Curve
    {
        protected XYZ[] Ends;
        public XYZ GetEndPoint(int index) => Ends[index];
        internal abstract Curve Map(Func<XYZ, XYZ> f);
    }

    public class Line : Curve
    {
        private Line(XYZ a, XYZ b) { Ends = new[] { a, b }; }
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // The only check is a distance under 1e-9. Revit rejects any line shorter than the
            // application's short-curve tolerance, which is far larger.
            if (endpoint1.DistanceTo(endpoint2) < 1e-9) throw new ArgumentException("The points are too close.");
            return new Line(endpoint1, endpoint2);
        }
        public XYZ Direction => (Ends[1] - Ends[0]).Normalize();
        internal override Curve Map(Func<XYZ, XYZ> f) => new Line(f(Ends[0]), f(Ends[1]));
    }

    public class Ellipse : Curve
    {
        private Ellipse() { }
        public static Ellipse Create(XYZ center, double xRadius, double yRadius, XYZ xAxis, XYZ yAxis, double startParameter, double endParameter)
        {
            // Axes and radii are used as given. Revit requires perpendicular unit axes and
            // positive radii and throws otherwise.
            Func<double, XYZ> at = t => center + xAxis * (xRadius * Math.Cos(t)) + yAxis * (yRadius * Math.Sin(t));
            return new Ellipse { Center = center, XRadius = xRadius, YRadius = yRadius, Ends = new[] { at(startParameter), at(endParameter) } };
        }
        public XYZ Center { get; private set; }
        public double XRadius { get; private set; }
        public double YRadius { get; private set; }
        internal override Curve Map(Func<XYZ, XYZ> f) => new Ellipse { Center = f(Center), XRadius = XRadius, YRadius = YRadius, Ends = new[] { f(Ends[0]), f(Ends[1]) } };
    }

    public class CurveArray : IEnumerable
    {
        private readonly List<Curve> _items = new List<Curve>();
        public void Append(Curve curve) { _items.Add(curve); }
        public int Size => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class CurveArrArray : IEnumerable
    {
        private readonly List<CurveArray> _items = new List<CurveArray>();
        public void Append(CurveArray curves) { _items.Add(curves); }
        public int Size => _items.Count;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public abstract class Location
    {
        internal abstract void Apply(Func<XYZ, XYZ> f, double rotation);
        internal abstract Location Copy();
        internal abstract IEnumerable<XYZ> Points();
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point, double rotation = 0) { Point = point; Rotation = rotation; }
        public XYZ Point { get; set; }
        public double Rotation { get; private set; }
        internal override void Apply(Func<XYZ, XYZ> f, double rotation) { Point = f(Point); Rotation += rotation; }
        internal override Location Copy() => new LocationPoint(Point, Rotation);
        internal override IEnumerable<XYZ> Points() { yield return Point; }
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) { Curve = curve; }
        public Curve Curve { get; set; }
        internal override void Apply(Func<XYZ, XYZ> f, double rotation) { Curve = Curve.Map(f); }
        internal override Location Copy() => new LocationCurve(Curve);
        internal override IEnumerable<XYZ> Points() { yield return Curve.GetEndPoint(0); yield return Curve.GetEndPoint(1); }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public class OverrideGraphicSettings
    {
        public Color ProjectionFillColor { get; private set; }
        public Color ProjectionLineColor { get; private set; }
        public Color CutFillColor { get; private set; }
        public Color CutLineColor { get; private set; }
        public OverrideGraphicSettings SetProjectionFillColor(Color c) { ProjectionFillColor = c; return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color c) { ProjectionLineColor = c; return this; }
        public OverrideGraphicSettings SetCutFillColor(Color c) { CutFillColor = c; return this; }
        public OverrideGraphicSettings SetCutLineColor(Color c) { CutLineColor = c; return this; }
    }
}
