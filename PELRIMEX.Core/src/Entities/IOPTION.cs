using System.Collections.ObjectModel;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option properties.
    /// </summary>
    public interface IOPTION: IIDSEntity
    {
        /// <summary>
        /// Gets the library the option belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the number of the option.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the display number of the option. The display number is used to override the standard number, for display purposes. 
        /// </summary>
        string DisplayNumber { get; }

        /// <summary>
        /// Gets the description of the option.
        /// </summary>
        string Description { get; }
        
        /// <summary>
        /// Gets the color of the option.
        /// </summary>
        int Color { get; }

        /// <summary>
        /// Gets the red color of the option.
        /// </summary>
        int ColorR { get; }

        /// <summary>
        /// Gets the green color of the option.
        /// </summary>
        int ColorG { get; }

        /// <summary>
        /// Gets the blue color of the option.
        /// </summary>
        int ColorB { get; }

        /// <summary>
        /// Gets the main texture of the option (read-only).
        /// </summary>
        ITEXTURE MainTexture { get; }
        
        /// <summary>
        /// Gets the subgroup of the option (read-only). The subgroup is used when an option requires another set of options to be further specified.
        /// </summary>
        IOPTION_GROUP SubGroup { get; }
        
        /// <summary>
        /// Gets the list of Texture layers (read-only). The texture layers define the finish of the option.
        /// </summary>
        ReadOnlyCollection<ITEXTURE_LAYER> TextureLayers { get; }

    }
}
