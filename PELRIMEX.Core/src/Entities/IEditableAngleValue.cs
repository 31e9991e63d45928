namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Angle Value element.
    /// This is used for the U, V, and W angle of the texture.
    /// </summary>
    public interface IEditableAngleValue : IAngleValue
    {
        /// <summary>
        /// Gets the angle value.
        /// </summary>
        new double Value { get; set; }

        /// <summary>
        /// Gets the angle unit type.
        /// </summary>
        new AngleUnitType Unit { get; set; }
    }
}
