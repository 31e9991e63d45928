namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Length units in which the values of a library or project are given.
    /// </summary>
    public enum ScaleUnitType
    {
        Undefine,
        Millimeter,
        Centimeter,
        Meter,
        Kilometer,
        Inch,
        Foot,
        Yard,
        Mile,
        Custom
    }
}
