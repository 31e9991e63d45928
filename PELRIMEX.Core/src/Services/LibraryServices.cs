/*
 * Provides one location's library operations on top of a library data-access object and a
 * search-index object. It also keeps a process-wide cache of library names keyed by author and
 * library number. The static FindLibraryName walks the available, active locations through
 * ServiceManager and asks each location's manager for the author and then the library, caching the
 * first hit. RemoveLibrary evicts that same cache entry, so the two key formats must stay
 * identical. DownloadLibrary fetches metadata into the location's library path, reloads the author
 * and library, resets that library's cache and then refreshes its search index.
 */
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using SystemIO = System.IO;

namespace PELRIMEX.Core.Services
{
    public class LibraryServices
    {
        /// <summary>
        /// Shared by every instance and every location. Keys have the form author_library and are
        /// compared without case, so "a1_L2" and "A1_l2" reach the same entry. Only successful
        /// lookups are stored, so a miss is searched again across all locations on each call.
        /// Within this class, entries are removed only by RemoveLibrary.
        /// </summary>
        static Dictionary<string, ILIBRARY> _mapLibraryByNumber = new Dictionary<string, ILIBRARY>(StringComparer.InvariantCultureIgnoreCase);
        public static string FindLibraryName(string sAuthorNumber, string sLibraryNumber)
        {
            // Example: author "12" and library "7" give the key "12_7".
            string sKey = string.Format("{0}_{1}", sAuthorNumber, sLibraryNumber);
            if (_mapLibraryByNumber.ContainsKey(sKey))
                return _mapLibraryByNumber[sKey].Name;

            // Locations are reloaded on every cache miss, so each miss costs a full scan of them.
            IList<ILOCATION> lstLocations = new List<ILOCATION>();
            ServiceManager.Current.LocationServices.LoadLocations(lstLocations);
            foreach (ILOCATION objLocation in lstLocations)
            {
                if (objLocation.IsAvailable && objLocation.IsActive)
                {

                    LocationManager objManager;
                    try
                    {
                        // A location whose manager can't be created is skipped, so one failing
                        // location doesn't stop the search.
                        objManager = ServiceManager.Current.GetManager(objLocation);
                    }
                    catch
                    {
                        continue;
                    }
                    if (objManager != null)
                    {
                        IAUTHOR objAuthor = objManager.AuthorServices.GetAuthor(sAuthorNumber);
                        if (objAuthor != null)
                        {
                            ILIBRARY objLibrary = objManager.LibraryServices.GetLibrary(sLibraryNumber, objAuthor);
                            if (objLibrary != null)
                            {
                                // The first matching location wins, and later locations holding
                                // the same numbers are not consulted.
                                _mapLibraryByNumber[sKey] = objLibrary;
                                return objLibrary.Name;
                            }
                        }
                    }
                }
            }
            // Null means that no available, active location returned both this author and this
            // library.
            return null;
        }

        ILOCATION _objLocation;
        ILibraryDAO _objLibraryDAO;
        ISearchDAO _objSearchDAO;

        /// <summary>
        /// Built for a single location, and every instance method works through that location's
        /// DAOs.
        /// </summary>
        internal LibraryServices(ILOCATION objLocation, ILibraryDAO objLibraryDAO, ISearchDAO objSearchDAO)
        {
            _objLocation = objLocation;
            _objLibraryDAO = objLibraryDAO;
            _objSearchDAO = objSearchDAO;
        }

        /// <summary>
        /// Results are written into the caller's list through a GenericDualList view typed as
        /// IEDITABLE_LIBRARY. If the author is not an IEDITABLE_AUTHOR, the cast throws
        /// InvalidCastException, and the author is then reloaded by number from the DAO.
        /// </summary>
        public void LoadLibraries(IList<ILIBRARY> lstLibraries, IAUTHOR objAuthor)
        {
            GenericDualList<IEDITABLE_LIBRARY, ILIBRARY> lstResult = new GenericDualList<IEDITABLE_LIBRARY, ILIBRARY>(lstLibraries);
            try
            {
                _objLibraryDAO.LoadLibraries(lstResult, (IEDITABLE_AUTHOR)objAuthor);
            }
            catch (InvalidCastException)
            {
                _objLibraryDAO.LoadLibraries(lstResult, _objLibraryDAO.GetAuthor(objAuthor.Number));
            }
        }

        public ILIBRARY SearchLibrary(string sLibraryNumber)
        {
            return _objLibraryDAO.GetLibrary(sLibraryNumber);
        }

        public ILIBRARY GetLibrary(string sLibraryNumber, IAUTHOR objAuthor)
        {
            // This uses a type test instead of a caught cast. A non-editable author is replaced by
            // the DAO's copy looked up by number. A null author also fails the test and then
            // throws on .Number.
            if (!(objAuthor is IEDITABLE_AUTHOR))
            {
                objAuthor = _objLibraryDAO.GetAuthor(objAuthor.Number);
            }          
            return _objLibraryDAO.GetLibrary(sLibraryNumber, objAuthor as IEDITABLE_AUTHOR);
        }

        /// <summary>
        /// Loads all of the author's libraries and returns the first one whose CatalogCode matches
        /// without regard to case, or null if none does.
        /// </summary>
        public ILIBRARY GetLibraryByCatalogCode(string sCatalogCode, IAUTHOR objAuthor)
        {
            List<IEDITABLE_LIBRARY> lstLibraries = new List<IEDITABLE_LIBRARY>();
            try
            {
                _objLibraryDAO.LoadLibraries(lstLibraries, (IEDITABLE_AUTHOR)objAuthor);
            }
            catch (InvalidCastException)
            {
                _objLibraryDAO.LoadLibraries(lstLibraries, _objLibraryDAO.GetAuthor(objAuthor.Number));
            }
            // sCatalogCode must not be null. An item whose CatalogCode is null simply fails to
            // match.
            return lstLibraries.FirstOrDefault(
                objItem => sCatalogCode.Equals(objItem.CatalogCode, StringComparison.InvariantCultureIgnoreCase)
            );
        }

        /// <summary>
        /// Removes the library from storage, then clears its search index, then evicts the cached
        /// name so that FindLibraryName stops returning the removed library.
        /// </summary>
        public void RemoveLibrary(ILIBRARY objLibrary)
        {
            _objLibraryDAO.RemoveLibrary(objLibrary);
            _objSearchDAO.ClearIndex(objLibrary);

            // Library references, this key MUST BE THE SAME as the one developed at FindLibraryName. Do no change one key without changing the other!
            string sKey = string.Format("{0}_{1}", objLibrary.Author.Number, objLibrary.Number);
            if (_mapLibraryByNumber.ContainsKey(sKey))
                _mapLibraryByNumber.Remove(sKey);
        }

        public bool DownloadLibrary(string sAuthorNumber, string sLibraryNumber, ILibraryDownloader objLibraryDownloader)
        {
            // Read-only locations are rejected before anything is downloaded. The result is the
            // downloader's result, except that it turns to false when the author or library can't
            // be loaded afterwards.
            if (_objLocation.Access == LocationAccess.Read)
                throw new UnauthorizedAccessException("Can't download to a read only Location");

            string sPath = ServiceManager.GetCurrentLocationLibraryCommonPath(_objLocation, sAuthorNumber, sLibraryNumber);

            bool bResult = objLibraryDownloader.DownloadLibraryMetadata(_objLocation, sAuthorNumber, sLibraryNumber, sPath);

            if (bResult)
            {
                // If after downloading some library, this library remains unavailable and it leaves some orphan info in the DB
                // This will make the library available by updating its availability in the DB (the xml that was downloaded).
                IEDITABLE_AUTHOR objAuthor = _objLibraryDAO.GetAuthor(sAuthorNumber);

                if (objAuthor == null)
                {
                    ServiceLoggerAncestor.TryLogMessage($"*** UNEXPECTED ERROR after downloading the library number [{sLibraryNumber}], author [{sAuthorNumber}]. The download library metadata has returned TRUE, but the system was not able to load the IAUTHOR object (_objLibraryDAO.GetAuthor() returned NULL). Please check your internet connection and whether you have access to download via FTP ***");
                    return false;
                }

                IEDITABLE_LIBRARY objLibrary = _objLibraryDAO.GetLibrary(sLibraryNumber, objAuthor);

                if (objLibrary == null)
                {
                    ServiceLoggerAncestor.TryLogMessage($"*** UNEXPECTED ERROR after downloading the library number [{sLibraryNumber}], author [{sAuthorNumber}]. The download library metadata has returned TRUE, but the system was not able to load the ILIBRARY object (_objLibraryDAO.GetLibrary() returned NULL). Please check your internet connection and whether you have access to download via FTP ***");
                    return false;
                }

                // The library's cache is reset before the search index is checked, so an index
                // built here reads the downloaded data. An index older than the downloaded library
                // is cleared so that it is rebuilt.
                _objLibraryDAO.ResetLibraryCache(sAuthorNumber, sLibraryNumber);
                if (_objSearchDAO.CompareIndexDate(objLibrary) < 0)
                    _objSearchDAO.ClearIndex(objLibrary);
                // CheckIndex runs whether or not the index was cleared just above.
                _objSearchDAO.CheckIndex(objLibrary);
            }
            return bResult;
        }

        public void ResetCache()
        {
            // Clears the DAO's whole cache, unlike the per-library reset used after a download.
            // The static name cache is left as it is.
            _objLibraryDAO.ResetCache();
        }

        public ILibraryCompareResult CompareLibrary(ILIBRARY objLibrary, string sNewLibraryRootPath)
        {
            return _objLibraryDAO.CompareLibrary(objLibrary, sNewLibraryRootPath);
        }

        public void LoadLibraryResources(IList<IEDITABLE_LIBRARY_RESOURCE> lstLibraryResources, ILIBRARY objLibrary)
        {
            _objLibraryDAO.LoadAllLibraryResources(lstLibraryResources, objLibrary);
        }

        public void LoadLibraryResourceProducts(IList<IEDITABLE_LIBRARY_RESOURCE_PRODUCT> lstLibryResourceProducts, IEDITABLE_LIBRARY_RESOURCE objLibraryResource)
        {
            _objLibraryDAO.LoadLibraryResourceProducts(lstLibryResourceProducts, objLibraryResource);
        }

        public void LoadLibraryResourceFinishOptions(IList<IEDITABLE_LIBRARY_RESOURCE_FINISH_OPTION> lstLibryResourceFinishOptions, IEDITABLE_LIBRARY_RESOURCE objLibraryResource)
        {
            _objLibraryDAO.LoadLibraryResourceFinishOptions(lstLibryResourceFinishOptions, objLibraryResource);
        }

        public void LoadLibraryResourceTypicals(IList<IEDITABLE_LIBRARY_RESOURCE_TYPICAL> lstLibryResourceTypicals, IEDITABLE_LIBRARY_RESOURCE objLibraryResource)
        {
            _objLibraryDAO.LoadLibraryResourceTypicals(lstLibryResourceTypicals, objLibraryResource);
        }
    }
}
