namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the encryted serialized element Product Revit Model.
    /// </summary>
    public interface IEDITABLE_PRODUCT_RVT : IPRODUCT_RVT, IEDITABLE_PRODUCT_GRAPHIC
    {
        /// <summary>
        /// The identifier of the file.
        /// </summary>
        new string Identifier { get; set; }
    }
}
