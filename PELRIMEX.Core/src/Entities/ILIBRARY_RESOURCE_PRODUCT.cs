namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the library resource product element.
    /// </summary>
    public interface ILIBRARY_RESOURCE_PRODUCT : ILIBRARY_RESOURCE_ITEM, IIDSEntity
    {
        /// <summary>
        /// The associated product.
        /// </summary>
        IPRODUCT Product { get; }
    }
}
