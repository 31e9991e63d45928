namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Price properties.
    /// </summary>
    public interface IEDITABLE_OPTION_PRICE: IOPTION_PRICE, IIDSEntity
    {
        /// <summary>
        /// Gets or sets the price of the option.
        /// </summary>
        new double Price { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the option price is percentage or not.
        /// </summary>
        new bool IsPercentage { get; set; }
    }
}
