namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Cutouts Data element.
    /// </summary>
    public interface ICutoutsData
    {
        /// <summary>
        /// Gets the cutout image data.
        /// </summary>
        IImageData Image { get; }
    }
}
