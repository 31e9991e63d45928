using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Library properties.
    /// </summary>
    public interface IEDITABLE_LIBRARY : ILIBRARY, IIDSEntity, 
        PELRIMEX.Requirements.R0012,
        PELRIMEX.Requirements.R0013,
        R_RALMETEC2013_0010, 
        R_RALMETEC2013_0011
    {
        /// <summary>
        /// The author that owns the library.
        /// </summary>
        new IEDITABLE_AUTHOR Author { get; }

        /// <summary>
        /// Gets and sets the descriptive name of the library.
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// Gets and sets the description of the library.
        /// </summary>
        new string Description { get; set; }

        /// <summary>
        /// Gets and sets the version number of the library.
        /// </summary>
        new string Version { get; set; }

        /// <summary>
        /// Gets and sets the catalog code of the library.
        /// </summary>
        new string CatalogCode { get; set; }

        /// <summary>
        /// Gets and sets the Angle Unit type.
        /// </summary>
        new AngleUnitType AngleUnit { get; set; }

        /// <summary>
        /// Gets and sets the Scale Unit type.
        /// </summary>
        new ScaleUnitType ScaleUnit { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the library contains prices or not.
        /// </summary>
        new bool IsPricingON { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the library contains textures or not.
        /// </summary>
        new bool IsTexturesON { get; set; }
        
        /// <summary>
        /// Gets and sets the Prices DateTime Metadata value expressed in UTC.
        /// This value determines when was the prices cache last updated. This information is usefull for updating a local cache of the price information.
        /// </summary>
        new DateTime PricesMetadataDateUTC { get; set; }
        
        /// <summary>
        /// Gets and sets the date of the version expressed in UTC.
        /// </summary>
        new DateTime VersionDateUTC { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the library is private or not.
        /// </summary>
        new bool IsPrivate { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the library prices are private or not.
        /// </summary>
        new bool IsPricesPrivate { get; set; }
    }
}
