namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing price zone properties.
    /// </summary>
    public interface IEDITABLE_PRICE_ZONE: IPRICE_ZONE, IIDSEntity
    {
        /// <summary>
        /// The business number of the price zone in the library. In the context of the library a price zone must have a unique number.
        /// </summary>
        new string Number { get; set; }

        /// <summary>
        /// The business name of the price zone.
        /// </summary>
        new string Name { get; set; }

    }
}
