using PELRIMEX.IO.File.Data.Drawing.Util;

namespace PELRIMEX.IO.File.Data.Drawing.Operation
{
    /// <summary>
    /// A plane given by three points.
    /// </summary>
    public class PELRIMEXPlan
    {
        public PELRIMEXPoint P1 { get; set; }
        public PELRIMEXPoint P2 { get; set; }
        public PELRIMEXPoint P3 { get; set; }
    }
}
