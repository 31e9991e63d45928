/*
 * Keeps one process-wide instance that Initialize sets and Current returns, and Current throws
 * until Initialize has run. Location services and local typical services are built from the DAO
 * factory on first read and then reused. GetManager caches one LocationManager per location
 * number, ignoring case, under a lock. When it first creates a manager it walks every author's
 * libraries so the search DAO checks each index. ForgetManager drops a cached manager, so the next
 * GetManager for that number builds and checks a fresh one. The static helpers build the
 * Libraries, Assets, Textures and Modules folders below a location's path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Factories;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Entry point of the core: holds the DAO and entity factories the program starts it with,
    /// hands out one LocationManager per location, and lays out the folders inside a location.
    /// </summary>
    public class ServiceManager
    {
        /// <summary>
        /// Replaced as a whole by each Initialize, which also discards the old cache of managers.
        /// </summary>
        private static ServiceManager _objCurrent = null;

        /// <summary>
        /// Managers keyed by location number; the comparer makes "L1" and "l1" one entry. Reads and
        /// writes go through _objLocker.
        /// </summary>
        private readonly Dictionary<string, LocationManager> _mapManagers = new Dictionary<string, LocationManager>(StringComparer.InvariantCultureIgnoreCase);
        private readonly object _objLocker = new object();
        private LocationServices _objLocationServices;
        private ILocalTypicalServices _objLocalTypicalServices;

        private ServiceManager(IDAOFactory objDAOFactory, EntitiesFactory objEntitiesFactory)
        {
            DAOFactory = objDAOFactory;
            EntitiesFactory = objEntitiesFactory;
        }

        /// <summary>
        /// Starts the core; a later call replaces the factories and drops the managers.
        /// </summary>
        public static void Initialize(IDAOFactory objDAOFactory, EntitiesFactory objEntitiesFactory)
        {
            _objCurrent = new ServiceManager(objDAOFactory, objEntitiesFactory);
        }

        public static ServiceManager Current
        {
            get
            {
                if (_objCurrent == null)
                    throw new InvalidOperationException("ServiceManager.Initialize has not been called");
                return _objCurrent;
            }
        }

        public IDAOFactory DAOFactory { get; private set; }

        public EntitiesFactory EntitiesFactory { get; private set; }

        public LocationServices LocationServices
        {
            // Built from the DAO factory on the first read and reused after that.
            get { return _objLocationServices ?? (_objLocationServices = new LocationServices(DAOFactory.LocationDAO)); }
        }

        public ILocalTypicalServices LocalTypicalServices
        {
            get { return _objLocalTypicalServices ?? (_objLocalTypicalServices = new LocalTypicalServices(DAOFactory.LocalTypicalDAO)); }
        }

        /// <summary>
        /// The manager of the main location.
        /// </summary>
        public LocationManager GetManager()
        {
            return GetManager(LocationServices.GetMainLocation());
        }

        public LocationManager GetManager(ILOCATION objLocation)
        {
            // A null or unavailable location throws before the lock is taken, and nothing is
            // cached for it.
            if (objLocation == null || !objLocation.IsAvailable)
                throw new LocationManagerInitializingException("The location is not available", null);
            lock (_objLocker)
            {
                LocationManager objManager;
                if (!_mapManagers.TryGetValue(objLocation.Number, out objManager))
                {
                    // The manager is stored before CheckIndexes runs. If CheckIndexes throws, the
                    // manager stays cached and later calls return it without checking again.
                    objManager = new LocationManager(objLocation, DAOFactory);
                    _mapManagers[objLocation.Number] = objManager;
                    // This runs inside the lock, so other GetManager calls wait until every index
                    // is checked.
                    CheckIndexes(objManager);
                }
                return objManager;
            }
        }

        /// <summary>
        /// A download indexes only the library it brings: the libraries a location already holds
        /// (put there by hand, or in a location added in Preferences) are checked when its services start.
        /// </summary>
        private void CheckIndexes(LocationManager objManager)
        {
            // One search DAO for the location serves every library; each author's libraries are
            // loaded in turn and every one gets CheckIndex.
            ISearchDAO objSearchDAO = DAOFactory.GetSearchDAO(objManager.Location);
            List<IAUTHOR> lstAuthors = new List<IAUTHOR>();
            objManager.AuthorServices.LoadAuthors(lstAuthors);
            foreach (IAUTHOR objAuthor in lstAuthors)
            {
                List<ILIBRARY> lstLibraries = new List<ILIBRARY>();
                objManager.LibraryServices.LoadLibraries(lstLibraries, objAuthor);
                foreach (ILIBRARY objLibrary in lstLibraries)
                    objSearchDAO.CheckIndex(objLibrary);
            }
        }

        /// <summary>
        /// Uses the same case-insensitive key; an unknown number is ignored.
        /// </summary>
        internal void ForgetManager(string sLocationNumber)
        {
            lock (_objLocker)
                _mapManagers.Remove(sLocationNumber);
        }

        public string GetMainLocationInboxTypicalsPath()
        {
            // Example: a main location at C:\Loc gives C:\Loc\Inbox\Typicals.
            return Path.Combine(LocationServices.GetMainLocation().Path, "Inbox", "Typicals");
        }

        #region Folders inside a location

        public static string GetCurrentLocationLibraryCommonPath(ILOCATION objLocation, string sAuthorNumber, string sLibraryNumber)
        {
            // Example: location C:\Loc, author 12, library 345 gives
            // C:\Loc\Libraries\12\345\Common. Path.Combine starts over at any rooted later part,
            // so the numbers have to be plain folder names.
            return Path.Combine(objLocation.Path, "Libraries", sAuthorNumber, sLibraryNumber, "Common");
        }

        public static string GetCurrentLocationLibraryCommonPath(ILIBRARY objLibrary)
        {
            return GetCurrentLocationLibraryCommonPath(objLibrary.Location, objLibrary.Author.Number, objLibrary.Number);
        }

        /// <summary>
        /// Same layout as the Common path, with sExtension as the last folder in place of "Common".
        /// </summary>
        public static string GetCurrentLocationLibraryExtendedPath(ILOCATION objLocation, string sAuthorNumber, string sLibraryNumber, string sExtension)
        {
            return Path.Combine(objLocation.Path, "Libraries", sAuthorNumber, sLibraryNumber, sExtension);
        }

        public static string GetCurrentLocationLibraryGraphicsPath(ILIBRARY objLibrary)
        {
            // Graphics sit under Assets rather than Libraries, e.g. C:\Loc\Assets\12\345.
            return Path.Combine(objLibrary.Location.Path, "Assets", objLibrary.Author.Number, objLibrary.Number);
        }

        public static string GetCurrentLocationAuthorTexturesPath(ILOCATION objLocation, string sAuthorNumber)
        {
            return Path.Combine(objLocation.Path, "Textures", sAuthorNumber);
        }

        public static string GetCurrentLocationAuthorTexturesPath(IAUTHOR objAuthor)
        {
            return GetCurrentLocationAuthorTexturesPath(objAuthor.Location, objAuthor.Number);
        }

        public static string GetCurrentLocationAuthorTexturesGraphicsPath(IAUTHOR objAuthor)
        {
            // A Graphics subfolder of the author's textures, e.g. C:\Loc\Textures\12\Graphics.
            return Path.Combine(GetCurrentLocationAuthorTexturesPath(objAuthor), "Graphics");
        }

        public static string GetCurrentLocationAuthorModulesPath(ILOCATION objLocation, string sAuthorNumber, int iPlatformID)
        {
            // The platform id becomes a decimal folder name, e.g. author 12 on platform 2 gives
            // C:\Loc\Modules\12\2.
            return Path.Combine(objLocation.Path, "Modules", sAuthorNumber, iPlatformID.ToString());
        }

        #endregion
    }
}
