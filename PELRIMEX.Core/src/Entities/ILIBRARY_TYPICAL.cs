using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Library Typical properties.
    /// </summary>
    public interface ILIBRARY_TYPICAL : 
        ILIBRARY_ITEM, 
        R_RALMETEC2013_0002, 
        R_RALMETEC2013_0003, 
        R_RALMETEC2013_0004, 
        R_RALMETEC2013_0005,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0027,
        R_RALMETEC2013_0028,
        ITypical,
        IIDSEntity,
        PELRIMEX.Requirements.R0002,
        PELRIMEX.Requirements.R0027,
        PELRIMEX.Requirements.R0009,
        PELRIMEX.Requirements.R0013,
        PELRIMEX.Core.Requirements.R_RALMETEC2013_0029,
        PELRIMEX.Core.Requirements.R_RALMETEC2013_0030
    {      
        /// <summary>
        /// Gets the library the typical belongs to.
        /// </summary>
        new ILIBRARY Library { get; }
    }
}
