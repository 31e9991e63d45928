using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Interface for accessing user tags in a library.
    /// </summary>
    public interface IUserTagDAO :
        R_RALMETEC2013_0002,
        R_RALMETEC2013_0003,
        R_RALMETEC2013_0004,
        R_RALMETEC2013_0005,
        R_RALMETEC2013_0006,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0007
    {
        /// <summary>
        /// Checks if the indicated library item is associated to the indicated tag.
        /// </summary>
        /// <param name="objItem">The library item to search for.</param>
        /// <param name="sTag">The user tag.</param>
        /// <returns>True if the library item has the tag associated, false if otherwise.</returns>
        bool IsAssociated(ILIBRARY_ITEM objItem, string sTag);

        /// <summary>
        /// Associates the specified library item with the indicated user tag.
        /// </summary>
        /// <param name="objItem">The item that will have the tag.</param>
        /// <param name="sTag">The user tag.</param>
        void Associate(ILIBRARY_ITEM objItem, string sTag);

        /// <summary>
        /// Dissociates the indicated library item from the indicated user tag.
        /// </summary>
        /// <param name="objItem">The item associated to the tag.</param>
        /// <param name="sTag">The user tag.</param>
        void Dissociate(ILIBRARY_ITEM objItem, string sTag);

        /// <summary>
        /// Loads all the user tags associated to the specified library item.
        /// </summary>
        /// <param name="lstTags">List of tags that will contain the values.</param>
        /// <param name="objItem">The library item that contains the tags.</param>
        void LoadUserTags(IList<string> lstTags, ILIBRARY_ITEM objItem);

        /// <summary>
        /// Searches all the user tags in all the libraries.
        /// The only requirement is that the tag matches the indicated search term.
        /// </summary>
        /// <param name="sTerm">The search term.</param>
        /// <param name="lstResults">The list of results that will be updated.</param>
        /// <param name="objCriteria">The search criteria.</param>
        /// <param name="objGraphicFilter">Graphic filter.</param>
        /// <param name="objLibraryItemLoader">Library item loader.</param>
        void SearchTerm(string sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, IUserTagLibraryItemLoader objLibraryItemLoader);

        /// <summary>
        /// Searches all the user tags in the indicated library.
        /// The only requirement is that the tag matches the indicated search term.
        /// </summary>
        /// <param name="sTerm">The search term.</param>
        /// <param name="objLibrary">The library containing the data.</param>
        /// <param name="lstResults">The list of results that will be updated.</param>
        /// <param name="objCriteria">The search criteria.</param>
        /// <param name="objFilter">The filter to avoid composite products.</param>
        /// <param name="objLoader">The loader with basic product information and no children.</param>
        void SearchTerm(string sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter, IUserTagLibraryItemLoader objLoader);

        /// <summary>
        /// Searches all the user tags in the indicated author.
        /// The only requirement is that the tag matches the indicated search term.
        /// </summary>
        /// <param name="sTerm">The search term.</param>
        /// <param name="objAuthor">The author to search all the libraries in.</param>
        /// <param name="lstResults">The list of results that will be updated.</param>
        /// <param name="objCriteria">The search criteria.</param>
        /// <param name="objFilter">The filter to avoid composite products.</param>
        /// <param name="objLoader">The loader with basic product information and no children.</param>
        void SearchTerm(string sTerm, IAUTHOR objAuthor, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter, IUserTagLibraryItemLoader objLoader);

        /// <summary>
        /// Counts the amount of tags that match the specified search term.
        /// The count can be up to double.
        /// </summary>
        /// <param name="sTerm">The search term.</param>
        /// <param name="objItem">The library item containing the tag.</param>
        /// <param name="objCriteria">The search criteria.</param>
        /// <returns>The amount of items that match.</returns>
        int MatchTags(string sTerm, ILIBRARY_ITEM objItem, ISearchCriteria objCriteria);
        
    }

    /// <summary>
    /// Library item loader to be used by the user tag dao.
    /// </summary>
    public interface IUserTagLibraryItemLoader
    {
        /// <summary>
        /// Loads a product.
        /// </summary>
        /// <param name="sAuthorNumber">Author number.</param>
        /// <param name="sLibraryNumber">Library number.</param>
        /// <param name="sPartNumber">Part number.</param>
        /// <returns>The loaded product.</returns>
        IEDITABLE_PRODUCT GetProduct(string sAuthorNumber, string sLibraryNumber, string sPartNumber);

        /// <summary>
        /// Loads a typical.
        /// </summary>
        /// <param name="sAuthorNumber">Author number.</param>
        /// <param name="sLibraryNumber">Library number.</param>
        /// <param name="sNumber">Number.</param>
        /// <returns>The loaded typical.</returns>
        IEDITABLE_TYPICAL GetTypical(string sAuthorNumber, string sLibraryNumber, string sNumber);
    }
}
