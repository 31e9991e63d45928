namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Bump Data element.
    /// </summary>
    public interface IBumpData
    {
        /// <summary>
        /// The transparency information.
        /// </summary>
        double Transparency { get; }

        /// <summary>
        /// The image data.
        /// </summary>
        IImageData Image { get; }
    }
}
