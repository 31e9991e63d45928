using System;
using PELRIMEX.Core.Requirements;
namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Author properties .
    /// </summary>
    public interface IEDITABLE_AUTHOR: IAUTHOR, IIDSEntity, R_RALMETEC2013_0010
    {
        /// <summary>
        /// The descriptive name of the author.
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// The manufacturer code unique for the author.
        /// </summary>
        new string ManufacturerCode { get; set; }

        /// <summary>
        /// The default height name for AutoCAD.
        /// </summary>
        new string AutoCADDefaultHeightName { get; set; }

        /// <summary>
        /// The default height name for Revit.
        /// </summary>
        new string RevitDefaultHeightName { get; set; }

        /// <summary>
        /// Gets the Angle Unit type.
        /// </summary>
        new AngleUnitType AngleUnit { get; set; }
        
        /// <summary>
        /// Gets the Scale Unit type.
        /// </summary>
        new ScaleUnitType ScaleUnit { get; set; }

        /// <summary>
        /// Gets the Textures DateTime Metadata value expressed in UTC.
        /// This value determines when was the textures cache last updated. This information is usefull for updating a local cache of the texture information.
        /// </summary>
        new DateTime TexturesMetadataDateUTC { get; set; }
    }
}
