namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the product price properties.
    /// </summary>
    public interface IEDITABLE_PRODUCT_PRICE: IPRODUCT_PRICE, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the price for the product price zone.
        /// </summary>
        new double Price { get; set; }

    }
}
