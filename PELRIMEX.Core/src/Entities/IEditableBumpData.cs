namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Bump Data element.
    /// </summary>
    public interface IEditableBumpData : IBumpData
    {
        /// <summary>
        /// The transparency information.
        /// </summary>
        new double Transparency { get; set; }

        /// <summary>
        /// The image data.
        /// </summary>
        new IEditableImageData Image { get; set; }
    }
}
