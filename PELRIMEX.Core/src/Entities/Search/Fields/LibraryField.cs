/*
 * Makes the library a search criterion. An unscoped search loads every author at the location,
 * then each author's libraries, and scores each library against the term. For each hit it loads
 * the library's products, through an adapter applying the graphic filter, and its typicals into
 * the result set. The library-scoped search and Matches test a single library only. A nested
 * loader looks a library up by number under a given author and returns null when that lookup
 * throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    public class LibraryField : ISearchField,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0012,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007,
        R_RALMETEC2013_0008,
        R_RALMETEC2013_0011
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private DAO.IDAOFactory _objFactory;
        /// <summary>
        /// Created once in the constructor and shares the field's DAO factory.
        /// </summary>
        private SmartSearchLibraryLoader _objLoader;
        
        internal LibraryField(DAO.IDAOFactory objFactory)
        {
            _sName = "Library";
            _objCriteriaType = new Types.LibraryFieldType();
            _objFactory = objFactory;
            _objLoader = new SmartSearchLibraryLoader(_objFactory);
        }

        public ISearchCriteriaType CriteriaType
        {
            get { return _objCriteriaType; }
        }

        public string Name
        {
            get { return _sName; }
        }

        public int Priority
        {
            // Priority 20, second lowest of the fields here after the author field's 10.
            get { return 20; }
        }

        /// <summary>
        /// The author is passed with the number to the DAO lookup; a null return means that lookup
        /// threw NullReferenceException.
        /// </summary>
        public object GetLibraryObject(string sNumber, ILOCATION objLocation, IEDITABLE_AUTHOR objAuthor)
        {
            return _objLoader.GetByNumber(sNumber, objLocation, objAuthor);
        }


        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            // Both adapters live for the whole search, so hits from all authors' libraries
            // accumulate in one result set.
            Helpers.ListProductAdapter objProdListAdapter = new Helpers.ListProductAdapter(objResultSet, objGraphicFilter);
            Helpers.ListTypicalAdapter objTypListAdapter = new Helpers.ListTypicalAdapter(objResultSet);

            List<IEDITABLE_AUTHOR> authors = new List<IEDITABLE_AUTHOR>();
            // Unlike the author field, no author is screened out here: every author's libraries
            // are loaded and scored, so the work grows with the total number of libraries at the
            // location.
            _objFactory.GetLibraryDAO(objLocation).LoadAuthors(authors);

            foreach (IEDITABLE_AUTHOR objAuthor in authors)
            {
                List<IEDITABLE_LIBRARY> libs = new List<IEDITABLE_LIBRARY>();
                _objFactory.GetLibraryDAO(objLocation).LoadLibraries(libs, objAuthor);
                foreach (IEDITABLE_LIBRARY objLibrary in libs)
                {
                    // A score of 0 or above is a hit; e.g. -1 leaves that library's products and
                    // typicals unloaded.
                    int iMatches = objCriteria.Matches(objLibrary, objTerm);
                    if (iMatches > -1)
                    {
                        _objFactory.GetLibraryDAO(objLocation).LoadAllProducts(objProdListAdapter, objLibrary);
                        _objFactory.GetLibraryTypicalDAO(objLocation).LoadAllTypicals(objTypListAdapter, objLibrary);
                    }
                }
            }
        }

        /// <summary>
        /// Only the given library is scored; its author is not consulted.
        /// </summary>
        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListProductAdapter objProdListAdapter = new Helpers.ListProductAdapter(objResultSet, objGraphicFilter);
            Helpers.ListTypicalAdapter objTypListAdapter = new Helpers.ListTypicalAdapter(objResultSet);

            int iMatches = objCriteria.Matches(objLibrary, objTerm);
            if (iMatches > -1)
            {
                _objFactory.GetLibraryDAO(objLocation).LoadAllProducts(objProdListAdapter, objLibrary);
                _objFactory.GetLibraryTypicalDAO(objLocation).LoadAllTypicals(objTypListAdapter, objLibrary);
            }
        }

        /// <summary>
        /// Scores the library that owns the result's item, so every product or typical of a
        /// matching library matches.
        /// </summary>
        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            ILIBRARY_ITEM objLibItem = objResult.Item;
            ILIBRARY objLibrary =  objLibItem.Library;
            return objCriteria.Matches(objLibrary, objTerm);
        }
    }

    /// <summary>
    /// Wraps the library DAO's GetLibrary for the location given on each call.
    /// </summary>
    internal class SmartSearchLibraryLoader : DAO.ISmartSearchLibraryLoader 
    {
        private DAO.IDAOFactory _objFactory;

        public SmartSearchLibraryLoader(DAO.IDAOFactory objFactory)
        {
            _objFactory = objFactory;
        }

        public object GetByNumber(string sLibraryNumber, ILOCATION objLocation, IEDITABLE_AUTHOR objAuthor)
        {
            DAO.ILibraryDAO objLibraryDAO = _objFactory.GetLibraryDAO(objLocation);

            // A NullReferenceException from the lookup becomes a null return; other exceptions
            // pass up to the caller.
            try
            {
                return objLibraryDAO.GetLibrary(sLibraryNumber, objAuthor);
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }
    }
}
