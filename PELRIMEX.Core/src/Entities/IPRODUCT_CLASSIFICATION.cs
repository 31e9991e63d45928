using System.Collections.ObjectModel;
using PELRIMEX.Requirements;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Product Classification properties.
    /// </summary>
    public interface IPRODUCT_CLASSIFICATION: IIDSEntity,
        R0014
    {
        /// <summary>
        ///  Gets the library the product classification belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the parent product classification of the product classification.
        /// </summary>
        IPRODUCT_CLASSIFICATION Parent { get; }

        /// <summary>
        /// Gets the number (unique text identifier) of the product classification.
        /// </summary>
        string Number { get; }

        /// <summary>
        /// Gets the display name of the classification.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the display order of the classification.
        /// </summary>
        int Order { get; }

        /// <summary>
        /// Gets the list of product classifications (read-only). A classification can have 0 or more sub classifications.
        /// </summary>
        ReadOnlyCollection<IPRODUCT_CLASSIFICATION> Children { get; }
        
        /// <summary>
        /// Gets the list of Product (read-only).
        /// </summary>
        ReadOnlyCollection<IPRODUCT> Products { get; }
        
        /// <summary>
        /// Gets the list of Library Typical (read-only). A classification can have 0 or more typicals.
        /// </summary>
        ReadOnlyCollection<ILIBRARY_TYPICAL> Typicals { get; }
    }
}
