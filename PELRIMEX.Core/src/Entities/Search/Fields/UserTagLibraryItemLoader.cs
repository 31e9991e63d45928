/*
 * Resolves products and typicals for the user-tag DAO, which gets this loader from the search
 * fields. Each lookup goes from author number to author, then to that author's library, then to
 * the item. The library and typical DAOs are fetched once, at construction, for a single location.
 */
using System;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    class UserTagLibraryItemLoader : IUserTagLibraryItemLoader
    {
        private IDAOFactory _objFactory;
        private ILibraryDAO _objLibraryDAO;
        private ILibraryTypicalDAO _objTypicalDAO;

        public UserTagLibraryItemLoader(ILOCATION objLocation, IDAOFactory objFactory)
        {
            _objFactory = objFactory;
            _objLibraryDAO = _objFactory.GetLibraryDAO(objLocation);
            _objTypicalDAO = _objFactory.GetLibraryTypicalDAO(objLocation);
        }

        #region IUserTagLibraryItemLoader Members

        public IEDITABLE_PRODUCT GetProduct(string sAuthorNumber, string sLibraryNumber, string sPartNumber)
        {
            // A NullReferenceException anywhere in the three-step lookup becomes a null product
            // and is not passed on to the caller.
            try
            {
                IEDITABLE_AUTHOR objAuthor = _objLibraryDAO.GetAuthor(sAuthorNumber);
                IEDITABLE_LIBRARY objLibrary = _objLibraryDAO.GetLibrary(sLibraryNumber, objAuthor);

                return _objLibraryDAO.GetProduct(sPartNumber, objLibrary);
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        public IEDITABLE_TYPICAL GetTypical(string sAuthorNumber, string sLibraryNumber, string sNumber)
        {
            // Uses the same author and library chain as GetProduct but ends in the typical DAO; a
            // NullReferenceException here likewise gives null.
            try
            {
                IEDITABLE_AUTHOR objAuthor = _objLibraryDAO.GetAuthor(sAuthorNumber);
                IEDITABLE_LIBRARY objLibrary = _objLibraryDAO.GetLibrary(sLibraryNumber, objAuthor);

                return _objTypicalDAO.GetTypical(objLibrary, sNumber);
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        #endregion
    }
}
