using System.Collections.Generic;
using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Product Classification properties.
    /// </summary>
    public interface IEDITABLE_PRODUCT_CLASSIFICATION : IPRODUCT_CLASSIFICATION, IIDSEntity,
        R0014,
        R0012,
        R0013
    {
        /// <summary>
        /// Gets or sets the parent product classification of the product classification.
        /// </summary>
        new IEDITABLE_PRODUCT_CLASSIFICATION Parent { get; set; }

        /// <summary>
        /// Gets or sets the display name of the classification.
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// Gets or sets the display order of the classification.
        /// </summary>
        new int Order { get; set; }

        /// <summary>
        /// Gets the editable list of product classifications (read-only). A classification can have 0 or more sub classifications.
        /// </summary>
        new IList<IEDITABLE_PRODUCT_CLASSIFICATION> Children { get; }
        
        /// <summary>
        /// Gets the editable list of Product (read-only).
        /// </summary>
        new IList<IEDITABLE_PRODUCT> Products { get; }
        
        /// <summary>
        /// Gets the editable list of Library Typical (read-only). A classification can have 0 or more typicals.
        /// </summary>
        new IList<IEDITABLE_TYPICAL> Typicals { get; }
    }
}
