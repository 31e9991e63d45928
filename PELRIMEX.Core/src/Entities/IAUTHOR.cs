using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Author properties.
    /// </summary>
    public interface IAUTHOR: IIDSEntity, R_RALMETEC2013_0010
    {
        /// <summary>
        /// The descriptive information of the location of the package.
        /// </summary>
        ILOCATION Location { get; }

        /// <summary>
        /// The number identifier of the author.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// The descriptive name of the author.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The default height name for AutoCAD.
        /// </summary>
        string AutoCADDefaultHeightName { get; }

        /// <summary>
        /// The default height name for Revit.
        /// </summary>
        string RevitDefaultHeightName { get; }

        /// <summary>
        /// The manufacturer code unique for the author.
        /// </summary>
        string ManufacturerCode { get; }

        /// <summary>
        /// Gets the Angle Unit type.
        /// </summary>
        AngleUnitType AngleUnit { get; }

        /// <summary>
        /// Gets the Scale Unit type.
        /// </summary>
        ScaleUnitType ScaleUnit { get; }

        /// <summary>
        /// Gets a value indicating whether the Author Contains texture information.
        /// If true then textures information can be loaded for the Author and its libraries.
        /// </summary>
        bool ContainsTextures { get; }

        /// <summary>
        /// Gets the Textures DateTime Metadata value expressed in UTC.
        /// This value determines when was the textures cache last updated. This information is usefull for updating a local cache of the texture information.
        /// </summary>
        DateTime TexturesMetadataDateUTC { get; }
    }
}
