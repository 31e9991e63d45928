namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Enumeration used for indicating the angle units in which the values of a library are presented.
    /// </summary>
    public enum AngleUnitType
    {
        /// <summary>
        /// Value used to indicate that the unit is of degrees.
        /// </summary>
        Degrees,

        /// <summary>
        /// Value used to indicate that the value is of radians.
        /// </summary>
        Radians
    };
}
