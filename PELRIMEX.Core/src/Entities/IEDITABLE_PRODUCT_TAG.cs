using System.Collections.Generic;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface for accessing Product Tag properties.
    /// </summary>
    public interface IEDITABLE_PRODUCT_TAG: IPRODUCT_TAG, IIDSEntity
    {
        /// <summary>
        /// The name (tag) of the text. Cannot be null or empty.
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// The list of product part numbers (read-only). Part numbers define the products that the indicated tag is associated with. Cannot have null or empty values.
        /// </summary>
        new IList<string> ProductPartNumbers { get; }
    }
}
