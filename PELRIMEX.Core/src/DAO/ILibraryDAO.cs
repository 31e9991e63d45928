/*
 * Declares the data access for a location's authors, libraries and library content. Each Get
 * method returns one entity looked up by number, GUID or part number, mostly within a given
 * library. Each Load method fills a list the caller passes instead of returning a new one. Lookups
 * narrow from author to library to content, so a library passed in usually comes from GetLibrary
 * or LoadLibraries.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Authors, libraries and their content (classifications, products, families, tags, resources)
    /// stored within a location.
    /// </summary>
    public interface ILibraryDAO
    {
        IEDITABLE_AUTHOR GetAuthor(string sAuthorNumber);
        /// <summary>
        /// Adds to the passed list, so callers clear it first if they want only fresh entries.
        /// </summary>
        void LoadAuthors(IList<IEDITABLE_AUTHOR> lstAuthors);
        void RemoveAuthor(IAUTHOR objAuthor);

        /// <summary>
        /// Returns the first library with this number, whatever its author.
        /// </summary>
        IEDITABLE_LIBRARY GetLibrary(string sLibraryNumber);
        /// <summary>
        /// Matches both number and author, because the one-argument overload can return a library
        /// of another author with the same number.
        /// </summary>
        IEDITABLE_LIBRARY GetLibrary(string sLibraryNumber, IEDITABLE_AUTHOR objAuthor);
        void LoadLibraries(IList<IEDITABLE_LIBRARY> lstLibraries, IEDITABLE_AUTHOR objAuthor);
        void RemoveLibrary(ILIBRARY objLibrary);
        void ResetCache();
        /// <summary>
        /// Takes both numbers since a library number alone can repeat across authors.
        /// </summary>
        void ResetLibraryCache(string sAuthorNumber, string sLibraryNumber);
        /// <summary>
        /// Compares the library against a library root at another path.
        /// </summary>
        ILibraryCompareResult CompareLibrary(ILIBRARY objLibrary, string sNewLibraryRootPath);

        IEDITABLE_PRODUCT_CLASSIFICATION GetClassification(string sClassificationNumber, ILIBRARY objLibrary);
        void LoadClassifications(IList<IEDITABLE_PRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary);
        /// <summary>
        /// Loads only the direct children of the parent classification.
        /// </summary>
        void LoadClassifications(IList<IEDITABLE_PRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary, IEDITABLE_PRODUCT_CLASSIFICATION objParentClassification);
        /// <summary>
        /// Loads the classifications tied to the typical with this number.
        /// </summary>
        void LoadClassificationsByTypical(IList<IEDITABLE_PRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary, string sTypicalNumber);

        IEDITABLE_PRODUCT GetProduct(string sPartNumber, ILIBRARY objLibrary);
        void LoadAllProducts(IList<IEDITABLE_PRODUCT> lstProducts, ILIBRARY objLibrary);
        /// <summary>
        /// Products whose last modification (UTC) lies between the two filters, both included.
        /// </summary>
        void LoadAllProducts(IList<IEDITABLE_PRODUCT> lstProducts, ILIBRARY objLibrary, DateTime dtStartFilter, DateTime dtEndFilter);

        IEDITABLE_PRODUCT_FAMILY GetFamilyByGUID(ILIBRARY objLibrary, string sFamilyGUID);
        /// <summary>
        /// Looks up the family of one product; the overload below does many products in one call.
        /// </summary>
        IEDITABLE_PRODUCT_FAMILY GetFamilyByProdPartNumber(ILIBRARY objLibrary, string sPartNumber);
        /// <summary>
        /// The family of each given product that has one, keyed by part number.
        /// </summary>
        Dictionary<string, IEDITABLE_PRODUCT_FAMILY> GetFamilyByProdPartNumber(ILIBRARY objLibrary, IEnumerable<IEDITABLE_PRODUCT> lstProducts);
        void LoadProductTags(IList<IEDITABLE_PRODUCT_TAG> lstTags, ILIBRARY objLibrary, IPRODUCT objProduct);

        void LoadAllLibraryResources(IList<IEDITABLE_LIBRARY_RESOURCE> lstLibraryResources, ILIBRARY objLibrary);
        /// <summary>
        /// Loads the products tied to one library resource; the next two load its finish options
        /// and typicals.
        /// </summary>
        void LoadLibraryResourceProducts(IList<IEDITABLE_LIBRARY_RESOURCE_PRODUCT> lstProducts, IEDITABLE_LIBRARY_RESOURCE objLibraryResource);
        void LoadLibraryResourceFinishOptions(IList<IEDITABLE_LIBRARY_RESOURCE_FINISH_OPTION> lstFinishOptions, IEDITABLE_LIBRARY_RESOURCE objLibraryResource);
        void LoadLibraryResourceTypicals(IList<IEDITABLE_LIBRARY_RESOURCE_TYPICAL> lstTypicals, IEDITABLE_LIBRARY_RESOURCE objLibraryResource);
    }
}
