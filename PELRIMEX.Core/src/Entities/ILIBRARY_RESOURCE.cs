using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the a library resource.
    /// </summary>
    public interface ILIBRARY_RESOURCE : IIDSEntity
    {
        /// <summary>
        /// The library to which the resource belongs to.
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// The number of the library resource. The number is used to uniquely identify a resource within a  collection of library resources.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the title of the resource. The title can be used to consolidate extended descriptions into grouped collections of common descriptions.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets a value indicating whether the resource is local or not.
        /// </summary>
        bool IsLocal { get; }
    }
}
