namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Rotation Data element.
    /// </summary>
    public interface IEditableRotationData : IRotationData
    {
        /// <summary>
        /// The U angle value.
        /// </summary>
        new IEditableAngleValue UAngle { get; set; }

        /// <summary>
        /// The V angle value.
        /// </summary>
        new IEditableAngleValue VAngle { get; set; }

        /// <summary>
        /// The W angle value.
        /// </summary>
        new IEditableAngleValue WAngle { get; set; }
    }
}
