using System;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// Interface used for accessing Revit Family Parameter properties.
    /// </summary>
    public interface IEDITABLE_PRODUCT_PARAMETER : IPRODUCT_PARAMETER, IIDSEntity
    {
        /// <summary>
        /// Adds a product value to the product identified by the specified product identifier.
        /// </summary>
        /// <param name="sPartNumber">The part number of the product.</param>
        /// <param name="sValue">The value value to add.</param>
        void AddProductValue(string sPartNumber, string sValue);

        /// <summary>
        /// Gets and sets the formula of the Family Parameter. Can be null if no association. 
        /// </summary>
        string Formula { get; set; }

        /// <summary>
        /// Gets and sets the group. Group indicates the type of label represented inside the Revit Family. They are Accounting, General and Electrical.
        /// </summary>
        string Group { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the parameter is locked or not.
        /// </summary>
        bool Locked { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the parameter is removable or not.
        /// </summary>
        bool Remove { get; set; }

        /// <summary>
        /// Gets and sets a value indicating whether the parameter is reportable or not.
        /// </summary>
        bool Reporting { get; set; }

        /// <summary>
        /// Gets and sets the creation time of the parameter
        /// </summary>
        int Creation { get; set; }

        /// <summary>
        /// Gets and sets the discipline of the parameter.
        /// </summary>
        int Discipline { get; set; }

        /// <summary>
        /// Gets and sets the Revit Category.
        /// </summary>
        int RevitCategory { get; set; }

        /// <summary>
        /// Gets and sets the Revit Group.
        /// </summary>
        int RevitGroup { get; set; }

        /// <summary>
        /// Gets and sets the Revit Parameter Status.
        /// </summary>
        int RevitParameterStatus { get; set; }

        /// <summary>
        /// Gets and sets the Revit storage type.
        /// </summary>
        int RevitStorageType { get; set; }

        /// <summary>
        /// Gets and sets the Revit type.
        /// </summary>
        int RevitType { get; set; }

        /// <summary>
        /// Gets and sets the parameter type.
        /// </summary>
        int Type { get; set; }
    }
}
