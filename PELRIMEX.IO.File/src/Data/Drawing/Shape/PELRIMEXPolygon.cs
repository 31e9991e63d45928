/*
 * Holds a polygon's vertices in the order added. Unlike the drawing's add methods, AddPoint
 * accepts null too.
 */
using System.Collections.Generic;
using PELRIMEX.IO.File.Data.Drawing.Util;

namespace PELRIMEX.IO.File.Data.Drawing.Shape
{
    public class PELRIMEXPolygon : IDSIShape
    {
        private readonly List<PELRIMEXPoint> _lstPoints = new List<PELRIMEXPoint>();

        public void AddPoint(PELRIMEXPoint objPoint) { _lstPoints.Add(objPoint); }
        public PELRIMEXPoint[] GetPoints() { return _lstPoints.ToArray(); }
    }
}
