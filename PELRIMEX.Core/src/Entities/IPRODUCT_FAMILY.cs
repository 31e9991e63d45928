using System;
using System.Collections.Generic;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Product Family properties.
    /// </summary>
    public interface IPRODUCT_FAMILY : IIDSEntity
    {
        /// <summary>
        /// Gets the library the family belongs to (read-only).
        /// </summary>
        ILIBRARY Library { get; }

        /// <summary>
        /// Gets the computer used to create the family. Can't be null.
        /// </summary>
        string Computer { get; }

        /// <summary>
        /// Gets the physical GUID of the family. Can't be null.
        /// </summary>
        string GUID { get; }

        /// <summary>
        /// Gets the name of the family .Can't be null.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the version of the family. Can't be null.
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Checks if family contains a parameter with the name specified parameter.
        /// </summary>
        /// <param name="sName">The parameter's name.</param>
        /// <returns>True if it contains the parameter, false otherwise.</returns>
        bool ContainsParameter(string sName);

        /// <summary>
        /// Checks if the family contains the specified product part number.
        /// </summary>
        /// <param name="sPartNumber">The product part number.</param>
        /// <returns>True if it contains the specified product, false otherwise.</returns>
        bool ContainsProduct(string sPartNumber);

        /// <summary>
        /// Gets the specified family parameter.
        /// </summary>
        /// <param name="sName">The parameter name to load.</param>
        /// <returns>The parameter (read-only). Null reference if the parameter is not found.</returns>
        IPRODUCT_PARAMETER GetParameter(string sName);

        /// <summary>
        /// Gets all the parameters within the family.
        /// </summary>
        /// <returns>The parameters in the family(read-only).</returns>
        IEnumerable<IPRODUCT_PARAMETER> GetParameters();

        /// <summary>
        /// Gets all the parameters and their values set for the specified product part number in the family.
        /// </summary>
        /// <param name="sPartNumber">The product part number.</param>
        /// <returns>The parameters and their values (read-only). Parameter value can be null if not set.</returns>
        IEnumerable<KeyValuePair<string, string>> GetProductParameters(string sPartNumber);

        /// <summary>
        ///  Gets the list of products in the family.
        /// </summary>
        /// <returns>The list of product (read-only) in the family.</returns>
        IEnumerable<string> GetProducts();
    }
}
