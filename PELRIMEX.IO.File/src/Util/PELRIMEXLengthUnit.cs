using PELRIMEX.Core.Entities;

namespace PELRIMEX.IO.File.Util
{
    /// <summary>
    /// The length unit of a project file and how values are shown in it.
    /// </summary>
    public class PELRIMEXLengthUnit
    {
        public const bool DefaultFractional = false;
        public const int DefaultPrecision = 2;

        public PELRIMEXLengthUnit()
        {
            Type = ScaleUnitType.Foot;
            Fractional = DefaultFractional;
            Precision = DefaultPrecision;
        }

        public ScaleUnitType Type { get; set; }
        public bool Fractional { get; set; }
        public int Precision { get; set; }

        public PELRIMEXLengthUnit Clone() { return (PELRIMEXLengthUnit)MemberwiseClone(); }
    }
}
