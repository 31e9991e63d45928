namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the encryted serialized element Product Autodesk SketchUp.
    /// </summary>
    public interface IEDITABLE_PRODUCT_SKP : IPRODUCT_SKP, IEDITABLE_PRODUCT_GRAPHIC
    {
        /// <summary>
        /// The layer name of the file.
        /// </summary>
        new string Layer { get; set; }

        /// <summary>
        /// True when the file is 3D, false when it is not.
        /// </summary>
        new bool Is3D { get; set; }

        /// <summary>
        /// True when the file is mirrored, false when it is not.
        /// </summary>
        new bool IsMirrored { get; set; }
    }
}
