namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the information of a Library Resource Item.
    /// </summary>
    public interface ILIBRARY_RESOURCE_ITEM : IIDSEntity
    {
        /// <summary>
        /// Gets the library resource (read-only).
        /// </summary>
        ILIBRARY_RESOURCE LibraryResource { get; }

        /// <summary>
        /// The number of the library resource item. The number is used to uniquely identify a library resource item, within a collection of library resource items.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the extended description of the item. For example the product of a particular plenum is a great example of a resource item. The extended description should be descriptive enough to indetify the product by itself.
        /// </summary>
        string ExtendedDescription { get; }

        /// <summary>
        /// Gets the owner of the collection item if exists. This functionality was created to support the concept of secondary loaded data. For example, when the ILIBRARY_RESOURCE_PRODUCT.Product isn't loaded it doesn't have a owner. However when the property is lazy-loaded the owner is remembered.
        /// </summary>
        /// <returns>The owner of the element.</returns>
        IIDSEntity GetOwner();
    }
}
