/*
 * Builds and hands out XML-backed data access objects, one per location for each kind, keyed by
 * the location's Number string compared without regard to case. Each Get method looks in its own
 * dictionary under its own lock. On a miss it calls the matching virtual Create method, stores the
 * result and returns it, so later calls for the same location get the same instance. Several
 * Create methods fetch sibling DAOs through the Get methods, so building a search DAO can in turn
 * create library, library typical, option and texture DAOs for that location. A cache flag is
 * checked as DAOs are created and is pushed to existing ones by DisableAllCaching and
 * EnableAllCaching, while the location, favorites and local typical DAOs are built once in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;

using PELRIMEX.Core.Entities;
using PELRIMEX.Core;
using PELRIMEX.Core.DAO;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Subclasses can supply other DAO types by overriding the protected virtual Create methods,
    /// and can change how instances are shared by overriding the virtual Get methods.
    /// </summary>
    public class XmlDAOFactory : IDAOFactory
    {
        /// <summary>
        /// Relative path that GetFavoritesFolder joins to the application data folder to locate the
        /// favorites store.
        /// </summary>
        const string CONST_S_XML_FAVORITES_ROOTPATH = @"JaldeFen\PELRIMEX\Favorites";

        /// <summary>
        /// Relative path that GetTypicalsFolder joins to the application data folder; the result is
        /// handed to XmlDAOLocalTypical.
        /// </summary>
        const string CONST_S_XML_TYPICALS_ROOTPATH = @"JaldeFen\PELRIMEX\Typicals";

        /// <summary>
        /// Read only through GetSyncerCheckPeriod, which passes it to the favorites DAO at
        /// construction.
        /// </summary>
        const int CONST_I_SYNCER_CHECK_PERIOD = 10000; // Check source data files changed every 10 seconds

        /// <summary>
        /// Each dictionary below has its own lock object, so lookups of different DAO kinds do not
        /// block each other. The invariant-culture, case-insensitive comparer makes location
        /// numbers that differ only in letter case share one DAO.
        /// </summary>
        private readonly object _objLibraryLocker = new object();
        protected Dictionary<String, ILibraryDAO> _mapLibraryDAOs = new Dictionary<String, ILibraryDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objOptionLocker = new object();
        protected Dictionary<String, IOptionDAO> _mapOptionDAOs = new Dictionary<String, IOptionDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objSearchLocker = new object();
        protected Dictionary<String, ISearchDAO> _mapSearchDAOs = new Dictionary<String, ISearchDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objTextureLocker = new object();
        protected Dictionary<String, ITextureDAO> _mapTextureDAOs = new Dictionary<String, ITextureDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objPricingLocker = new object();
        protected Dictionary<String, IPricingDAO> _mapPricingDAOs = new Dictionary<String, IPricingDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objLibraryTypicalLocker = new object();
        protected Dictionary<String, ILibraryTypicalDAO> _mapLibraryTypicalDAOs = new Dictionary<String, ILibraryTypicalDAO>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Location, favorite and local typical DAOs are single instances made in the constructor,
        /// not one per location.
        /// </summary>
        ILocationDAO _objLocationDAO;

        IFavoriteDAO _objFavoriteDAO;

        /// <summary>
        /// Held as the concrete type but exposed through LocalTypicalDAO as ILocalTypicalDAO.
        /// </summary>
        XmlDAOLocalTypical _objLocalTypicalDAO;

        private readonly object _objUserTagLocker = new object();
        protected Dictionary<String, IUserTagDAO> _mapUserTagDAOs = new Dictionary<String, IUserTagDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objSmartSearchLocker = new object();
        protected Dictionary<String, ISmartSearchDAO> _mapSmartSearchDAOs = new Dictionary<String, ISmartSearchDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objSharedFolderLocker = new object();
        protected Dictionary<String, ISharedFolderDAO> _mapSharedFolderDAOs = new Dictionary<String, ISharedFolderDAO>(StringComparer.InvariantCultureIgnoreCase);

        private readonly object _objStatisticsLocker = new object();
        protected Dictionary<String, IStatisticsDAO> _mapStatisticsDAOs = new Dictionary<String, IStatisticsDAO>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Passed to the library and library typical DAOs when they are created.
        /// </summary>
        IProjectManager _objProjectManager;

        public XmlDAOFactory(String sLocationSourcePath, IProjectManager objProjectManager)
        {
            // These three DAOs are built eagerly, while the per-location DAOs are built lazily by
            // the Get methods.
            _objLocationDAO = new XmlDAOLocation(sLocationSourcePath);
            _objFavoriteDAO = new XmlDAOFavorites(GetFavoritesFolder(), GetSyncerCheckPeriod());
            // Uses the constructor argument directly, since _objProjectManager is assigned only on
            // the next line.
            _objLocalTypicalDAO = new XmlDAOLocalTypical(GetTypicalsFolder(), objProjectManager);
            _objProjectManager = objProjectManager;
        }

        protected virtual ILibraryDAO CreateLibraryDAO(ILOCATION objLocation)
        {
            // Binds delegates to this location's option rule lookup and texture lookup. Calling
            // GetOptionDAO and GetTextureDAO here may first create and cache those DAOs, taking
            // their locks while GetLibraryDAO still holds the library lock.
            ILibraryDAO objLibraryDAO = new XmlDAOLibrary(objLocation, new GetOptionRuleHandler(GetOptionDAO(objLocation).GetOptionRule), new GetTextureHandler(GetTextureDAO(objLocation).GetTexture), _objProjectManager);

            // A DAO created while the flag is set starts with caching off; the cast assumes
            // XmlDAOLibrary implements IIDSLocationAwareDAO.
            if (_bCacheDisabled)
            {
                ((IIDSLocationAwareDAO)objLibraryDAO).DisableCaching();
            }

            return objLibraryDAO;
        }

        protected virtual ISearchDAO CreateSearchDAO(ILOCATION objLocation)
        {
            // Gets or creates the library and library typical DAOs for the same location, so
            // search shares their instances. Reached from GetSearchDAO, this nests the search,
            // library, option and texture locks in that order.
            ISearchDAO objSearchDAO = new XmlDAOSearch(objLocation, GetLibraryDAO(objLocation), GetLibraryTypicalDAO(objLocation));

            if (_bCacheDisabled)
            {
                ((IIDSLocationAwareDAO)objSearchDAO).DisableCaching();
            }

            return objSearchDAO;
        }

        protected virtual ITextureDAO CreateTextureDAO(ILOCATION objLocation)
        {
            // The texture DAO depends on no other DAO and sits at the bottom of the chain that the
            // option and library DAOs build on.
            ITextureDAO objTextureDAO = new XmlDAOTexture(objLocation);

            if (_bCacheDisabled)
            {
                // ITextureDAO exposes DisableCaching directly, so no cast is needed.
                objTextureDAO.DisableCaching();
            }

            return objTextureDAO;
        }

        protected virtual IOptionDAO CreateOptionDAO(ILOCATION objLocation)
        {
            // Texture lookups go through this location's shared texture DAO, which is created on
            // first need.
            IOptionDAO objOptionDAO = new XmlDAOOption(objLocation, new GetTextureHandler(GetTextureDAO(objLocation).GetTexture));

            if (_bCacheDisabled)
            {
                ((IIDSLocationAwareDAO)objOptionDAO).DisableCaching();
            }

            return objOptionDAO;
        }

        protected virtual IPricingDAO CreatePricingDAO(ILOCATION objLocation)
        {
            IPricingDAO objPricingDAO = new XmlDAOPricing(objLocation);

            if (_bCacheDisabled)
            {
                ((IIDSLocationAwareDAO)objPricingDAO).DisableCaching();
            }

            return objPricingDAO;
        }

        protected virtual ILibraryTypicalDAO CreateLibraryTypicalDAO(ILOCATION objLocation)
        {
            // Receives the factory's project manager, as the library DAO does.
            ILibraryTypicalDAO objLibraryTypicalDAO = new XmlDAOLibraryTypical(objLocation, _objProjectManager);

            if (_bCacheDisabled)
            {
                ((IIDSLocationAwareDAO)objLibraryTypicalDAO).DisableCaching();
            }

            return objLibraryTypicalDAO;
        }

        protected virtual IUserTagDAO CreateUserTagDAO(ILOCATION objLocation)
        {
            // Held as the concrete XmlDAOUserTag, so DisableCaching is called without a cast; the
            // smart search and shared folder methods below follow the same pattern.
            XmlDAOUserTag objUserTagDAO = new XmlDAOUserTag(objLocation);

            if (_bCacheDisabled)
            {
                objUserTagDAO.DisableCaching();
            }

            return objUserTagDAO;
        }

        protected virtual ISmartSearchDAO CreateSmartSearchDAO(ILOCATION objLocation)
        {
            XmlDAOSmartSearch objSmartSearchDAO = new XmlDAOSmartSearch(objLocation);

            if (_bCacheDisabled)
            {
                objSmartSearchDAO.DisableCaching();
            }

            return objSmartSearchDAO;
        }

        protected virtual ISharedFolderDAO CreateSharedFolderDAO(ILOCATION objLocation)
        {
            XmlDAOSharedFolder objSharedFolderDAO = new XmlDAOSharedFolder(objLocation);

            if (_bCacheDisabled)
            {
                objSharedFolderDAO.DisableCaching();
            }

            return objSharedFolderDAO;
        }

        protected virtual IStatisticsDAO CreateStatisticsDAO(ILOCATION objLocation)
        {
            // Reuses the location's cached library DAO, creating it first if needed.
            return new XmlDAOStatistics(objLocation, GetLibraryDAO(objLocation));
        }
        
        /// <summary>
        /// Set only by DisableAllCaching and EnableAllCaching and read by the Create methods, so it
        /// decides the starting caching state of DAOs made later.
        /// </summary>
        bool _bCacheDisabled = false;

        /// <summary>
        /// Reports the factory-wide flag, not the state of any single DAO.
        /// </summary>
        public bool IsCacheDisabled()
        {
            return _bCacheDisabled;
        }
        
        /// <summary>
        /// Switches caching off for the library, option, search, texture, pricing, library typical,
        /// user tag, smart search and shared folder DAOs already created. DAOs made later still see
        /// the flag at creation. The loops enumerate the caches without their locks, so a DAO added by another
        /// thread during the loop can make enumeration throw.
        /// </summary>
        public void DisableAllCaching()
        {
            // Set before the loops, so any DAO created from here on also starts with caching off.
            _bCacheDisabled = true;

            // Library, option, search, pricing and library typical DAOs are cast directly, which
            // assumes they implement IIDSLocationAwareDAO.
            foreach (ILibraryDAO objLibraryDAO in _mapLibraryDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objLibraryDAO).DisableCaching();
            }

            foreach (IOptionDAO objOptionDAO in _mapOptionDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objOptionDAO).DisableCaching();
            }

            foreach (ISearchDAO objSearchDAO in _mapSearchDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objSearchDAO).DisableCaching();
            }
            
            foreach (ITextureDAO objTextureDAO in _mapTextureDAOs.Values)
            {
                objTextureDAO.DisableCaching();
            }

            foreach (IPricingDAO objPricingDAO in _mapPricingDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objPricingDAO).DisableCaching();
            }

            foreach (ILibraryTypicalDAO objLibraryTypicalDAO in _mapLibraryTypicalDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objLibraryTypicalDAO).DisableCaching();
            }

            // User tag, smart search and shared folder DAOs use a soft cast and are skipped when
            // an overridden Create method returned a type without IIDSLocationAwareDAO.
            foreach (IUserTagDAO objUserTagDAO in _mapUserTagDAOs.Values)
            {
                IIDSLocationAwareDAO objAwareDAO = objUserTagDAO as IIDSLocationAwareDAO;
                if (objAwareDAO != null) objAwareDAO.DisableCaching();
            }

            foreach (ISmartSearchDAO objSmartSearchDAO in _mapSmartSearchDAOs.Values)
            {
                IIDSLocationAwareDAO objAwareDAO = objSmartSearchDAO as IIDSLocationAwareDAO;
                if (objAwareDAO != null) objAwareDAO.DisableCaching();
            }

            foreach (ISharedFolderDAO objSharedFolderDAO in _mapSharedFolderDAOs.Values)
            {
                IIDSLocationAwareDAO objAwareDAO = objSharedFolderDAO as IIDSLocationAwareDAO;
                if (objAwareDAO != null) objAwareDAO.DisableCaching();
            }
        }

        /// <summary>
        /// Mirror of DisableAllCaching. It covers the same kinds of existing DAOs and clears
        /// the flag that later creations consult.
        /// </summary>
        public void EnableAllCaching()
        {
            // Cleared first, so DAOs created afterwards start with caching on again.
            _bCacheDisabled = false;

            foreach (ILibraryDAO objLibraryDAO in _mapLibraryDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objLibraryDAO).EnableCaching();
            }

            foreach (IOptionDAO objOptionDAO in _mapOptionDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objOptionDAO).EnableCaching();
            }

            foreach (ISearchDAO objSearchDAO in _mapSearchDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objSearchDAO).EnableCaching();
            }

            foreach (ITextureDAO objTextureDAO in _mapTextureDAOs.Values)
            {
                objTextureDAO.EnableCaching();
            }

            foreach (IPricingDAO objPricingDAO in _mapPricingDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objPricingDAO).EnableCaching();
            }

            foreach (ILibraryTypicalDAO objLibraryTypicalDAO in _mapLibraryTypicalDAOs.Values)
            {
                ((IIDSLocationAwareDAO)objLibraryTypicalDAO).EnableCaching();
            }

            // As in DisableAllCaching, DAOs lacking IIDSLocationAwareDAO are skipped here.
            foreach (IUserTagDAO objUserTagDAO in _mapUserTagDAOs.Values)
            {
                IIDSLocationAwareDAO objAwareDAO = objUserTagDAO as IIDSLocationAwareDAO;
                if (objAwareDAO != null) objAwareDAO.EnableCaching();
            }

            foreach (ISmartSearchDAO objSmartSearchDAO in _mapSmartSearchDAOs.Values)
            {
                IIDSLocationAwareDAO objAwareDAO = objSmartSearchDAO as IIDSLocationAwareDAO;
                if (objAwareDAO != null) objAwareDAO.EnableCaching();
            }

            foreach (ISharedFolderDAO objSharedFolderDAO in _mapSharedFolderDAOs.Values)
            {
                IIDSLocationAwareDAO objAwareDAO = objSharedFolderDAO as IIDSLocationAwareDAO;
                if (objAwareDAO != null) objAwareDAO.EnableCaching();
            }
        }

        /// <summary>
        /// Single shared instance built from the constructor's location source path.
        /// </summary>
        public ILocationDAO LocationDAO
        {
            get
            {
                return _objLocationDAO;
            }
        }
        
        public IFavoriteDAO FavoriteDAO
        {
            get
            {
                return _objFavoriteDAO;
            }
        }

        /// <summary>
        /// Returns the concrete XmlDAOLocalTypical built in the constructor.
        /// </summary>
        public ILocalTypicalDAO LocalTypicalDAO
        {
            get
            {
                return _objLocalTypicalDAO;
            }
        }

        public IProjectManager ProjectManager
        {
            get
            {
                return _objProjectManager;
            }
        }

        /// <summary>
        /// Looks up or creates under the library lock. The indexer throws KeyNotFoundException on a
        /// miss, and the handler builds, stores and returns a new DAO, so each location number gets
        /// one library DAO however many threads ask. For example, calls for Number "a12" and then
        /// "A12" both return the first instance.
        /// </summary>
        public virtual ILibraryDAO GetLibraryDAO(ILOCATION objLocation)
        {
            lock (_objLibraryLocker)
            {
                try
                {
                    // A null location throws NullReferenceException here, which the catch does not
                    // handle.
                    return _mapLibraryDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    // Creation runs while the lock is held, so a slow Create delays every other
                    // caller of this method.
                    ILibraryDAO objLibraryDAO = CreateLibraryDAO(objLocation);

                    _mapLibraryDAOs[objLocation.Number] = objLibraryDAO;
                    return objLibraryDAO;
                }
            }
        }

        /// <summary>
        /// Same pattern as GetLibraryDAO; because CreateSearchDAO runs under the search lock, the
        /// library, option and texture locks are taken inside it.
        /// </summary>
        public virtual ISearchDAO GetSearchDAO(ILOCATION objLocation)
        {
            lock (_objSearchLocker)
            {
                try
                {
                    return _mapSearchDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    ISearchDAO objSearchDAO = CreateSearchDAO(objLocation);

                    _mapSearchDAOs[objLocation.Number] = objSearchDAO;
                    return objSearchDAO;
                }
            }
        }

        /// <summary>
        /// The texture lock is the innermost in the chains started by library, option and search
        /// lookups.
        /// </summary>
        public virtual ITextureDAO GetTextureDAO(ILOCATION objLocation)
        {
            lock (_objTextureLocker)
            {
                try
                {
                    return _mapTextureDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    ITextureDAO objTextureDAO = CreateTextureDAO(objLocation);

                    _mapTextureDAOs[objLocation.Number] = objTextureDAO;
                    return objTextureDAO;
                }
            }
        }

        /// <summary>
        /// Called from CreateLibraryDAO, so this can run while the library lock is held.
        /// </summary>
        public virtual IOptionDAO GetOptionDAO(ILOCATION objLocation)
        {
            lock (_objOptionLocker)
            {
                try
                {
                    return _mapOptionDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    IOptionDAO objOptionDAO = CreateOptionDAO(objLocation);

                    _mapOptionDAOs[objLocation.Number] = objOptionDAO;
                    return objOptionDAO;
                }
            }
        }

        public virtual IPricingDAO GetPricingDAO(ILOCATION objLocation)
        {
            lock (_objPricingLocker)
            {
                try
                {
                    return _mapPricingDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    IPricingDAO objPricingDAO = CreatePricingDAO(objLocation);

                    _mapPricingDAOs[objLocation.Number] = objPricingDAO;
                    return objPricingDAO;
                }
            }
        }

        /// <summary>
        /// Same pattern; creating a statistics DAO also takes the library lock through
        /// GetLibraryDAO.
        /// </summary>
        public virtual IStatisticsDAO GetStatisticsDAO(ILOCATION objLocation)
        {
            lock (_objStatisticsLocker)
            {
                try
                {
                    return _mapStatisticsDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    IStatisticsDAO objStatisticsDAO = CreateStatisticsDAO(objLocation);

                    _mapStatisticsDAOs[objLocation.Number] = objStatisticsDAO;
                    return objStatisticsDAO;
                }
            }
        }

        /// <summary>
        /// Also reached from CreateSearchDAO while the search lock is held.
        /// </summary>
        public virtual ILibraryTypicalDAO GetLibraryTypicalDAO(ILOCATION objLocation)
        {
            lock (_objLibraryTypicalLocker)
            {
                try
                {
                    return _mapLibraryTypicalDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    ILibraryTypicalDAO objLibraryTypicalDAO = CreateLibraryTypicalDAO(objLocation);

                    _mapLibraryTypicalDAOs[objLocation.Number] = objLibraryTypicalDAO;
                    return objLibraryTypicalDAO;
                }
            }
        }

        /// <summary>
        /// The user tag, smart search and shared folder Create methods call no other Get method, so
        /// these three locks are not nested with the others.
        /// </summary>
        public virtual IUserTagDAO GetUserTagDAO(ILOCATION objLocation)
        {
            lock (_objUserTagLocker)
            {
                try
                {
                    return _mapUserTagDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    IUserTagDAO objUserTagDAO = CreateUserTagDAO(objLocation);

                    _mapUserTagDAOs[objLocation.Number] = objUserTagDAO;
                    return objUserTagDAO;
                }
            }
        }

        public virtual ISmartSearchDAO GetSmartSearchDAO(ILOCATION objLocation)
        {
            lock (_objSmartSearchLocker)
            {
                try
                {
                    return _mapSmartSearchDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    ISmartSearchDAO objSmartSearchDAO = CreateSmartSearchDAO(objLocation);

                    _mapSmartSearchDAOs[objLocation.Number] = objSmartSearchDAO;
                    return objSmartSearchDAO;
                }
            }
        }

        public virtual ISharedFolderDAO GetSharedFolderDAO(ILOCATION objLocation)
        {
            lock (_objSharedFolderLocker)
            {
                try
                {
                    return _mapSharedFolderDAOs[objLocation.Number];
                }
                catch (KeyNotFoundException)
                {
                    ISharedFolderDAO objSharedFolderDAO = CreateSharedFolderDAO(objLocation);

                    _mapSharedFolderDAOs[objLocation.Number] = objSharedFolderDAO;
                    return objSharedFolderDAO;
                }
            }
        }

        /// <summary>
        /// Returns the fixed period; the constructor is its only caller.
        /// </summary>
        int GetSyncerCheckPeriod()
        {
            return CONST_I_SYNCER_CHECK_PERIOD;
        }

        private String GetFavoritesFolder()
        {
            // Resolves under the current user's roaming application data folder; the folder is
            // only combined here, not created.
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), CONST_S_XML_FAVORITES_ROOTPATH);
        }

        private String GetTypicalsFolder()
        {
            // Same base folder with the typicals subpath.
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), CONST_S_XML_TYPICALS_ROOTPATH);
        }
    }
}
