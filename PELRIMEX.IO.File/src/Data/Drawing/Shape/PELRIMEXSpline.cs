/*
 * Describes a NURBS curve: its settings are properties, and its control points and knots are lists
 * filled in order and read back as array copies.
 */
using System.Collections.Generic;
using PELRIMEX.IO.File.Data.Drawing.Util;

namespace PELRIMEX.IO.File.Data.Drawing.Shape
{
    /// <summary>
    /// A NURBS curve: degree, weighted control points and knots.
    /// </summary>
    public class PELRIMEXSpline : IDSIShape
    {
        private readonly List<ControlPoint> _lstControlPoints = new List<ControlPoint>();
        private readonly List<double> _lstKnots = new List<double>();

        public int Degree { get; set; }
        public bool Rational { get; set; }
        public bool Closed { get; set; }
        public bool Periodic { get; set; }
        public double ControlPointTolerance { get; set; }
        public double KnotTolerance { get; set; }

        public bool AddControlPoint(ControlPoint objPoint)
        {
            // Null is refused with false, as in the drawing's add methods.
            if (objPoint == null) return false;
            _lstControlPoints.Add(objPoint);
            return true;
        }

        public bool AddKnot(double dKnot)
        {
            // Knots are kept exactly as added, with no check of order or range, so the result is
            // always true.
            _lstKnots.Add(dKnot);
            return true;
        }

        public ControlPoint[] GetControlPoints() { return _lstControlPoints.ToArray(); }
        public double[] GetKnots() { return _lstKnots.ToArray(); }

        public class ControlPoint : PELRIMEXPoint
        {
            /// <summary>
            /// The coordinates are copied through ToArray, so the control point shares nothing with
            /// objPoint. A null objPoint throws before Weight is set.
            /// </summary>
            public ControlPoint(PELRIMEXPoint objPoint, double dWeight) : base(objPoint.ToArray())
            {
                Weight = dWeight;
            }

            public double Weight { get; private set; }
        }
    }
}
