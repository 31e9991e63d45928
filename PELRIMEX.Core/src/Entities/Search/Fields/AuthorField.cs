/*
 * Makes the author a search criterion. The term is scored against each author with the supplied
 * criteria. Each library of a matching author then has its products and typicals loaded into the
 * result set through adapters. Products pass through an adapter that applies the graphic filter;
 * typicals go through an adapter that gets no filter. The nested loader resolves an author by
 * number for callers that need the author object itself.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    public class AuthorField : ISearchField,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0012,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007,
        R_RALMETEC2013_0008,
        R_RALMETEC2013_0010
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private DAO.IDAOFactory _objFactory;
        /// <summary>
        /// Built once in the constructor on the same factory, so GetAuthorObject reuses it across
        /// calls.
        /// </summary>
        private SmartSearchAuthorLoader _objLoader;

        internal AuthorField(DAO.IDAOFactory objFactory)
        {
            _sName = "Author";
            _objCriteriaType = new Types.AuthorFieldType();
            _objFactory = objFactory;
            _objLoader = new SmartSearchAuthorLoader(_objFactory);
        }

        public ISearchCriteriaType CriteriaType
        {
            get { return _objCriteriaType; }
        }

        public string Name
        {
            get { return _sName; }
        }

        /// <summary>
        /// Delegates to the loader, which yields null when the DAO lookup throws
        /// NullReferenceException, so callers must handle a null author.
        /// </summary>
        public object GetAuthorObject(string sNumber, ILOCATION objLocation)
        {
            return _objLoader.GetByNumber(sNumber, objLocation);
        }

        /// <summary>
        /// Fixed priority 10; the other fields in this namespace return 20, 30 or 50, so this is
        /// the lowest value among them.
        /// </summary>
        public int Priority
        {
            get { return 10; }
        }

        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            // Both adapters are created once per search and shared by every library loaded below,
            // so all hits land in the same result set. Only the product adapter receives the
            // graphic filter.
            Helpers.ListProductAdapter objProdListAdapter = new Helpers.ListProductAdapter(objResultSet, objGraphicFilter);
            Helpers.ListTypicalAdapter objTypListAdapter = new Helpers.ListTypicalAdapter(objResultSet);

            List<IEDITABLE_AUTHOR> authors = new List<IEDITABLE_AUTHOR>();
            // Every author at the location is loaded and scored in memory; the DAO is fetched
            // again from the factory for each call rather than kept.
            _objFactory.GetLibraryDAO(objLocation).LoadAuthors(authors);

            foreach (IEDITABLE_AUTHOR objAuthors in authors)
            {
                int iMatches = objCriteria.Matches(objAuthors, objTerm);
                // A score of 0 or more counts as a hit; e.g. Matches returning -1 skips the
                // author, and none of its libraries are loaded.
                if (iMatches > -1)
                {
                    List<IEDITABLE_LIBRARY> libs = new List<IEDITABLE_LIBRARY>();
                    _objFactory.GetLibraryDAO(objLocation).LoadLibraries(libs, objAuthors);
                    foreach (IEDITABLE_LIBRARY objLibrary in libs)
                    {
                        _objFactory.GetLibraryDAO(objLocation).LoadAllProducts(objProdListAdapter, objLibrary);
                        _objFactory.GetLibraryTypicalDAO(objLocation).LoadAllTypicals(objTypListAdapter, objLibrary);
                    }
                }
            }
        }


        /// <summary>
        /// Library-scoped variant: only the given library is tested, through its Author, and on a
        /// hit its products and typicals are loaded; no other library is visited.
        /// </summary>
        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListProductAdapter objProdListAdapter = new Helpers.ListProductAdapter(objResultSet, objGraphicFilter);
            Helpers.ListTypicalAdapter objTypListAdapter = new Helpers.ListTypicalAdapter(objResultSet);

            int iMatches = objCriteria.Matches(objLibrary.Author, objTerm);
            if (iMatches > -1)
            {
                _objFactory.GetLibraryDAO(objLocation).LoadAllProducts(objProdListAdapter, objLibrary);
                _objFactory.GetLibraryTypicalDAO(objLocation).LoadAllTypicals(objTypListAdapter, objLibrary);
            }
        }

        /// <summary>
        /// Re-checks an existing result by following item to library to author and scoring that
        /// author against the term; the criteria's score is returned as is.
        /// </summary>
        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            ILIBRARY_ITEM objLibItem = objResult.Item;
            ILIBRARY objLibrary = objLibItem.Library;
            IAUTHOR objAuthor = objLibrary.Author;
            return objCriteria.Matches(objAuthor, objTerm);
        }
    }

    /// <summary>
    /// Lookup helper that wraps the library DAO's GetAuthor for the location given on each call.
    /// </summary>
    internal class SmartSearchAuthorLoader : DAO.ISmartSearchAuthorLoader
    {
        private DAO.IDAOFactory _objFactory;

        public SmartSearchAuthorLoader(DAO.IDAOFactory objFactory)
        {
            _objFactory = objFactory;
        }

        public object GetByNumber(string sAuthorNumber, ILOCATION objLocation)
        {
            DAO.ILibraryDAO objLibraryDAO = _objFactory.GetLibraryDAO(objLocation);

            // A NullReferenceException from the lookup becomes a null return; any other exception
            // propagates to the caller.
            try
            {
                return objLibraryDAO.GetAuthor(sAuthorNumber);
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }
    }
}
