using System;
using System.Collections.Generic;
using System.Linq;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Revit Family properties.
    /// </summary>
    public interface IEDITABLE_PRODUCT_FAMILY : IPRODUCT_FAMILY
    {
        /// <summary>
        /// Gets or sets the computer used to create the family. Can't be null.
        /// </summary>
        new string Computer { get; set; }

        /// <summary>
        /// Gets or sets the name of the family .Can't be null.
        /// </summary>
        new string Name { get; set; }

        /// <summary>
        /// Gets or sets the version of the family. Can't be null.
        /// </summary>
        new string Version { get; set; }

        /// <summary>
        /// Checks if family contains a parameter with the name specified parameter.
        /// </summary>
        /// <param name="sName">The parameter's name.</param>
        /// <returns>True if it contains the parameter, false otherwise.</returns>
        new bool ContainsParameter(string sName);

        /// <summary>
        /// Checks if the family contains the specified product part number.
        /// </summary>
        /// <param name="sPartNumber">The product part number.</param>
        /// <returns>True if it contains the specified product, false otherwise.</returns>
        new bool ContainsProduct(string sPartNumber);

        /// <summary>
        /// Sets the paramenter value for the specified product.
        /// </summary>
        /// <param name="sPartNumber">The part number of the product.</param>
        /// <param name="sParamName">The parameter's name.</param>
        /// <param name="sParamValue">The product parameter value.</param>
        void SetProductValue(string sPartNumber, string sParamName, string sParamValue);

        /// <summary>
        /// Adds a new parameter to the family.
        /// </summary>
        /// <param name="objParameter">The parameter to add to the family. Can't be null.</param>
        void AddParameter(IEDITABLE_PRODUCT_PARAMETER objParameter);

        /// <summary>
        /// Clears all the Family Parameters.
        /// </summary>
        void ClearParameters();

        /// <summary>
        /// Removes a family parameter with the specified name from the family.
        /// </summary>
        /// <param name="sParameterName">The parameter to remove.</param>
        void RemoveParameter(string sParameterName);

        /// <summary>
        /// Removes the indicated family parameter from the family.
        /// </summary>
        /// <param name="objParameter">The parameter to remove.</param>
        void RemoveParameter(IPRODUCT_PARAMETER objParameter);

        /// <summary>
        /// Gets the specified family parameter.
        /// </summary>
        /// <param name="sName">The parameter name to load.</param>
        /// <returns>The parameter (read-only). Null reference if the parameter is not found.</returns>
        new IEDITABLE_PRODUCT_PARAMETER GetParameter(string sName);

        /// <summary>
        /// Gets all the parameters within the family.
        /// </summary>
        /// <returns>The parameters in the family(read-only).</returns>
        new IEnumerable<IEDITABLE_PRODUCT_PARAMETER> GetParameters();

        /// <summary>
        /// Gets all the parameters and their values set for the specified product part number in the family.
        /// </summary>
        /// <param name="sPartNumber">The product part number.</param>
        /// <returns>The parameters and their values (read-only). Parameter value can be null if not set.</returns>
        new IEnumerable<KeyValuePair<string, string>> GetProductParameters(string sPartNumber);

        /// <summary>
        /// Gets the list of products in the family.
        /// </summary>
        /// <returns>The list of product (read-only) in the family.</returns>
        new IEnumerable<string> GetProducts();
    }
}
