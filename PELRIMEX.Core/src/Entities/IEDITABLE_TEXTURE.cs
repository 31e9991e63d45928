namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// 	Interface for accessing texture properties.
    /// </summary>
    public interface IEDITABLE_TEXTURE: ITEXTURE, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the material type of the texture.
        /// </summary>
        new MaterialType Material { get; set; }

        /// <summary>
        /// Gets or sets the classes of the texture.
        /// </summary>
        new string Classes { get; set; }
        
        /// <summary>
        /// Gets or sets the map type of the texture.
        /// </summary>
        new TextureMapType MapType { get; set; }

        /// <summary>
        /// Gets or sets the color of the texture.
        /// </summary>
        new IEditableColorData Color { get; set; }

        /// <summary>
        /// Gets or sets the image of the texture.
        /// </summary>
        new IEditableImageData Image { get; set; }

        /// <summary>
        /// Gets or sets the fade value of the image of the texture.
        /// </summary>
        new double ImageFade { get; set; }

        /// <summary>
        /// Gets or sets the glossiness of the texture.
        /// </summary>
        new double Glossiness { get; set; }

        /// <summary>
        /// Gets or sets the transparency information of the texture.
        /// </summary>
        new IEditableTransparencyData TransparencyInfo { get; set; }
    
        /// <summary>
        /// Gets or sets the cutouts of a texture.
        /// </summary>
        new IEditableCutoutsData Cutouts { get; set; }
        
        /// <summary>
        /// Gets or sets the bump data of a texture.
        /// </summary>
        new IEditableBumpData Bump { get; set; }
    }
}
