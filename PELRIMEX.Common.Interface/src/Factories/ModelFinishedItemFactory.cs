/*
 * Implements IFinishedProductFactory so core finished-product code, which works with the base
 * types for positions, option groups, options, selected options and items, receives the
 * interface's model classes instead. Each overload passes its arguments straight to the matching
 * constructor and makes no checks of its own, so null or unknown numbers reach the model
 * unchanged.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.FinishedProduct;
using PELRIMEX.Core.Factories;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.Common.Interface.Factories
{
    public class ModelFinishedItemFactory : IFinishedProductFactory
    {
        #region IFinishedProductFactory Members

        public FinishedOptionGroupPosition CreatePosition(FinishedOptionGroup objGroup)
        {
            return new ModelOptionGroupPosition(objGroup);
        }

        public FinishedOptionGroup CreateGroup(ILIBRARY objLibrary, string sGroupNumber)
        {
            return new ModelOptionGroup(objLibrary, sGroupNumber);
        }

        public FinishedOptionGroup CreateGroup(IOPTION_GROUP objGroup)
        {
            return new ModelOptionGroup(objGroup);
        }

        /// <summary>
        /// Builds an option from a library and option number alone.
        /// </summary>
        public FinishedOption CreateOption(ILIBRARY objLibrary, string sOptionNumber)
        {
            return new ModelOption(objLibrary, sOptionNumber);
        }

        /// <summary>
        /// Builds an option within a known group, identified by its display number.
        /// </summary>
        public FinishedOption CreateOption(ILIBRARY objLibrary, IOPTION_GROUP objGroup, string sOptionDisplayNumber)
        {
            return new ModelOption(objLibrary, objGroup, sOptionDisplayNumber);
        }

        public FinishedOption CreateOption(IOPTION objOption)
        {
            return new ModelOption(objOption);
        }

        public FinishedSelectedOption CreateSelectedOption(FinishedOption objOptionModel)
        {
            return new ModelSelectedOption(objOptionModel);
        }

        public FinishedItem CreateItem(string sHandle, IPRODUCT objProduct)
        {
            return new ModelFinishedProduct(sHandle, objProduct);
        }

        /// <summary>
        /// Same as the overload above, but also passes a finish value to the product.
        /// </summary>
        public FinishedItem CreateItem(string sHandle, IPRODUCT objProduct, string sFinishValue)
        {
            return new ModelFinishedProduct(sHandle, objProduct, sFinishValue);
        }
        #endregion
    }
}
