using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Library Location properties.
    /// </summary>
    public interface ILOCATION : IIDSEntity,
        R_RALMETEC2013_0017,
        R_RALMETEC2013_0018,
        R_RALMETEC2013_0019
    {
        /// <summary>
        /// Gets the number of the location.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the name of the location.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the path of the location.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Gets the type of access of the location.
        /// </summary>
        LocationAccess Access { get; }

        /// <summary>
        /// Gets a value indicating whether the location is available or not.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Gets a value indicating whether the location is in use or not.
        /// </summary>
        bool IsActive { get; set; }
    }
}
