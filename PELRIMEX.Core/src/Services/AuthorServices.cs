/*
 * Provides author lookups, module downloads and author removal for one location through its
 * library DAO. A static cache, shared by every instance, maps author numbers to authors. The
 * static FindAuthorName fills it by scanning all usable locations, and RemoveAuthor evicts from
 * it.
 */
using System;

using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utils.IOLongPaths;
using System.Linq;

namespace PELRIMEX.Core.Services
{
    public class AuthorServices
    {
        /// <summary>
        /// Keys ignore case, so "A1" and "a1" hit the same entry. Being static, the cache lives for
        /// the whole process and is shared across locations.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, IAUTHOR>
            _mapAuthorByNumber = new System.Collections.Generic.Dictionary<string, IAUTHOR>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// A null number makes the dictionary lookup throw. Misses are not cached, so an unknown
        /// number rescans all locations on every call.
        /// </summary>
        public static string FindAuthorName(string sAuthorNumber)
        {
            if (_mapAuthorByNumber.ContainsKey(sAuthorNumber))
                return _mapAuthorByNumber[sAuthorNumber].Name;

            var lstLocations = new System.Collections.Generic.List<ILOCATION>();
            ServiceManager.Current.LocationServices.LoadLocations(lstLocations);

            // A location is searched only if it is available and active. If IsActive has no value,
            // the location counts as active.
            foreach (ILOCATION objLocation in lstLocations)
                if( objLocation.IsAvailable && 
                    ((bool?)objLocation.IsActive).GetValueOrDefault(true) )
                {
                    LocationManager objLocationManager = null;
                    try
                    {
                        objLocationManager = ServiceManager.Current.GetManager(objLocation);
                    }
                    catch
                    {
                        // A location whose manager cannot be created is skipped rather than
                        // failing the whole search.
                        continue;
                    }

                    if (objLocationManager != null)
                    {
                        IAUTHOR objAuthor = objLocationManager.AuthorServices.GetAuthor(sAuthorNumber);
                        if (objAuthor != null)
                        {
                            // The first location that knows the author wins, and its author is
                            // cached.
                            _mapAuthorByNumber[sAuthorNumber] = objAuthor;
                            return objAuthor.Name;
                        }
                    }
                }

            return null;
        }

        private ILOCATION _objLocation = null;
        private ILibraryDAO _objLibraryDAO = null;

        internal AuthorServices(ILOCATION objLocation, ILibraryDAO objLibraryDAO)
        {
            this._objLocation = objLocation;
            this._objLibraryDAO = objLibraryDAO;
        }

        public void LoadAuthors(System.Collections.Generic.IList<IAUTHOR> lstAuthors)
        {
            var objHelperList = new GenericDualList<IEDITABLE_AUTHOR, IAUTHOR>(lstAuthors);
            this._objLibraryDAO.LoadAuthors(objHelperList);
        }

        public IAUTHOR GetAuthor(string sAuthorNumber)
        {
            return this._objLibraryDAO.GetAuthor(sAuthorNumber);
        }

        /// <summary>
        /// All authors are loaded, then matched case-insensitively on manufacturer code. The code
        /// passed in must be non-null, since Equals is called on it.
        /// </summary>
        public IAUTHOR GetAuthorByCode(string sManufacturerCode)
        {
            var lstAuthors = new System.Collections.Generic.List<IEDITABLE_AUTHOR>();
            this._objLibraryDAO.LoadAuthors(lstAuthors);
            return lstAuthors.FirstOrDefault(objItem => sManufacturerCode.Equals(objItem.ManufacturerCode, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool DownloadModuleFile(string sAuthorNumber, string sMajorMinorBase, int iPlatformID, string sFileName, IModuleFileDownloader objDownloader)
        {
            // Read-only locations are refused before any path is built or download started.
            if (this._objLocation.Access == LocationAccess.Read)
            {
                throw new UnauthorizedAccessException("Can't download to a read only Location");
            }
            
            string sDestinationDirectory = ServiceManager.GetCurrentLocationAuthorModulesPath(_objLocation, sAuthorNumber, iPlatformID);
            return objDownloader.DownloadModuleFile(this._objLocation, sAuthorNumber, sMajorMinorBase, iPlatformID, ZlpPathHelper.Combine(sDestinationDirectory, sFileName));
        }

        public void RemoveAuthor(IAUTHOR objAuthor)
        {
            this._objLibraryDAO.RemoveAuthor(objAuthor);

            // Evicting from the cache keeps FindAuthorName from returning the removed author.
            if (_mapAuthorByNumber.ContainsKey(objAuthor.Number))
                _mapAuthorByNumber.Remove(objAuthor.Number);
        }
    }
}
