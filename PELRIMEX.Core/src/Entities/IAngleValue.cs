namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Angle Value element.
    /// This is used for the U, V, and W angle of the texture.
    /// </summary>
    public interface IAngleValue
    {
        /// <summary>
        /// Gets the angle value.
        /// </summary>
        double Value { get; }

        /// <summary>
        /// Gets the angle unit type.
        /// </summary>
        AngleUnitType Unit { get; }
    }
}
