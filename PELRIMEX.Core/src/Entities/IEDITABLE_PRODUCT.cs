using System.Collections.Generic;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Product properties.
    /// </summary>
    public interface IEDITABLE_PRODUCT : IPRODUCT, ILIBRARY_ITEM,
        R_RALMETEC2013_0002,
        R_RALMETEC2013_0003,
        R_RALMETEC2013_0004,
        R_RALMETEC2013_0005,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0029,
        R_RALMETEC2013_0030,
        IIDSEntity,
        R_RALMETEC2013_0027,
        R_RALMETEC2013_0028
    {
        /// <summary>
        /// Gets or sets the product option rule. The option rule defines the finishing process of the product, compiling it with a finishing combination.
        /// </summary>
        new IEDITABLE_OPTION_RULE Rule { get; set; }

        /// <summary>
        /// Gets or sets the business part number of the library item.
        /// </summary>
        new string PartNumber { get; set; }

        /// <summary>
        /// Gets or sets the description of the product.
        /// </summary>
        new string Description { get; set; }

        /// <summary>
        /// Gets or sets the mirror product of the product.
        /// </summary>
        new IEDITABLE_PRODUCT MirrorProduct { get; set; }

        /// <summary>
        /// Gets or sets the product 2D dwg. Cannot be null.
        /// </summary>
        new IEDITABLE_PRODUCT_DWG DWG2D { get; set; }

        /// <summary>
        /// Gets or sets the product 3D dwg. Cannot be null.
        /// </summary>
        new IEDITABLE_PRODUCT_DWG DWG3D { get; set; }

        /// <summary>
        /// Gets or sets the product Revit Family. Cannot be null.
        /// </summary>
        new IEDITABLE_PRODUCT_RFA RFA { get; set; }

        /// <summary>
        /// Gets or sets the product Revit model. Cannot be null.
        /// </summary>
        new IEDITABLE_PRODUCT_RVT RVT { get; set; }

        /// <summary>
        /// Gets or sets the product 2D SketchUp. Cannot be null.
        /// </summary>
        new IEDITABLE_PRODUCT_SKP SKP2D { get; set; }

        /// <summary>
        /// Gets or sets the product 3D SketchUp. Cannot be null.
        /// </summary>
        new IEDITABLE_PRODUCT_SKP SKP3D { get; set; }

        /// <summary>
        /// Gets the editable list classifications (read-only). A product can have more than one classification.
        /// </summary>
        new IList<IEDITABLE_PRODUCT_CLASSIFICATION> Classifications { get; }

        /// <summary>
        /// Gets the editable list of texture layers (read-only). The texture layers defines the texture of the product.
        /// </summary>
        new IList<IEDITABLE_TEXTURE_LAYER> Layers { get; }

        /// <summary>
        /// Gets the width of the finished product.
        /// </summary>
        new double Width { get; set; }

        /// <summary>
        /// Gets the height of the finished product.
        /// </summary>
        new double Height { get; set; }

        /// <summary>
        /// Gets the length of the finished product.
        /// </summary>
        new double Length { get; set; }

        /// <summary>
        /// Gets the default height of the finished product.
        /// </summary>
        new double DefaultHeight { get; set; }

        /// <summary>
        /// Updates the the last modification date to the current UTC time.
        /// </summary>
        void UpdateLastModificationUTC();
    }
}
