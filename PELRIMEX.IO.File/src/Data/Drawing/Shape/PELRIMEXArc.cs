using PELRIMEX.IO.File.Data.Drawing.Util;

namespace PELRIMEX.IO.File.Data.Drawing.Shape
{
    /// <summary>
    /// An arc from its vertex around its center through the angle.
    /// </summary>
    public class PELRIMEXArc : IDSIShape
    {
        public double Angle { get; set; }
        public PELRIMEXPoint Vertex { get; set; }
        public PELRIMEXPoint Center { get; set; }
    }
}
