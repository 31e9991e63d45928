namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the encryted serialized element Product Dwg.
    /// </summary>
    public interface IEDITABLE_PRODUCT_DWG : IPRODUCT_DWG, IEDITABLE_PRODUCT_GRAPHIC  
    {
        /// <summary>
        /// The layer name of the dwg.
        /// </summary>
        new string Layer { get; set; }

        /// <summary>
        /// True when the dwg is 3D, false when it is 2D.
        /// </summary>
        new bool Is3D { get; set; }

        /// <summary>
        /// True when the dwg is mirrored, false when it is not.
        /// </summary>
        new bool IsMirrored { get; set; }
    }
}
