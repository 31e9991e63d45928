namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the encryted serialized element Product Dwg.
    /// </summary>
    public interface IPRODUCT_DWG : IPRODUCT_GRAPHIC, IIDSEntity 
    {
        /// <summary>
        /// The layer name of the dwg.
        /// </summary>
        string Layer { get; }

        /// <summary>
        /// Gets a value indicating whether the Dwg is 3D representation or not..
        /// </summary>
        bool Is3D { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is mirrored or not..
        /// </summary>
        bool IsMirrored { get; }
    }
}
