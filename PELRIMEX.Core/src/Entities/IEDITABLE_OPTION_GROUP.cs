using System.Collections.Generic;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Group properties.
    /// </summary>
    public interface IEDITABLE_OPTION_GROUP: IOPTION_GROUP, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the name of the option group.
        /// </summary>
        new string Name { get; set; } 

        /// <summary>
        /// Gets the editable list of Option (read-only). The options within this group, only one of these options will be chosen at one given time.
        /// </summary>
        new IList<IEDITABLE_OPTION> Options { get; }
        
        /// <summary>
        /// Gets the editable list of texture layers (read-only). The texture layers within this group, only one of these specified texture layers will exist at one given time.
        /// </summary>
        new IList<IEDITABLE_TEXTURE_LAYER> TextureLayers { get; }
    }
}
