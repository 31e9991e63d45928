namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Library properties.
    /// </summary>
    public interface IEDITABLE_LIBRARY_RESOURCE : ILIBRARY_RESOURCE, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the title of the resource. The title can be used to consolidate extended descriptions into grouped collections of resources.
        /// </summary>
        new string Title { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the resource is local or not.
        /// </summary>
        new bool IsLocal { get; set; }
    }
}
