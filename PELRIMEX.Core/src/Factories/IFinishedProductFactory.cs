/*
 * Each part of a finished product (position, group, option, selected option and item) has a
 * creation point here. Groups and options can be made from their numbers within a library or from
 * an existing library entity.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.FinishedProduct;

namespace PELRIMEX.Core.Factories
{
    /// <summary>
    /// Makes the finished-product objects, so the interface can hand in its own subclasses.
    /// </summary>
    public interface IFinishedProductFactory
    {
        FinishedOptionGroupPosition CreatePosition(FinishedOptionGroup objGroup);
        FinishedOptionGroup CreateGroup(ILIBRARY objLibrary, string sGroupNumber);
        FinishedOptionGroup CreateGroup(IOPTION_GROUP objGroup);
        FinishedOption CreateOption(ILIBRARY objLibrary, string sOptionNumber);
        /// <summary>
        /// Here the option is found by its display number within the given option group, not by its
        /// own number.
        /// </summary>
        FinishedOption CreateOption(ILIBRARY objLibrary, IOPTION_GROUP objGroup, string sOptionDisplayNumber);
        FinishedOption CreateOption(IOPTION objOption);
        /// <summary>
        /// The selected option is made from the option it models.
        /// </summary>
        FinishedSelectedOption CreateSelectedOption(FinishedOption objOptionModel);
        FinishedItem CreateItem(string sHandle, IPRODUCT objProduct);
        /// <summary>
        /// Like the other CreateItem, but it also takes a finish value as text.
        /// </summary>
        FinishedItem CreateItem(string sHandle, IPRODUCT objProduct, string sFinishValue);
    }
}
