namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing price zone properties.
    /// </summary>
    public interface IPRICE_ZONE: IIDSEntity
    {
        /// <summary>
        /// Gets the library the price zone belongs to (Read-Only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the business number of the price zone in the library. In the context of the library a price zone must have a unique number.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the business name of the price zone.
        /// </summary>
        string Name { get; }
    }
}
