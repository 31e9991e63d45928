namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a texture Transparency Data element.
    /// </summary>
    public interface IEditableTransparencyData: ITransparencyData
    {
        /// <summary>
        /// The opacity amount.
        /// </summary>
        new double Amount { get; set; }

        /// <summary>
        /// The image fade.
        /// </summary>
        new double ImageFade { get; set; }

        /// <summary>
        /// The Translucency.
        /// </summary>
        new double Translucency { get; set; }

        /// <summary>
        /// The Refraction.
        /// </summary>
        new double Refraction { get; set; }

        /// <summary>
        /// The Image.
        /// </summary>
        new IEditableImageData Image { get; set; }
    }
}
