namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Option Price properties.
    /// </summary>
    public interface IOPTION_PRICE: IIDSEntity
    {
        /// <summary>
        /// Gets the library that the option belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the price zone the price belongs to (read-only).
        /// </summary>
        IPRICE_ZONE PriceZone { get; }

        /// <summary>
        /// Gets the option group the option price belongs to (read-only).
        /// </summary>
        IOPTION_GROUP Group { get; }

        /// <summary>
        /// Gets the option the option price belongs to (read-only).
        /// </summary>
        IOPTION Option { get; }

        /// <summary>
        /// Gets the price of the option.
        /// </summary>
        double Price { get; }

        /// <summary>
        /// Gets a value indicating whether the option price is percentage or not.
        /// </summary>
        bool IsPercentage { get; }
    }
}
