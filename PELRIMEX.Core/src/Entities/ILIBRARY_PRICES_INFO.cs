using System;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the prices info of a Library.
    /// </summary>
    public interface ILIBRARY_PRICES_INFO
    {
        /// <summary>
        /// The library to which the info belongs.
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// The metadata date in UTC.
        /// </summary>
        DateTime MetadataDateUTC { get; }

        /// <summary>
        /// The amount of prices in the library.
        /// </summary>
        int PricesCount { get; }

    }
}
