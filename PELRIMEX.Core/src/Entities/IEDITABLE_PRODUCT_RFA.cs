namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing the encryted serialized element Product Revit Family.
    /// </summary>
    public interface IEDITABLE_PRODUCT_RFA : IPRODUCT_RFA, IEDITABLE_PRODUCT_GRAPHIC
    {
        /// <summary>
        /// The type of the family.
        /// </summary>
        new string FamilyType { get; set; }

        /// <summary>
        /// True when the family is mirrored, false otherwise.
        /// </summary>
        new bool IsMirrored { get; set; }

        /// <summary>
        /// The scheduled text info.
        /// </summary>
        new IEDITABLE_PRODUCT_RFA_TEXT TextInfo { get; set; }

        /// <summary>
        /// The CSV info.
        /// </summary>
        new IEDITABLE_PRODUCT_RFA_CSV CSVInfo { get; set; }
    }
}
