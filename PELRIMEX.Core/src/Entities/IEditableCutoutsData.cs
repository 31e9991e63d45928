namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Cutouts Data element.
    /// </summary>
    public interface IEditableCutoutsData : ICutoutsData
    {
        /// <summary>
        /// Gets the cutout image data.
        /// </summary>
        new IEditableImageData Image { get; set; }
    }
}
