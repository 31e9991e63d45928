using System.Collections.ObjectModel;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Group properties.
    /// </summary>
    public interface IOPTION_GROUP: IIDSEntity
    {
        /// <summary>
        /// Gets the library the option group belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the number of the option group.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the name of the option group.
        /// </summary>
        string Name { get; }

        /// <summary>
        ///  Gets the list of options (read-only). The options within this group, only one of these options will be chosen at one given time.
        /// </summary>
        ReadOnlyCollection<IOPTION> Options { get; }
        
        /// <summary>
        ///  Gets the list of texture layers (read-only). The texture layers within this group, only one of these specified texture layers will exist at one given time.
        /// </summary>
        ReadOnlyCollection<ITEXTURE_LAYER> TextureLayers { get; }
    }
}
