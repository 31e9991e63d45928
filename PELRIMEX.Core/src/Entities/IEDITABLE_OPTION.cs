using System.Collections.Generic;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option properties.
    /// </summary>
    public interface IEDITABLE_OPTION : IOPTION, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the display number of the option. The display number is used to override the standard number, for display purposes. 
        /// </summary>
        new string DisplayNumber { get; set; }

        /// <summary>
        /// Gets or sets the description of the option.
        /// </summary>
        new string Description { get; set; }
        
        /// <summary>
        /// Gets or sets the color of the option.
        /// </summary>
        new int Color { get; set; }

        /// <summary>
        /// Gets or sets the red color of the option.
        /// </summary>
        new int ColorR { get; set; }

        /// <summary>
        /// Gets or sets the green color of the option.
        /// </summary>
        new int ColorG { get; set; }

        /// <summary>
        /// Gets or sets the blue color of the option.
        /// </summary>
        new int ColorB { get; set; }

        /// <summary>
        /// Gets or sets the main texture of the Option.
        /// </summary>
        new IEDITABLE_TEXTURE MainTexture { get; set; }
        
        /// <summary>
        /// Gets or sets the subgroup of the option. The subgroup is used when an option requires another set of options to be further specified.
        /// </summary>
        new IEDITABLE_OPTION_GROUP SubGroup { get; set; }
        
        /// <summary>
        /// Gets the editable list of Editable Texture layers (read-only). The texture layers define the finish of the option.
        /// </summary>
        new IList<IEDITABLE_TEXTURE_LAYER> TextureLayers { get; }

    }
}
