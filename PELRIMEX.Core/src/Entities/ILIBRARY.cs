using System;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Library properties.
    /// </summary>
    public interface ILIBRARY:
        IIDSEntity,
        R0012,
        R0013,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011
    {
        /// <summary>
        /// The descriptive information of the location of the package.
        /// </summary>
        ILOCATION Location { get; }

        /// <summary>
        /// The author that owns the library.
        /// </summary>
        IAUTHOR Author { get; }

        /// <summary>
        /// Gets the value of the number (business unique identifier) of the library.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the descriptive name of the library.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the description of the library.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the version number of the library.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Gets the catalog code of the library.
        /// </summary>
        string CatalogCode { get; }

        /// <summary>
        /// Gets the Angle Unit type.
        /// </summary>
        AngleUnitType AngleUnit { get; }

        /// <summary>
        /// Gets the Scale Unit type.
        /// </summary>
        ScaleUnitType ScaleUnit { get; }

        /// <summary>
        /// Gets a value indicating whether the library contains prices or not.
        /// </summary>
        bool IsPricingON { get; }

        /// <summary>
        /// Gets a value indicating whether the library contains textures or not.
        /// </summary>
        bool IsTexturesON { get; }

        /// <summary>
        /// Gets the Prices DateTime Metadata value expressed in UTC.
        /// This value determines when was the prices cache last updated. This information is usefull for updating a local cache of the price information.
        /// </summary>
        DateTime PricesMetadataDateUTC { get; }

        /// <summary>
        /// Gets the date of the file version expressed in UTC.
        /// </summary>
        DateTime VersionDateUTC { get; }

        /// <summary>
        /// Gets a value indicating whether the library is private or not.
        /// </summary>
        bool IsPrivate { get; }

        /// <summary>
        /// Gets a value indicating whether the library prices are private or not.
        /// </summary>
        bool IsPricesPrivate { get; }
    }
}
