/*
 * Keeps one process-wide instance that hands out paged product-item sources (top for you,
 * favorites, current project, recent, related and search) and logs user actions, routing both
 * through a pair of load and log strategies. Initialize builds the instance, subscribes it to
 * static preference, favorites and project events, and picks an online or local strategy from the
 * preference, connectivity and login state. The source container is created lazily on first use
 * with the load strategy current at that moment, and each later strategy switch pushes the new
 * loader into it. Favorites and project events become inserts, removals or reloads on the matching
 * source, while LogItemInsert feeds the recent source and the OnMetroItemInserted event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Common.Interface.DataSources.Listeners;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;
using JaldeFen.NET.Client.NetWS;
using PELRIMEX.IO.File.Data;
namespace PELRIMEX.Common.Interface.DataSources
{
    public class MetroDataManager
    {
        /// <summary>
        /// TOPFORYOU, PROJECT, RECENT and FAVORITES are the identifiers given to the four
        /// long-lived sources built in DoSetupSources.
        /// </summary>
        public const string CONST_S_OLD_INSERT_SOURCE = "OLDINSERT";
        public const string CONST_S_MEP_UI_INSERT_SOURCE = "MEP-API-UI";
        public const string CONST_S_SUGGESTED_SOURCE = "SUGGESTED";
        public const string CONST_S_TOP_FOR_YOU_SOURCE = "TOPFORYOU";
        public const string CONST_S_FAVORITE_SOURCE = "FAVORITES";
        public const string CONST_S_PROJECT_SOURCE = "PROJECT";
        public const string CONST_S_RECENT_SOURCE = "RECENT";
        /// <summary>
        /// Per-request key prefixes: GetRelatedSource and GetSearchSource append an underscore and
        /// the item numbers or the search term to them.
        /// </summary>
        public const string CONST_S_RELATED_SOURCE_PREFIX = "RELATED: ";
        public const string CONST_S_SEARCH_SOURCE_PREFIX = "SEARCH: ";

        /// <summary>
        /// Raised by LogItemInsert after the item has been logged and pushed to the recent source;
        /// subscriptions belong to the instance, so a fresh instance from Initialize starts with no
        /// handlers.
        /// </summary>
        public delegate void MetroItemInserted(IMetroItem objItem);
        public event MetroItemInserted OnMetroItemInserted;
        
        /// <summary>
        /// The single instance returned by Current; null before Initialize and after Dispose.
        /// </summary>
        private static MetroDataManager _objCurrent;

        /// <summary>
        /// Both strategy fields are replaced together by DoSetAsOnlineMode and DoSetAsLocalMode,
        /// and only the exact type of the log strategy decides whether a switch is needed.
        /// </summary>
        private IDataLoadStrategy _objDataLoadStrategy;
        private IDataLogStrategy _objDataLogStrategy;
        /// <summary>
        /// Stays null until SetupSources first runs, so strategy switches made before then only
        /// change the two strategy fields.
        /// </summary>
        private SourcesContainer _objSourcesContainer;
        
        private DisplayGraphicType _objDisplayType;

        /// <summary>
        /// Built from the graphic type that ServiceSearch derives from the display type; every load
        /// strategy created here receives this filter and type.
        /// </summary>
        private IGraphicTypeFilter _objSearchGraphicFilter;
        private SearchGraphicFilter _objSearchGraphicType;

        /// <summary>
        /// Built from the first entry of the checked priority list and exposed through MainFilter;
        /// it is kept separate from the search filter.
        /// </summary>
        private IGraphicTypeFilter _objMainGraphicFilter;
        private SearchGraphicFilter _objMainGraphicType;

        /// <summary>
        /// Expanded and deduplicated copy of the caller's priorities produced by CheckPriorities.
        /// </summary>
        private ICollection<SearchGraphicFilter> _lstGraphicTypePriorities; 

        /// <summary>
        /// Replaces any earlier instance, detaching its static event handlers first.
        /// </summary>
        public static void Initialize(DisplayGraphicType objDisplayType, ICollection<SearchGraphicFilter> lstPriorities)
        {
            // Disposing first stops the previous instance from reacting to the static events
            // before the new one subscribes, so a single event is not handled by two managers.
            Dispose();
            _objCurrent = new MetroDataManager(objDisplayType, ServiceSearch.GetGraphicFilter(objDisplayType), lstPriorities);
            // Subscriptions and the strategy choice happen here, after the constructor has stored
            // all filters, because the strategies need the search filter and type.
            _objCurrent.Initialize();
        }

        /// <summary>
        /// Detaches the instance's static event handlers (which would keep it reachable and
        /// reacting) and drops it.
        /// </summary>
        internal static void Dispose()
        {
            if (_objCurrent != null)
                _objCurrent.DetachAllListeners();
            _objCurrent = null;
        }

        public static MetroDataManager Current
        {
            get { return _objCurrent; }
        }

        private MetroDataManager(DisplayGraphicType objDisplayType, SearchGraphicFilter objSearchGraphicType, ICollection<SearchGraphicFilter> lstGraphicTypePriorities)
        {
            _objDisplayType = objDisplayType;
            _objSearchGraphicType = objSearchGraphicType;
            // Only stores settings; no listener is attached and no strategy exists until the
            // private Initialize runs.
            _objSearchGraphicFilter = GetSearchGraphicTypeFilter(objSearchGraphicType);

            // Reassigning the parameter makes First and the stored list both use the expanded
            // order.
            lstGraphicTypePriorities = CheckPriorities(lstGraphicTypePriorities);

            // An empty priority collection makes First throw InvalidOperationException, so at
            // least one priority is required.
            _objMainGraphicType = lstGraphicTypePriorities.First();
            _objMainGraphicFilter = GetSearchGraphicTypeFilter(_objMainGraphicType);

            _lstGraphicTypePriorities = lstGraphicTypePriorities;
        }

        /// <summary>
        /// Builds a new list in caller order, skipping repeats and expanding AllValidGraphicTypes
        /// in place into eight concrete types in a fixed order. Example: [SVG, AllValid, ATX] gives
        /// [SVG, ATX, EMF3D, DIM, INTL, SKETCH, HPGL, NONE]; SVG is not added twice, and the
        /// trailing ATX is already present and skipped.
        /// </summary>
        private ICollection<SearchGraphicFilter> CheckPriorities(ICollection<SearchGraphicFilter> lstGraphicTypePriorities)
        {
            List<SearchGraphicFilter> lst = new List<SearchGraphicFilter>();

            foreach (SearchGraphicFilter objCurrent in lstGraphicTypePriorities)
            {
                if (objCurrent == SearchGraphicFilter.AllValidGraphicTypes)
                {
                    if (!lst.Contains(SearchGraphicFilter.ATXGraphicType)) lst.Add(SearchGraphicFilter.ATXGraphicType);
                    if (!lst.Contains(SearchGraphicFilter.SVGGraphicType)) lst.Add(SearchGraphicFilter.SVGGraphicType);
                    if (!lst.Contains(SearchGraphicFilter.EMF3DGraphicType)) lst.Add(SearchGraphicFilter.EMF3DGraphicType);
                    if (!lst.Contains(SearchGraphicFilter.DIMGraphicType)) lst.Add(SearchGraphicFilter.DIMGraphicType);
                    if (!lst.Contains(SearchGraphicFilter.INTLGraphicType)) lst.Add(SearchGraphicFilter.INTLGraphicType);
                    if (!lst.Contains(SearchGraphicFilter.SKETCHGraphicType)) lst.Add(SearchGraphicFilter.SKETCHGraphicType);
                    if (!lst.Contains(SearchGraphicFilter.HPGLGraphicType)) lst.Add(SearchGraphicFilter.HPGLGraphicType);
                    if (!lst.Contains(SearchGraphicFilter.NONEGraphicType)) lst.Add(SearchGraphicFilter.NONEGraphicType);          
                }
                else 
                {
                    if (!lst.Contains(objCurrent)) lst.Add(objCurrent);     
                }                
            }

            return lst;
        }

        private void Initialize()
        {
            // Listeners are attached before the strategy is chosen.
            AttachPreferencesListeners();
            AttachSourceListeners();

            // _objDataLogStrategy starts null, so the first DoSetAs call always assigns both
            // strategies, which DoCreateItem and the Log methods depend on.
            SetupStrategy();
        }

        private void SetupStrategy()
        {
            // Connection and login events are subscribed only under the online preference;
            // otherwise connectivity is passed as false so UpdateStrategy picks local mode.
            if (PreferencesListener.OnlineDataSourceStreategyRequired)
            {
                AttachConnectionListeners();
                // Reset is false because a new instance has no source container yet, so there is
                // nothing to clear.
                UpdateStrategy(InternetConnectivityListener.ConnectionOnline, MelnoNiaLoginListener.IsLogged, false);
            }
            else
            {
                UpdateStrategy(false, MelnoNiaLoginListener.IsLogged, false);
            }
        }

        private IGraphicTypeFilter GetSearchGraphicTypeFilter(SearchGraphicFilter objGraphicType)
        {
            return new SearchGraphicTypeFilter(objGraphicType);
        }

        ~MetroDataManager()
        {
            DetachAllListeners();
        }

        /// <summary>
        /// All three groups are detached; removing a handler that was never added is a no-op for C#
        /// events, so this also works when the connection listeners were never attached under the
        /// local preference.
        /// </summary>
        private void DetachAllListeners()
        {
            DetachPreferencesListeners();
            DetachConnectionListeners();
            DetachSourceListeners();
        }

        private void AttachPreferencesListeners()
        {
            PreferencesListener.DataSourcePreferenceChanged += PreferencesListener_DataSourcePreferenceChanged;
        }

        private void AttachConnectionListeners()
        {
            InternetConnectivityListener.NetworkOnline += InternetConnectivityListener_NetworkOnline;
            InternetConnectivityListener.NetworkOffline += InternetConnectivityListener_NetworkOffline;
            MelnoNiaLoginListener.UserLogged += MelnoNiaLoginListener_UserLogged;
            MelnoNiaLoginListener.UserLogout += MelnoNiaLoginListener_UserLogout;
        }

        private void DetachPreferencesListeners()
        {
            PreferencesListener.DataSourcePreferenceChanged -= PreferencesListener_DataSourcePreferenceChanged;
        }

        private void DetachConnectionListeners()
        {
            InternetConnectivityListener.NetworkOnline -= InternetConnectivityListener_NetworkOnline;
            InternetConnectivityListener.NetworkOffline -= InternetConnectivityListener_NetworkOffline;
            MelnoNiaLoginListener.UserLogged -= MelnoNiaLoginListener_UserLogged;
            MelnoNiaLoginListener.UserLogout -= MelnoNiaLoginListener_UserLogout;
        }
        
        private void AttachSourceListeners()
        {
            FavoritesListener.FavoritesAdded += FavoritesListener_FavoritesAdded;
            FavoritesListener.FavoritesRemoved += FavoritesListener_FavoritesRemoved;
            CurrentProjectListener.UniqueProductsChanged += CurrentProjectListener_UniqueProductsChanged;
            CurrentProjectListener.UniqueProductsAdded += CurrentProjectListener_UniqueProductsAdded;
            CurrentProjectListener.UniqueProductsRemoved += CurrentProjectListener_UniqueProductsRemoved;
        }

        private void DetachSourceListeners()
        {
            FavoritesListener.FavoritesAdded -= FavoritesListener_FavoritesAdded;
            FavoritesListener.FavoritesRemoved -= FavoritesListener_FavoritesRemoved;
            CurrentProjectListener.UniqueProductsChanged -= CurrentProjectListener_UniqueProductsChanged;
            CurrentProjectListener.UniqueProductsAdded -= CurrentProjectListener_UniqueProductsAdded;
            CurrentProjectListener.UniqueProductsRemoved -= CurrentProjectListener_UniqueProductsRemoved;
        }

        /// <summary>
        /// The product is resolved through the cache; when it is not found nothing happens, not
        /// even source creation, and otherwise the item goes to index 0 of the current project
        /// source.
        /// </summary>
        private void CurrentProjectListener_UniqueProductsAdded(PELRIMEXProduct objPELRIMEXProduct)
        {
            List<IMetroItem> lstQueue = new List<IMetroItem>();
            IMetroItem objItem = DoCreateItem(objPELRIMEXProduct);

            if (objItem != null) lstQueue.Add(objItem);

            if (lstQueue.Count > 0)
            {
                SetupSources();

                try
                {
                    _objSourcesContainer.CurrentProjectSource.InsertAtRange(0, lstQueue);
                }
                catch (NullReferenceException)
                {
                    // A NullReferenceException is swallowed only when the container field is null
                    // at this point; with a live container it is rethrown. The other source
                    // handlers follow the same rule.
                    if (this._objSourcesContainer != null)
                        throw;
                }

            }
        }
        
        /// <summary>
        /// Mirrors the add handler, but the item handed to RemoveAll is newly built by
        /// DoCreateItem, not the instance the source already holds.
        /// </summary>
        private void CurrentProjectListener_UniqueProductsRemoved(PELRIMEXProduct objPELRIMEXProduct)
        {
            List<IMetroItem> lstQueue = new List<IMetroItem>();
            IMetroItem objItem = DoCreateItem(objPELRIMEXProduct);

            if (objItem != null) lstQueue.Add(objItem);

            if (lstQueue.Count > 0)
            {
                SetupSources();

                try
                {
                    _objSourcesContainer.CurrentProjectSource.RemoveAll(lstQueue);
                }
                catch (NullReferenceException)
                {
                    if (this._objSourcesContainer != null)
                        throw;
                }
            }
        }

        /// <summary>
        /// Full refresh: the project source is cleared first and then refilled in array order with
        /// every product the cache resolves; unresolved products are skipped, so an empty array or
        /// a fully unresolved one leaves the source empty.
        /// </summary>
        private void CurrentProjectListener_UniqueProductsChanged(PELRIMEXProduct[] arrPELRIMEXProducts)
        {
            try
            {
                // Unlike the other handlers, source creation sits inside the try here.
                SetupSources();

                _objSourcesContainer.CurrentProjectSource.ClearAll();

                List<IMetroItem> lstQueue = new List<IMetroItem>();
                IMetroItem objItem;

                foreach (PELRIMEXProduct objItemProduct in arrPELRIMEXProducts)
                {
                    objItem = DoCreateItem(objItemProduct);
                    if (objItem != null) lstQueue.Add(objItem);
                }

                if (lstQueue.Count > 0)
                {
                    _objSourcesContainer.CurrentProjectSource.AddRange(lstQueue);
                }
            }
            catch (NullReferenceException)
            {
                if (this._objSourcesContainer != null)
                    throw;
            }
        }

        private void FavoritesListener_FavoritesAdded(ICollection<IMetroItem> lstItems)
        {
            // An empty collection returns before any source is created; otherwise the items are
            // inserted at index 0 of the favorites source.
            if (lstItems.Count > 0)
            {
                SetupSources();

                try
                {
                    _objSourcesContainer.FavoritesSource.InsertAtRange(0, lstItems);
                }
                catch (NullReferenceException)
                {
                    if (this._objSourcesContainer != null)
                        throw;
                }
            }
        }

        private void FavoritesListener_FavoritesRemoved(ICollection<IMetroItem> lstItems)
        {
            if (lstItems.Count > 0)
            {
                SetupSources();

                try 
                {
                    _objSourcesContainer.FavoritesSource.RemoveAll(lstItems);
                }
                catch (NullReferenceException)
                {
                    if (this._objSourcesContainer != null)
                        throw;
                }
            }
        }

        /// <summary>
        /// Called directly by LogItemInsert, not through a listener subscription; a null item is
        /// ignored, and otherwise the item is inserted at index 0 of the recent source.
        /// </summary>
        private void RecentListener_ItemInserted(IMetroItem objItem)
        {
            if (objItem != null)
            {                
                SetupSources();

                try
                {
                    _objSourcesContainer.RecentSource.InsertAtRange(0, new IMetroItem[] { objItem });
                }
                catch(NullReferenceException)
                {
                    if (this._objSourcesContainer != null)
                        throw;
                }
            }
        }

        private void PreferencesListener_DataSourcePreferenceChanged()
        {
            // Detaching before re-attaching leaves exactly one subscription per connection event,
            // whatever the previous preference was.
            InternetConnectivityListener.NetworkOnline -= InternetConnectivityListener_NetworkOnline;
            InternetConnectivityListener.NetworkOffline -= InternetConnectivityListener_NetworkOffline;
            MelnoNiaLoginListener.UserLogged -= MelnoNiaLoginListener_UserLogged;
            MelnoNiaLoginListener.UserLogout -= MelnoNiaLoginListener_UserLogout;
            
            if (PreferencesListener.OnlineDataSourceStreategyRequired)
            {
                InternetConnectivityListener.NetworkOnline += InternetConnectivityListener_NetworkOnline;
                InternetConnectivityListener.NetworkOffline += InternetConnectivityListener_NetworkOffline;
                MelnoNiaLoginListener.UserLogged += MelnoNiaLoginListener_UserLogged;
                MelnoNiaLoginListener.UserLogout += MelnoNiaLoginListener_UserLogout;
                // Reset is true, so an existing source container clears its sources before taking
                // the new loader; when the chosen mode equals the current one, DoSetAs does
                // nothing and no reset happens.
                UpdateStrategy(InternetConnectivityListener.ConnectionOnline, MelnoNiaLoginListener.IsLogged, true);
            }
            else
            {
                UpdateStrategy(false, MelnoNiaLoginListener.IsLogged, true);
            }
        }

        /// <summary>
        /// Login chooses the mode from the preference alone and does not check connectivity;
        /// switches triggered by events never reset the sources, they only swap loaders.
        /// </summary>
        private void MelnoNiaLoginListener_UserLogged(NETSessionInfo objSessionInfo)
        {
            if (PreferencesListener.OnlineDataSourceStreategyRequired)
            {
                DoSetAsOnlineMode(false);
            }
            else
            {
                DoSetAsLocalMode(false);
            }
        }

        private void MelnoNiaLoginListener_UserLogout()
        {
            DoSetAsLocalMode(false);
        }
        
        /// <summary>
        /// Reaching the network gives online mode only when the online preference is set and a user
        /// is logged in; every other combination selects local mode.
        /// </summary>
        private void InternetConnectivityListener_NetworkOnline()
        {
            if (PreferencesListener.OnlineDataSourceStreategyRequired)
            {
                if (MelnoNiaLoginListener.IsLogged)
                {
                    DoSetAsOnlineMode(false);
                }
                else
                {
                    DoSetAsLocalMode(false);
                }
            }
            else
            {
                DoSetAsLocalMode(false);
            }
        }

        private void InternetConnectivityListener_NetworkOffline()
        {
            DoSetAsLocalMode(false);
        }

        /// <summary>
        /// Online mode needs both flags: (true, true) gives online, while (true, false), (false,
        /// true) and (false, false) all give local.
        /// </summary>
        private void UpdateStrategy(bool bIsConnected, bool bIsLogged, bool bResetSource)
        {
            if (bIsConnected)
            {
                if (bIsLogged)
                {
                    DoSetAsOnlineMode(bResetSource);
                }
                else
                {                    
                    DoSetAsLocalMode(bResetSource);
                }
            }
            else
            {
                DoSetAsLocalMode(bResetSource);
            }
        }

        private void DoSetAsOnlineMode(bool bReset)
        {
            // The exact type comparison makes repeated online events a no-op, so loaders are not
            // rebuilt; a subclass of the online log strategy would count as a different type.
            if (_objDataLogStrategy == null || _objDataLogStrategy.GetType() != typeof(OnlineDataLogStrategy) )
            {
                _objDataLogStrategy = new OnlineDataLogStrategy();
                _objDataLoadStrategy = new OnlineDataLoadStrategy(_objSearchGraphicFilter, _objSearchGraphicType);

                // Without a container the new load strategy is picked up later, when SetupSources
                // first creates the container.
                if (_objSourcesContainer != null)
                {
                    _objSourcesContainer.ChangeStrategy(_objDataLoadStrategy, bReset);
                }
            }
        }

        private void DoSetAsLocalMode(bool bReset)
        {
            // Same switching rule as online mode, using the local strategy pair.
            if (_objDataLogStrategy == null || _objDataLogStrategy.GetType() != typeof(LocalDataLogStrategy))
            {
                _objDataLogStrategy = new LocalDataLogStrategy();
                _objDataLoadStrategy = new LocalDataLoadStrategy(_objSearchGraphicFilter, _objSearchGraphicType);

                if (_objSourcesContainer != null)
                {
                    _objSourcesContainer.ChangeStrategy(_objDataLoadStrategy, bReset);
                }
            }
        }

        /// <summary>
        /// Every public Get method and every source event handler calls this first; the container
        /// is built with whatever load strategy is current at that moment.
        /// </summary>
        private void SetupSources()
        {
            if (_objSourcesContainer == null)
            {
                _objSourcesContainer = new SourcesContainer(_objDataLoadStrategy);
            }
        }
        
        public DoubleSource GetCurrentProjectSource()
        {
            SetupSources();
            return _objSourcesContainer.CurrentProjectSource;
        }

        public DoubleSource GetRecentSource()
        {
            SetupSources();
            return _objSourcesContainer.RecentSource;
        }

        /// <summary>
        /// Related and search sources are built anew on every call and are not kept by the
        /// container, so later strategy switches do not update them.
        /// </summary>
        public DoubleSource GetRelatedSource(IMetroItem objItem)
        {
            SetupSources();
            return _objSourcesContainer.GetRelatedSource(objItem);
        }

        public DoubleSource GetSearchSource(string sTermSearched)
        {
            SetupSources();
            return _objSourcesContainer.GetSearchSource(sTermSearched);
        }

        public DoubleSource GetTopForYouSource()
        {
            SetupSources();
            return _objSourcesContainer.TopForYouSource;
        }

        public DoubleSource GetFavoritesSource()
        {
            SetupSources();
            return _objSourcesContainer.FavoritesSource;
        }

        public IMetroItem CreateItem(ModelProduct objProduct)
        {
            return DoCreateItem(objProduct);
        }

        /// <summary>
        /// The item is built by whichever load strategy is current when the call is made.
        /// </summary>
        private IMetroItem DoCreateItem(ModelProduct objProduct)
        {
            return _objDataLoadStrategy.CreateItem(objProduct);
        }

        /// <summary>
        /// Looks up the full product by library number and part number in ServiceCache; a null
        /// result signals the callers to skip the product.
        /// </summary>
        private IMetroItem DoCreateItem(PELRIMEXProduct objProduct)
        {
            ModelProduct objFullProduct = ServiceCache.SearchProduct(objProduct.LibraryNumber, objProduct.ProductPartNumber);
            return objFullProduct == null ? null : DoCreateItem(objFullProduct);
        }

        /// <summary>
        /// Logs first, then broadcasts the change through FavoritesListener instead of editing the
        /// favorites source here.
        /// </summary>
        public void ToogleFavorite(IMetroItem objItem, bool bIsFavorite)
        {
            _objDataLogStrategy.LogFavoriteToogle(objItem, bIsFavorite);
            
            if (bIsFavorite)
            {
                FavoritesListener.RaiseFavoritesAdded(new[] { objItem });
            }
            else
            {
                FavoritesListener.RaiseFavoritesRemoved(new[] { objItem });
            }
        }

        public void LogItemView(IMetroItem objItem, string sSourceIdentifier)
        {
            _objDataLogStrategy.LogItemView(objItem, sSourceIdentifier);
        }

        public void LogItemInsert(IMetroItem objItem, string sSourceIdentifier)
        {
            // Order: log, insert at the front of the recent source, then notify subscribers; a
            // null item still reaches the log strategy and the event but is skipped by the recent
            // source.
            _objDataLogStrategy.LogItemInsert(objItem, sSourceIdentifier);
            RecentListener_ItemInserted(objItem);

            if (OnMetroItemInserted != null)
            {
                OnMetroItemInserted(objItem);
            }
        }
        
        public void LogSearch(string sTermSearched)
        {
            _objDataLogStrategy.LogSearch(sTermSearched);
        }

        public IGraphicTypeFilter MainFilter
        {
            get { return _objMainGraphicFilter; }
        }

        public DisplayGraphicType DisplayType
        {
            get { return _objDisplayType; }
        }

        public SearchGraphicFilter MainFilterType
        {
            get { return _objMainGraphicType; }
        }

        /// <summary>
        /// Expanded, deduplicated list whose first entry is MainFilterType.
        /// </summary>
        public ICollection<SearchGraphicFilter> GraphicTypePriorities
        {
            get { return _lstGraphicTypePriorities;  }
        }

        /// <summary>
        /// Holds the four long-lived sources and the load strategy that supplies their loaders and
        /// the loaders of the per-call related and search sources.
        /// </summary>
        private class SourcesContainer
        {
            private DoubleSource _objTopForYouSource;
            private DoubleSource _objFavoritesSource;
            
            private DoubleSource _objCurrentProjectSource;
            private DoubleSource _objRecentSource;

            public SourcesContainer(IDataLoadStrategy objDataLoadStrategy)
            {
                this.DataLoadStrategy = objDataLoadStrategy;
                DoSetupSources(false);
            }

            public void ChangeStrategy(IDataLoadStrategy objDataLoadStrategy, bool bReset)
            {
                // The strategy is stored before the rebuild so that DoSetupSources asks the new
                // strategy for every loader.
                this.DataLoadStrategy = objDataLoadStrategy;
                DoSetupSources(bReset);
            }

            private IDataLoadStrategy DataLoadStrategy { get; set; }

            public DoubleSource TopForYouSource
            {
                get { return _objTopForYouSource; }
            }

            public DoubleSource CurrentProjectSource
            {
                get { return _objCurrentProjectSource; }
            }

            public DoubleSource RecentSource
            {
                get { return _objRecentSource; }
            }

            public DoubleSource FavoritesSource
            {
                get { return _objFavoritesSource; }
            }

            public DoubleSource GetRelatedSource(IMetroItem objItem)
            {
                // Example: AuthorNumber 7, LibraryNumber 3 and Number 42 give the key "RELATED:
                // _7|3|42"; the first page holds 4 items and later pages hold 12.
                string sKey = CONST_S_RELATED_SOURCE_PREFIX + string.Format("_{0}|{1}|{2}", objItem.AuthorNumber, objItem.LibraryNumber, objItem.Number); 

                return new DoubleSource(sKey, 4, 12,
                                        DataLoadStrategy.GetRelatedLoader(objItem));
            }

            public DoubleSource GetSearchSource(string sTermSearched)
            {
                // Example: the term "pump" gives the key "SEARCH: _pump"; the first and later
                // pages each hold 12 items.
                string sKey = CONST_S_SEARCH_SOURCE_PREFIX + "_" + sTermSearched;

                return new DoubleSource(sKey, 12, 12,
                                        DataLoadStrategy.GetSearchLoader(sTermSearched));
            }

            /// <summary>
            /// Reset clears each existing source before giving it the new loader, while non-reset
            /// keeps loaded items and only swaps the loader; both paths create missing sources in
            /// the same way. Top for you asks for 15 items on its first page, the others ask for
            /// 12, and all later pages hold 12.
            /// </summary>
            private void DoSetupSources(bool bReset)
            {
                if (bReset)
                {
                    SetupOrResetSource(CONST_S_TOP_FOR_YOU_SOURCE, 15, 12,
                        DataLoadStrategy.GetTopForYouLoader(), ref _objTopForYouSource);

                    SetupOrResetSource(CONST_S_PROJECT_SOURCE, 12, 12,
                        DataLoadStrategy.GetCurrentProjectLoader(), ref _objCurrentProjectSource);

                    SetupOrResetSource(CONST_S_RECENT_SOURCE, 12, 12,
                        DataLoadStrategy.GetRecentLoader(), ref _objRecentSource);

                    SetupOrResetSource(CONST_S_FAVORITE_SOURCE, 12, 12,
                        DataLoadStrategy.GetFavoritesLoader(), ref _objFavoritesSource);
                }
                else
                {
                    SetupSource(CONST_S_TOP_FOR_YOU_SOURCE, 15, 12,
                        DataLoadStrategy.GetTopForYouLoader(), ref _objTopForYouSource);

                    SetupSource(CONST_S_PROJECT_SOURCE, 12, 12,
                        DataLoadStrategy.GetCurrentProjectLoader(), ref _objCurrentProjectSource);

                    SetupSource(CONST_S_RECENT_SOURCE, 12, 12,
                        DataLoadStrategy.GetRecentLoader(), ref _objRecentSource);

                    SetupSource(CONST_S_FAVORITE_SOURCE, 12, 12,
                        DataLoadStrategy.GetFavoritesLoader(), ref _objFavoritesSource);
                }
            }

            /// <summary>
            /// After the first call the same DoubleSource instance is kept, so references already
            /// returned by the Get methods still point at it and only its loader changes.
            /// </summary>
            private void SetupSource(string sSourceIdentifier, int iFirstPageSize, int iPageSize, IListDataLoader objLoader, ref DoubleSource objSource)
            {
                if (objSource == null)
                {
                    objSource = new DoubleSource(sSourceIdentifier, iFirstPageSize, iPageSize, objLoader);
                }
                else
                {
                    objSource.UpdateLoader(objLoader);
                }
            }

            private void SetupOrResetSource(string sSourceIdentifier, int iFirstPageSize, int iPageSize, IListDataLoader objLoader, ref DoubleSource objSource)
            {
                if (objSource == null)
                {
                    objSource = new DoubleSource(sSourceIdentifier, iFirstPageSize, iPageSize, objLoader);
                }
                else
                {
                    // Clearing before the loader swap drops the items loaded under the old
                    // strategy.
                    objSource.ClearAll();
                    objSource.UpdateLoader(objLoader);
                }
            }
        }
    }
}
