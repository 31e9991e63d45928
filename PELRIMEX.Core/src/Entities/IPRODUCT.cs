using System;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Product properties.
    /// </summary>
    public interface IPRODUCT : 
        ILIBRARY_ITEM,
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
        /// Gets the library the product belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the product option rule (read-only). The option rule defines the finishing process of the product, compiling it with a finishing combination.
        /// </summary>
        IOPTION_RULE Rule { get; }

        /// <summary>
        /// Gets the business part number of the library item.
        /// </summary>
        string PartNumber { get; }

        /// <summary>
        /// Gets the description of the product.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the mirror product of the product.
        /// </summary>
        IPRODUCT MirrorProduct { get; }

        /// <summary>
        /// Gets the product 2D dwg. Cannot be null.
        /// </summary>
        IPRODUCT_DWG DWG2D { get; }

        /// <summary>
        /// Gets the product 3D dwg. Cannot be null.
        /// </summary>
        IPRODUCT_DWG DWG3D { get; }

        /// <summary>
        /// Gets the product Revit Family. Cannot be null.
        /// </summary>
        IPRODUCT_RFA RFA { get; }

        /// <summary>
        /// Gets the product Revit model. Cannot be null.
        /// </summary>
        IPRODUCT_RVT RVT { get; }

        /// <summary>
        /// Gets the product 2D SketchUp. Cannot be null.
        /// </summary>
        IPRODUCT_SKP SKP2D { get; }

        /// <summary>
        /// Gets the product 3D SketchUp. Cannot be null.
        /// </summary>
        IPRODUCT_SKP SKP3D { get; }

        /// <summary>
        /// Gets the list classifications (read-only). A product can have more than one classification.
        /// </summary>
        ReadOnlyCollection<IPRODUCT_CLASSIFICATION> Classifications { get; }

        /// <summary>
        /// Gets the list of texture layers (read-only). The texture layers defines the texture of the product.
        /// </summary>
        ReadOnlyCollection<ITEXTURE_LAYER> Layers { get; }

        /// <summary>
        /// Gets the date of the last modification in the product.
        /// </summary>
        DateTime LastModificationUTC { get; }

        /// <summary>
        /// Gets the width of the finished product.
        /// </summary>
        double Width { get; }

        /// <summary>
        /// Gets the height of the finished product.
        /// </summary>
        double Height { get; }

        /// <summary>
        /// Gets the length of the finished product.
        /// </summary>
        double Length { get; }

        /// <summary>
        /// Gets the default height of the finished product.
        /// </summary>
        double DefaultHeight { get; }
    }
}
