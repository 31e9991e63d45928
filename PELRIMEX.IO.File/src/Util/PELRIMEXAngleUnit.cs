using PELRIMEX.Core.Entities;

namespace PELRIMEX.IO.File.Util
{
    public class PELRIMEXAngleUnit
    {
        public const int DefaultPrecision = 2;

        public PELRIMEXAngleUnit()
        {
            Type = AngleUnitType.Degrees;
            Precision = DefaultPrecision;
        }

        public AngleUnitType Type { get; set; }
        public int Precision { get; set; }

        public PELRIMEXAngleUnit Clone() { return (PELRIMEXAngleUnit)MemberwiseClone(); }
    }
}
