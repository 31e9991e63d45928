/*
 * Searches typicals across every library of every author that the library DAO loads, and fetches
 * one typical or its classifications by their numbers. Both search methods wrap the caller's list
 * in a GenericDualList, load the authors, load each author's libraries, and hand every library to
 * the typical DAO, which fills that one shared wrapper. GetTypical resolves author, then library,
 * then typical, and returns null at the first lookup that finds nothing.
 */
using System.Collections.Generic;

using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public class LibraryTypicalServices : ILibraryTypicalServices
    {
        public static readonly string CONST_S_LIBRARY_ITEM_TYPE = "TYPICAL";

        ILOCATION _objLocation;
        ILibraryTypicalDAO _objLibraryTypicalDAO;
        ILibraryDAO _objLibraryDAO;

        public LibraryTypicalServices( ILOCATION objLocation, ILibraryTypicalDAO objLibraryTypicalDAO, ILibraryDAO objLibraryDAO )
        {
            _objLocation = objLocation;
            _objLibraryTypicalDAO = objLibraryTypicalDAO;
            _objLibraryDAO = objLibraryDAO;
        }
        /// <summary>
        /// Collects typicals matched by main product from all libraries of all authors into
        /// lstTypicals; with no authors or libraries the DAO is never called and the list is left
        /// as passed.
        /// </summary>
        public void SearchTypicalsByMainProduct( IList<ITypical> lstTypicals, IPRODUCT objProduct )        
        {
            // One wrapper is reused for every library call so results from all libraries collect
            // in the caller's list, which is typed as ITypical while the DAO works with editable
            // typicals.
            GenericDualList<IEDITABLE_TYPICAL, ITypical> dualList = new GenericDualList<IEDITABLE_TYPICAL, ITypical>( lstTypicals );
            List<IEDITABLE_AUTHOR> lstAuthors = new List<IEDITABLE_AUTHOR>();
            _objLibraryDAO.LoadAuthors( lstAuthors );
            foreach (IEDITABLE_AUTHOR objAuthor in lstAuthors)
            {
                List<IEDITABLE_LIBRARY> lstInstalledLibraries = new List<IEDITABLE_LIBRARY>();
                _objLibraryDAO.LoadLibraries( lstInstalledLibraries, objAuthor );

                foreach (IEDITABLE_LIBRARY objLibrary in lstInstalledLibraries)
                {
                    _objLibraryTypicalDAO.LoadTypicalsByMainProduct( dualList, objLibrary, objProduct );
                }
            }
        }
        /// <summary>
        /// Same author-then-library walk as SearchTypicalsByMainProduct, differing only in calling
        /// LoadTypicalsByProduct for each library.
        /// </summary>
        public void SearchTypicalsByProduct( IList<ITypical> lstTypicals, IPRODUCT objProduct )
        {
            GenericDualList<IEDITABLE_TYPICAL, ITypical> dualList = new GenericDualList<IEDITABLE_TYPICAL, ITypical>( lstTypicals );
            List<IEDITABLE_AUTHOR> lstAuthors = new List<IEDITABLE_AUTHOR>();
            _objLibraryDAO.LoadAuthors( lstAuthors );

            foreach (IEDITABLE_AUTHOR objAuthor in lstAuthors)
            {
                List<IEDITABLE_LIBRARY> lstInstalledLibraries = new List<IEDITABLE_LIBRARY>();
                _objLibraryDAO.LoadLibraries( lstInstalledLibraries, objAuthor );

                foreach (IEDITABLE_LIBRARY objLibrary in lstInstalledLibraries)
                {
                    _objLibraryTypicalDAO.LoadTypicalsByProduct( dualList, objLibrary, objProduct );
                }
            }
        }
        public void LoadTypicalClassifications(IList<IPRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY_TYPICAL objTypical)
        {
            GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION> dualList = new GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION>( lstClassifications );
            // Classifications come from the library DAO, keyed by the typical's library and its
            // number.
            _objLibraryDAO.LoadClassificationsByTypical(dualList, objTypical.Library, objTypical.Number);
        }
        public ILIBRARY_TYPICAL GetTypical(string sNumber, string sLibraryNumber, string sAuthorNumber)
        {
            List<IEDITABLE_AUTHOR> lstAuthors = new List<IEDITABLE_AUTHOR>();
            _objLibraryDAO.LoadAuthors(lstAuthors);
            IEDITABLE_AUTHOR objAuthor = _objLibraryDAO.GetAuthor( sAuthorNumber );
            if (objAuthor == null)
                return null;

            // The library number is resolved within the found author, so the same library number
            // under another author is not matched.
            IEDITABLE_LIBRARY objLibrary = _objLibraryDAO.GetLibrary( sLibraryNumber, objAuthor );
            if (objLibrary == null)
                return null;
                        
            IEDITABLE_TYPICAL objTypical = _objLibraryTypicalDAO.GetTypical( objLibrary, sNumber );
            if (objTypical != null)            
                return objTypical;
                       
            return null;
        }
    }
}
