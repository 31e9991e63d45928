namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a Library Resource Item.
    /// </summary>
    public interface IEDITABLE_LIBRARY_RESOURCE_ITEM : ILIBRARY_RESOURCE_ITEM, IIDSEntity
    {
        /// <summary>
        /// Gets the library resource (read-only).
        /// </summary>
        new IEDITABLE_LIBRARY_RESOURCE LibraryResource { get; }
        
        /// <summary>
        /// Gets or sets the extended description of the item. For example the product of a particular plenum is a great example of a resource item. The extended description should be descriptive enough to indetify the product by itself.
        /// </summary>
        new string ExtendedDescription { get; set; }
    }
}
