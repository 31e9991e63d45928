using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Properties;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.Utils.IOLongPaths;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// Process-wide static cache of catalog data. Most lookups fill a dictionary on the first hit
    /// and return the stored entry afterwards; misses are never stored, so a failed search runs
    /// again on every call.
    /// </summary>
    public static class ServiceCache
    {
        #region Fields/Const
        private const int CONST_I_RENDER_DEFAULT_INDEX = 0; // Index of debug viewpoint render.
        private const int CONST_I_RENDER_CACHE_TIMEOUT = 15; // No. of days viewpoint render are cached for.
        private static string CONST_S_MAIN_LOCATION_NOT_FOUND = Resources.ServiceCache_MainLocationNotFound;

        private static ObservableCollection<ViewModelLocation> _lstModelLocations = new ObservableCollection<ViewModelLocation>();

        private static ModelLocation _objMainLocation;
        /// <summary>
        /// All maps compare keys with InvariantCultureIgnoreCase, so codes and numbers that differ
        /// only in letter case share one entry.
        /// </summary>
        private static Dictionary<string, ModelAuthor> _mapMainLocationAuthorByManufacturerCodeCache = new Dictionary<string, ModelAuthor>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, ModelAuthor> _mapAuthorByManufacturerCodeCache = new Dictionary<string, ModelAuthor>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, ILIBRARY> _mapMainLocationLibraryCache = new Dictionary<string, ILIBRARY>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, ILIBRARY> _mapLibraryCache = new Dictionary<string, ILIBRARY>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, ModelLibrary> _mapMainLocationLibraryByCatalogCodeCache = new Dictionary<string, ModelLibrary>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, ModelLibrary> _mapLibraryByCatalogCodeCache = new Dictionary<string, ModelLibrary>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, ModelProduct> _mapProductByLocationAuthorLibrary = new Dictionary<string, ModelProduct>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, ModelProduct> _mapProductByLibrary = new Dictionary<string, ModelProduct>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, string> _mapProductThumbnailPath = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        private static Dictionary<string, byte[]> _mapProductDefaultThumbnail = new Dictionary<string, byte[]>(StringComparer.InvariantCultureIgnoreCase);

        private static ObservableCollection<ModelOnlineAuthor> _lstOnlineAuthors = new ObservableCollection<ModelOnlineAuthor>();

        private static Thread _objSetLastLocationThread;

        #endregion Fields/Const

        #region Functions


        /// <summary>
        /// Resets cache.
        /// </summary>               
        public static void ResetCache()
        {
            // Dispose runs before Initialize so the main location and the library and product
            // lookups are rebuilt against the newly loaded locations rather than served from the
            // old ones.
            Dispose();
            Initialize();
            // Refresh authors
            RefreshAuthors();
        }

        /// <summary>
        /// Cleans-up cache.
        /// </summary>
        internal static void Dispose()
        {
            _objMainLocation = null;
            // The thumbnail-path and default-thumbnail maps keep their entries across a reset.
            _mapMainLocationAuthorByManufacturerCodeCache.Clear();
            _mapAuthorByManufacturerCodeCache.Clear();
            _mapMainLocationLibraryByCatalogCodeCache.Clear();
            _mapLibraryByCatalogCodeCache.Clear();
            _mapMainLocationLibraryCache.Clear();
            _mapLibraryCache.Clear();
            _mapProductByLibrary.Clear();
            _mapProductByLocationAuthorLibrary.Clear();
        }

        /// <summary>
        /// Initializes the cache.
        /// </summary>
        public static void Initialize()
        {
            // Load locations
            var lstLocations = new List<ILOCATION>();
            ServiceManager.Current.LocationServices.LoadLocations(lstLocations);

            // Generate model locations
            PopulateModelLocations(lstLocations);

            // Check main location
            SetMainLocation();

            // Check selected item
            SetLastSelectionAsync();
        }

        private static void PopulateModelLocations(List<ILOCATION> lstLocations)
        {
            // Invoke on the main dispatcher thread.
            if (!ServiceMain.CheckDispatcherAccess())
            {
                // Locations is an ObservableCollection bound to the UI, so it is rebuilt on the
                // dispatcher thread; the call re-enters this method there and the current thread
                // returns without touching the list.
                ServiceMain.Invoke(new VoidDelegate(() => PopulateModelLocations(lstLocations)));
                return;
            }
            // Remove any existing.
            _lstModelLocations.Clear();
            foreach (var objLocation in lstLocations)
            {
                // Inactive locations never enter the list, so every lookup by number and the main
                // location search ignore them.
                if (objLocation.IsActive)
                {
                    _lstModelLocations.Add(new ViewModelLocation(objLocation));
                }
            }
        }

        /// <summary>
        /// Sets the main location by searching for the writable location.
        /// </summary>
        private static void SetMainLocation()
        {
            var lstResults = _lstModelLocations.Where(objLocation => !objLocation.IsReadOnly);
            // Exactly one writable location is required; zero or two or more writable locations
            // both fail, because the main location must be unambiguous.
            if (lstResults.Count() != 1)
            {
                // Logs every location with its access setting before throwing, so the log shows
                // whether no location or several locations were writable.
                ServiceLogger.LogMessage(string.Format("*** ERROR! The system was unable to find the default location (the location with read-write access). The system cannot continue without the main location. View the location list below ({0} items).", _lstModelLocations.Count));
                // Give a better warning with how many locations and writable locations so it's easier to understand why there is no main location.
                foreach (var objLocationDetail in _lstModelLocations)
                {
                    ServiceLogger.LogMessage(string.Format("    - Name: {0}, number: {1}, path: {2}, read-only: {3}", objLocationDetail.Name, objLocationDetail.Number, objLocationDetail.Path, objLocationDetail.Location.Location.Access));
                }
                // Throwing here stops Initialize before SetLastSelectionAsync, and MainLocation
                // stays null after Dispose, so later main-location searches cannot run.
                throw new Exception(CONST_S_MAIN_LOCATION_NOT_FOUND);
            }
            _objMainLocation = lstResults.First().Location;
        }

        /// <summary>
        /// Gets the last selected location from the registry. If a location
        /// is not found, then the default location is returned.
        /// </summary>
        public static ViewModelLocation GetLastSelectedLocation()
        {
            var sLastSelectLocationNumber = ServiceRegistryCommon.GetLastSelectedLocation();
            if (string.IsNullOrEmpty(sLastSelectLocationNumber))
            {
                // With no stored selection, falls back to the first writable location;
                // SetMainLocation has ensured there is exactly one when Initialize completed.
                return _lstModelLocations.Where(objLocation => !objLocation.IsReadOnly).First();
            }

            var lstLocations = _lstModelLocations.Where(objLocation => objLocation.Number.Equals(sLastSelectLocationNumber, StringComparison.InvariantCultureIgnoreCase));
            if (lstLocations.Count() == 0)
            {
                // A stored number that matches no active location yields null instead of the
                // writable location, so the caller restores no selection at all.
                return null;
            }

            var objViewLocation = lstLocations.First();
            // First returns the first match of a non-empty sequence here; the fallback is reached
            // only if that element itself is null.
            return objViewLocation ?? _lstModelLocations.Where(objLocation => !objLocation.IsReadOnly).First();
        }

        /// <summary>
        /// Gets the model location from the specified location.
        /// </summary>
        public static ModelLocation GetLocation(ILOCATION objLocation)
        {
            return GetLocation(objLocation.Number);
        }

        /// <summary>
        /// Gets the model location from the specified location number/id.
        /// </summary>
        public static ModelLocation GetLocation(string sNumber)
        {
            var objViewLocation = GetLocationViewModel(sNumber);
            if (objViewLocation != null)
            {
                return objViewLocation.Location;
            }

            return null;
        }

        /// <summary>
        /// Gets the model location from the specified location number/id.
        /// </summary>
        public static ViewModelLocation GetLocationViewModel(string sNumber)
        {
            // Returns null when no active location has this number; the comparison ignores case.
            return _lstModelLocations.FirstOrDefault(objViewLocation => objViewLocation.Number.Equals(sNumber, StringComparison.InvariantCultureIgnoreCase));
        }

        #region Last Selection

        /// <summary>
        /// Restores the last selection.
        /// </summary>
        private static void SetLastSelectionAsync()
        {
            ThreadStart objStart = new ThreadStart(SetLastSelection);
            _objSetLastLocationThread = new Thread(objStart);
            // The restore thread is created in the single-threaded apartment state.
            _objSetLastLocationThread.SetApartmentState(ApartmentState.STA);
            _objSetLastLocationThread.Start();
        }

        /// <summary>
        /// Returns True if the last selection is being set on a seperate thread. Returns False otherwise.
        /// </summary>
        public static bool IsSettingLastSelection()
        {
            // True only while the thread is in the Running state; a thread not yet started or
            // blocked in a wait reports false.
            return _objSetLastLocationThread != null && _objSetLastLocationThread.ThreadState == ThreadState.Running;
        }

        /// <summary>
        /// Wait for the last setting operation to complete. This function will block execution.
        /// Timeout will occur after 10 seconds.
        /// </summary>
        public static void WaitForLastSelection()
        {
            if (_objSetLastLocationThread != null)
            {
                // Wait for the thread (timeout after 10 seconds).
                _objSetLastLocationThread.Join(10000);
            }
        }

        /// <summary>
        /// Walks the saved tree path from the registry level by level: location, then either a
        /// shared folder chain with an optional smart search, or author, library, classification
        /// chain, product and graphic. Each missing or empty step stops the walk, leaving the
        /// levels already reached selected and expanded.
        /// </summary>
        private static void SetLastSelection()
        {
            try
            {
                // Restore the last item that the user was on.
                ViewModelLocation objViewLocation = GetLastSelectedLocation();
                if (objViewLocation == null)
                {
                    return;
                }
                objViewLocation.IsSelected = true;
                objViewLocation.IsExpanded = true;
                var sLastSelectSharedFolder = ServiceRegistryCommon.GetLastSelectedSharedFolder();
                if (!string.IsNullOrEmpty(sLastSelectSharedFolder))
                {
                    var objSharedFolder = objViewLocation.Location.Manager.SharedFolderServices.GetSharedFolder(sLastSelectSharedFolder);
                    if (objSharedFolder != null)
                    {
                        // Sorted list of shared folders (top-level first).
                        var lstSharedFolders = new List<ISharedFolder> { objSharedFolder };
                        // The list is built leaf first and then each ancestor, so the last entry
                        // is the top-level folder; the loop below walks it backwards to expand
                        // from the root down.
                        while (objSharedFolder.Parent != null)
                        {
                            objSharedFolder = objSharedFolder.Parent;
                            lstSharedFolders.Add(objSharedFolder);
                        }
                        var objRootSharedFolderViewModel = objViewLocation.Children.FirstOrDefault(objItem => objItem is ViewModelRootSharedFolder) as ViewModelRootSharedFolder;
                        // Assumes the location has a root shared folder node; with none, this
                        // dereferences null and the surrounding catch logs the exception.
                        objRootSharedFolderViewModel.IsExpanded = true;
                        ViewModelSharedFolder objParent = null;
                        ObservableCollection<TreeViewItemViewModel> lstChildren = objRootSharedFolderViewModel.Children;
                        for (int iSharedFolder = (lstSharedFolders.Count - 1); iSharedFolder >= 0; iSharedFolder--)
                        {
                            var objSharedFolderDisplay = lstSharedFolders[iSharedFolder];
                            var lstResults = lstChildren.Where(objItem => objItem is ViewModelSharedFolder && (objItem as ViewModelSharedFolder).Number.Equals(objSharedFolderDisplay.Number, StringComparison.InvariantCultureIgnoreCase));
                            if (lstResults.Count() <= 0)
                            {
                                // A folder missing from the tree stops the descent; objParent
                                // keeps the deepest folder found so far, and that folder is the
                                // one selected.
                                break;
                            }
                            // Found!   
                            objParent = lstResults.First() as ViewModelSharedFolder;
                            objParent.IsExpanded = true;
                            lstChildren = objParent.Children;
                        }
                        if (objParent != null)
                        {
                            objParent.IsSelected = true;
                            var sLastSelectSharedSmartSearch = ServiceRegistryCommon.GetLastSelectedSharedSmartSearch();
                            if (!string.IsNullOrEmpty(sLastSelectSharedSmartSearch))
                            {
                                var lstSSResults = objParent.Children.Where(objItem => objItem is ViewModelSharedSmartSearch && (objItem as ViewModelSharedSmartSearch).Number.Equals(sLastSelectSharedSmartSearch, StringComparison.InvariantCultureIgnoreCase));
                                if (lstSSResults.Count() != 0)
                                {
                                    ViewModelSharedSmartSearch viewModelSmartSearch = lstSSResults.First() as ViewModelSharedSmartSearch;
                                    viewModelSmartSearch.IsSelected = true;
                                    viewModelSmartSearch.IsExpanded = true;
                                }
                            }
                            // Once a shared folder is selected, the author and library path is not
                            // restored, so only one branch of the tree ends up selected.
                            return;
                        }
                    }
                }

                var sLastSelectAuthorNumber = ServiceRegistryCommon.GetLastSelectedAuthor();
                if (string.IsNullOrEmpty(sLastSelectAuthorNumber))
                {
                    return;
                }

                var lstAuthors = objViewLocation.Children.Where(objAuthor => objAuthor is ViewModelAuthor && (objAuthor as ViewModelAuthor).Number.Equals(sLastSelectAuthorNumber, StringComparison.InvariantCultureIgnoreCase));
                if (lstAuthors.Count() == 0)
                {
                    return;
                }

                var objViewAuthor = lstAuthors.First() as ViewModelAuthor;
                objViewAuthor.IsSelected = true;
                objViewAuthor.IsExpanded = true;
                var sLastSelectLibraryNumber = ServiceRegistryCommon.GetLastSelectedLibrary();
                if (string.IsNullOrEmpty(sLastSelectLibraryNumber))
                {
                    return;
                }

                // Casts every child of the author to ViewModelLibrary; a child of another type
                // gives null and the Number access throws, ending the restore in the catch.
                var lstLibraries = objViewAuthor.Children.Where(objLibrary => (objLibrary as ViewModelLibrary).Number.Equals(sLastSelectLibraryNumber, StringComparison.InvariantCultureIgnoreCase));
                if (lstLibraries.Count() == 0)
                {
                    return;
                }

                var objViewLibrary = lstLibraries.First() as ViewModelLibrary;
                objViewLibrary.IsSelected = true;
                objViewLibrary.IsExpanded = true;
                var sLastSelectClassification = ServiceRegistryCommon.GetLastSelectedProductClassification();
                if (string.IsNullOrEmpty(sLastSelectClassification))
                {
                    return;
                }

                // Find the classification.
                var objClassification = objViewLocation.Location.Manager.ProductServices.GetClassification(sLastSelectClassification, objViewLibrary.Library.Library);
                if (objClassification == null)
                {
                    return;
                }
                // Sorted list of classifications (top-level first).
                var lstClassifications = new List<IPRODUCT_CLASSIFICATION> { objClassification };
                // Same leaf-to-root collection as for shared folders: index 0 is the saved
                // classification and the last index is the top-level one.
                while (objClassification.Parent != null)
                {
                    objClassification = objClassification.Parent;
                    lstClassifications.Add(objClassification);
                }

                // Find the selected classification.
                ViewModelProductClassification objClassificationParent = null;
                ObservableCollection<TreeViewItemViewModel> lstChildren2 = objViewLibrary.Children;
                for (int iClassificaiton = (lstClassifications.Count - 1); iClassificaiton >= 0; iClassificaiton--)
                {
                    var objClassificationDisplay = lstClassifications[iClassificaiton];
                    var lstClassificationResults = lstChildren2.Where(objItem => (objItem as ViewModelProductClassification).Number.Equals(objClassificationDisplay.Number, StringComparison.InvariantCultureIgnoreCase));
                    if (lstClassificationResults.Count() <= 0)
                    {
                        // Stops at the first missing level and selects the deepest classification
                        // that was found.
                        break;
                    }
                    // Found!   
                    objClassificationParent = lstClassificationResults.First() as ViewModelProductClassification;
                    objClassificationParent.IsExpanded = true;
                    lstChildren2 = objClassificationParent.Children;
                }

                if (objClassificationParent == null)
                {
                    return;
                }
                objClassificationParent.IsSelected = true;
                var sLastSelectProductPartNumber = ServiceRegistryCommon.GetLastSelectedProductPartNumber();
                if (string.IsNullOrEmpty(sLastSelectProductPartNumber))
                {
                    return;
                }

                // Find the product.
                var lstProducts = objClassificationParent.Products.Where(objProduct => objProduct.PartNumber.Equals(sLastSelectProductPartNumber, StringComparison.InvariantCultureIgnoreCase));
                if (lstProducts.Count() == 0)
                {
                    return;
                }
                var objProductFind = lstProducts.First();
                if (objProductFind == null)
                {
                    return;
                }

                // Choose a graphic.
                var sLastGraphicSelected = ServiceRegistryCommon.GetLastSelectedProductGraphic();
                if (string.IsNullOrEmpty(sLastGraphicSelected))
                {
                    return;
                }
                var objGraphicFind = objProductFind.GetGraphicByFilename(sLastGraphicSelected);
                if (objGraphicFind == null)
                {
                    return;
                }
                objGraphicFind.IsSelected = true;
            }
            catch (Exception e)
            {
                // Any failure during the restore is only logged, so a broken stored selection
                // never reaches the caller.
                ServiceLogger.LogMessage("*** UNEXPECTED ERROR trying to restore the last selection. See details below.");
                ServiceLogger.LogError(e);
            }
        }
        #endregion Last Selection

        #endregion Functions

        #region Properties
        /// <summary>
        /// Gets the list of available locations.
        /// </summary>
        public static ObservableCollection<ViewModelLocation> Locations
        {
            get { return _lstModelLocations; }
        }


        /// <summary>
        /// Gets the main location.
        /// </summary>
        public static ModelLocation MainLocation
        {
            get
            {
                return _objMainLocation;
            }
        }
        #endregion Properties

        #region Search Common

        /// <summary>
        /// Finds an author by the manufacturer code in all locations 
        /// (it will be easier if you check the main locaation first using the function SearchAuthorByManufacturerCodeInMainLocation).
        /// Returns the first match found.
        /// </summary>
        public static ModelAuthor SearchAuthorByManufacturerCodeInAllLocations(string sManufacturerCode)
        {
            // Check if it has been previously cached.
            if (_mapAuthorByManufacturerCodeCache.ContainsKey(sManufacturerCode))
            {
                // The all-locations cache is checked first and holds results from both the
                // main-location search and the full scan below.
                return _mapAuthorByManufacturerCodeCache[sManufacturerCode];
            }
            ModelAuthor objAuthor = SearchAuthorByManufacturerCodeInMainLocation(sManufacturerCode);
            if (objAuthor == null)
            {
                // This is really bad since this function is supposed to call the 'faster' search of just the main location.
                // No matter, just run thru the system, find the author and cache it for next time.
                foreach (var objViewLocation in Locations)
                {
                    var lstResults = objViewLocation.Location.Authors.Where(objModelAuthor => objModelAuthor.ManufacturerCode.Equals(sManufacturerCode, StringComparison.InvariantCultureIgnoreCase));
                    if (lstResults.Count() <= 0)
                    {
                        continue;
                    }
                    objAuthor = lstResults.First();
                    if (objAuthor != null)
                        break;
                }
                if (objAuthor == null)
                {
                    return null;
                }
            }
            // Writes the result to the all-locations cache even when it came from the
            // main-location search, which has already cached it in its own map.
            _mapAuthorByManufacturerCodeCache[sManufacturerCode] = objAuthor;
            return objAuthor;
        }

        /// <summary>
        /// Finds an author by the manufacturer code in the main location.
        /// Returns the first match found.
        /// </summary>
        public static ModelAuthor SearchAuthorByManufacturerCodeInMainLocation(string sManufacturerCode)
        {
            // Check if it has been previously cached.
            if (_mapMainLocationAuthorByManufacturerCodeCache.ContainsKey(sManufacturerCode))
            {
                return _mapMainLocationAuthorByManufacturerCodeCache[sManufacturerCode];
            }
            // Requires MainLocation to be set; after Dispose or a failed Initialize it is null and
            // this throws.
            var lstResults = MainLocation.Authors.Where(objModelAuthor => objModelAuthor.ManufacturerCode.Equals(sManufacturerCode, StringComparison.InvariantCultureIgnoreCase));
            if (lstResults.Count() == 0)
            {
                return null;
            }
            // Several authors may share a manufacturer code; the first one in the location's
            // author order wins and is cached.
            var objAuthor = lstResults.First(); // Return first result since it's likely there could more than 1).
            if (objAuthor == null)
            {
                return null;
            }
            _mapMainLocationAuthorByManufacturerCodeCache[sManufacturerCode] = objAuthor;
            return objAuthor;
        }

        /// <summary>
        /// Fills the library data.
        /// </summary>
        public static void FillAuthorLibraryData(PELRIMEXProject objProject)
        {
            foreach (var item in objProject.Products)
            {
                FillAuthorLibraryData(item);
            }
        }

        /// <summary>
        /// Fills the library data.
        /// </summary>
        public static void FillAuthorLibraryData(PELRIMEXProduct objProduct)
        {
            // No need to fill if the project has all the information.
            ILIBRARY objLibrary = null;
            // Fills only when the product names a library but the name is empty; the author name
            // is copied from the same library. It assumes objProduct.Author is not null whenever
            // the found library has an author.
            if (objProduct.Library != null && string.IsNullOrEmpty(objProduct.Library.Name))
            {
                objLibrary = SearchLibraryInAllLocations(objProduct.Library.Id);
                if (objLibrary != null)
                {
                    objProduct.Library.Name = objLibrary.Name;
                    if (objLibrary.Author != null)
                    {
                        objProduct.Author.Name = objLibrary.Author.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the library in all available locations by the library number.
        /// Returns the first match found.
        /// </summary>
        public static ILIBRARY SearchLibraryInAllLocations(string sLibraryNumber)
        {
            // Check if it has been previously cached.
            if (_mapLibraryCache.ContainsKey(sLibraryNumber))
            {
                return _mapLibraryCache[sLibraryNumber];
            }
            ILIBRARY objLibrary = SearchLibraryInMainLocation(sLibraryNumber);
            if (objLibrary == null)
            {
                // Locations that are not available are skipped; the main location was already
                // searched above and is searched again here if it is available.
                foreach (var objViewLocation in Locations.Where(objLoc => objLoc.IsAvailable))
                {
                    objLibrary = objViewLocation.Location.Manager.LibraryServices.SearchLibrary(sLibraryNumber);
                    if (objLibrary != null)
                    {
                        break;
                    }
                }
                if (objLibrary == null)
                {
                    return null;
                }
            }
            // Caches under the library number in the all-locations map; the main-location map is
            // filled separately by SearchLibraryInMainLocation.
            _mapLibraryCache[sLibraryNumber] = objLibrary;
            return objLibrary;
        }

        /// <summary>
        /// Finds the library in the main location by the library number.
        /// </summary>
        public static ILIBRARY SearchLibraryInMainLocation(string sLibraryNumber)
        {
            // Check if it has been previously cached.
            if (_mapMainLocationLibraryCache.ContainsKey(sLibraryNumber))
            {
                return _mapMainLocationLibraryCache[sLibraryNumber];
            }
            // First check the library to see if it already belongs to the main location.
            var objLibrary = MainLocation.Manager.LibraryServices.SearchLibrary(sLibraryNumber);
            if (objLibrary == null)
            {
                return null;
            }
            _mapMainLocationLibraryCache[sLibraryNumber] = objLibrary;
            return objLibrary;
        }

        /// <summary>
        /// Finds the library model in all available locations by the manufacturer code and catalog code.
        /// Returns the first match found.
        /// </summary>
        public static ModelLibrary SearchLibraryByCatalogCodeInAllLocations(string sManufacturerCode, string sCatalogCode)
        {
            // The key joins the two codes with a hyphen, e.g. "AB" and "C1" give "AB-C1". Codes
            // that contain hyphens can produce the same key, e.g. "A-B"+"C" and "A"+"B-C" both
            // give "A-B-C".
            string sCode = GetManufacturerAndCatalogCodeKey(sManufacturerCode, sCatalogCode);
            // Check if it has been previously cached.
            if (_mapLibraryByCatalogCodeCache.ContainsKey(sCode))
            {
                return _mapLibraryByCatalogCodeCache[sCode];
            }
            ModelLibrary objLibrary = SearchLibraryByCatalogCodeInMainLocation(sManufacturerCode, sCatalogCode);
            if (objLibrary == null)
            {
                // The fallback searches only the first author found for this manufacturer code; a
                // library under a second author with the same code is not found.
                var objAuthor = SearchAuthorByManufacturerCodeInAllLocations(sManufacturerCode);
                if (objAuthor == null)
                {
                    return null;
                }
                var lstResults = objAuthor.Libraries.Where(objModelLibrary => objModelLibrary.CatalogCode.Equals(sCatalogCode, StringComparison.InvariantCultureIgnoreCase));
                if (lstResults.Count() == 0)
                {
                    return null;
                }
                objLibrary = lstResults.First();
                if (objLibrary == null)
                {
                    return null;
                }
            }
            _mapLibraryByCatalogCodeCache[sCode] = objLibrary;
            return objLibrary;
        }

        /// <summary>
        /// Finds the library model in the main location by the manufacturer code and catalog code.
        /// Returns the first match found.
        /// </summary>
        public static ModelLibrary SearchLibraryByCatalogCodeInMainLocation(string sManufacturerCode, string sCatalogCode)
        {
            string sCode = GetManufacturerAndCatalogCodeKey(sManufacturerCode, sCatalogCode);
            // Check if it has been previously cached.
            if (_mapMainLocationLibraryByCatalogCodeCache.ContainsKey(sCode))
            {
                return _mapMainLocationLibraryByCatalogCodeCache[sCode];
            }
            var objAuthor = SearchAuthorByManufacturerCodeInMainLocation(sManufacturerCode);
            if (objAuthor == null)
            {
                return null;
            }
            var lstResults = objAuthor.Libraries.Where(objModelLibrary => objModelLibrary.CatalogCode.Equals(sCatalogCode, StringComparison.InvariantCultureIgnoreCase));
            if (lstResults.Count() == 0)
            {
                return null;
            }
            var objLibrary = lstResults.First();
            if (objLibrary == null)
            {
                return null;
            }
            _mapMainLocationLibraryByCatalogCodeCache[sCode] = objLibrary;
            return objLibrary;
        }

        private static string GetManufacturerAndCatalogCodeKey(string sManufacturerCode, string sCatalogCode)
        {
            return string.Format("{0}-{1}", sManufacturerCode, sCatalogCode);
        }

        /// <summary>
        /// Gets the product model from the specified product.
        /// </summary>
        public static ModelProduct GetProduct(IPRODUCT objProduct)
        {
            // Builds a new, uncached ModelProduct on every call; the author is not resolved, so
            // callers needing author context must look it up separately.
            var objModelLocation = GetLocation(objProduct.Library.Location.Number);
            // USE CAREFULLY -> Should pass the author number as well but it's heavy to memory. Only used for limited operations. Search the author in the context for correct result.
            return new ModelProduct(objModelLocation, objProduct);
        }

        /// <summary>
        /// Gets the product model from the specified product.
        /// </summary>
        public static ModelProduct GetProduct(PELRIMEXProduct objPelrimexProduct)
        {
            // Forwards to the library-and-part overload, which uses an empty author number in its
            // key.
            return SearchProduct(objPelrimexProduct.LibraryNumber, objPelrimexProduct.Id);
        }

        /// <summary>
        /// Finds the model from the specified location, author and library number.
        /// Useful for confirming that a library is being accessed within a specific author model.
        /// </summary>   
        public static ModelProduct SearchProduct(string sLocationNumber, string sAuthorNumber, string sLibraryNumber, string sProductPartNumber)
        {
            // The four parts are joined with hyphens, e.g. "1", "2", "3", "P" give "1-2-3-P"; the
            // same hyphen ambiguity applies when a part contains a hyphen.
            string sKey = string.Format("{0}-{1}-{2}-{3}", sLocationNumber, sAuthorNumber, sLibraryNumber, sProductPartNumber);
            // Check if it has been previously cached.
            if (_mapProductByLocationAuthorLibrary.ContainsKey(sKey))
            {
                return _mapProductByLocationAuthorLibrary[sKey];
            }
            var objModelLocation = GetLocation(sLocationNumber);
            if (objModelLocation == null)
            {
                return null;
            }
            var objAuthor = objModelLocation.GetAuthor(sAuthorNumber);
            if (objAuthor == null)
            {
                return null;
            }
            var objLibrary = objAuthor.GetLibrary(sLibraryNumber);
            if (objLibrary == null)
            {
                return null;
            }
            // The product is resolved through the location found by number, and the library must
            // belong to the given author, so a library outside that author yields null.
            var objProduct = objModelLocation.Manager.ProductServices.GetProduct(sProductPartNumber, objLibrary.Library);
            if (objProduct == null)
            {
                return null;
            }
            ModelProduct objModelProduct = new ModelProduct(objModelLocation, objProduct);
            _mapProductByLocationAuthorLibrary[sKey] = objModelProduct;
            return objModelProduct;
        }

        /// <summary>
        /// Finds the model from the specified author and library number.
        /// </summary>
        public static ModelProduct SearchProduct(string sAuthorNumber, string sLibraryNumber, string sProductPartNumber)
        {
            // Parts are concatenated with no separator, so e.g. "1"+"23" and "12"+"3" share a key.
            // The author number only changes the key, not the search, and the two-argument
            // overload passes an empty author.
            string sKey = sAuthorNumber + sLibraryNumber + sProductPartNumber;
            // Check if it's cached.
            if (_mapProductByLibrary.ContainsKey(sKey))
            {
                return _mapProductByLibrary[sKey];
            }
            ILIBRARY objLibrary = ServiceCache.SearchLibraryInAllLocations(sLibraryNumber);
            if (objLibrary == null)
            {
                return null;
            }
            // Assumes the library's location is in the active location list; if GetLocation
            // returns null, the next line throws.
            var objLocation = GetLocation(objLibrary.Location);
            var objProduct = objLocation.Manager.ProductServices.GetProduct(sProductPartNumber, objLibrary);
            if (objProduct == null)
            {
                return null;
            }
            var objModelProduct = new ModelProduct(objLocation, objProduct);
            _mapProductByLibrary[sKey] = objModelProduct;
            return objModelProduct;
        }

        /// <summary>
        /// Finds the model from the specified library number only.
        /// </summary>
        public static ModelProduct SearchProduct(string sLibraryNumber, string sProductPartNumber)
        {
            return SearchProduct(string.Empty, sLibraryNumber, sProductPartNumber);
        }

        /// <summary>
        /// Finds the model from the specified product number only.
        /// </summary>
        public static ModelProduct SearchProduct(string sProductPartNumber)
        {
            // Searches cached products first; the match found first is returned, and which one
            // depends on dictionary order when several products in different libraries share a
            // part number.
            var lstSavedModelProducts = _mapProductByLibrary.Values.Where(objItem => objItem.PartNumber.Equals(sProductPartNumber, StringComparison.InvariantCultureIgnoreCase));
            if (lstSavedModelProducts.Count() > 0)
            {
                return lstSavedModelProducts.First();
            }

            lstSavedModelProducts = _mapProductByLocationAuthorLibrary.Values.Where(objItem => objItem.PartNumber.Equals(sProductPartNumber, StringComparison.InvariantCultureIgnoreCase));
            if (lstSavedModelProducts.Count() > 0)
            {
                return lstSavedModelProducts.First();
            }

            foreach (var objViewLocation in Locations)
            {
                foreach (var objModelAuthor in objViewLocation.Location.Authors)
                {
                    foreach (var objModelLibrary in objModelAuthor.Libraries)
                    {
                        var objProduct = objViewLocation.Location.Manager.ProductServices.GetProduct(sProductPartNumber, objModelLibrary.Library);
                        if (objProduct != null)
                        {
                            var objModelProduct = new ModelProduct(objViewLocation.Location, objProduct);
                            // Stored under library number plus part number, the same key the
                            // two-argument SearchProduct builds with an empty author, so that
                            // overload later hits this entry.
                            string sSaveKey = objModelLibrary.Number + sProductPartNumber;
                            _mapProductByLibrary[sSaveKey] = objModelProduct;
                            return objModelProduct;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets all the products of the given library across all locations.
        /// </summary>
        public static void GetAllProductsLibary(string sLibraryNumber, ref List<IPRODUCT> lstProducts)
        {
            var objLibrary = ServiceCache.SearchLibraryInAllLocations(sLibraryNumber);
            if (objLibrary == null)
            {
                return;
            }
            var objLocation = GetLocation(objLibrary.Location);
            // Appends to the caller's list; nothing is added when the library is not found.
            objLocation.Manager.ProductServices.LoadAllProducts(lstProducts, objLibrary);
        }
        #endregion Search Common

        #region Product Commmon

        /// <summary>
        /// Checks that a graphic file is available.
        /// </summary>
        public static bool CheckGraphicFilename(AModelProductGraphic objGraphic)
        {
            if (objGraphic == null)
            {
                return false;
            }
            var sFilename = GetFullFilenameForGraphic(objGraphic);
            // A null or empty path, or a file that does not exist, both count as unavailable.
            return (!string.IsNullOrEmpty(sFilename)) && ZlpIOHelper.FileExists(sFilename);
        }

        /// <summary>
        /// Gets or downloads the specified graphic and returns its path.
        /// </summary>
        public static string GetFullFilenameForGraphic(AModelProductGraphic objGraphic)
        {
            // Assumes objGraphic is not null; the null check is in the overload called next.
            IPRODUCT_GRAPHIC objProductGraphic = objGraphic.GetAssociatedGraphic();
            return GetFullFilenameForGraphic(objGraphic, objProductGraphic);
        }

        /// <summary>
        /// Gets or downloads the specified graphic and returns its path.
        /// </summary>
        public static string GetFullFilenameForGraphic(AModelProductGraphic objGraphic, IPRODUCT_GRAPHIC objProductGraphic)
        {
            if (objGraphic == null)
            {
                return null;
            }
            try
            {
                // The second argument of ProductDownloader is passed as true; any failure while
                // resolving or downloading is logged and turned into a null path.
                var objDownload = new ProductDownloader(objProductGraphic, true);
                return objGraphic.ProductOwner.Location.Manager.ProductServices.GetGraphicFileFullPath(objProductGraphic, objDownload);
            }
            catch (Exception e)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to get the filename or download the graphic {0} ({1}). See details below.", objGraphic.FilenameDisplay, objGraphic.GraphicType));
                ServiceLogger.LogError(e);
                return null;
            }
        }
        #endregion Product Common

        #region Thumbnail Handling
        private static string GetThumbnailKey(IPRODUCT objProduct)
        {
            // The key joins author, library and part number with underscores, e.g. "1", "2", "P"
            // give "1_2_P"; it matches the string overload below, so both overload sets share one
            // entry per product.
            return string.Format("{0}_{1}_{2}", objProduct.Library.Author.Number, objProduct.Library.Number, objProduct.PartNumber);
        }

        /// <summary>
        /// Returns True if the specified product has a default thumbnail.
        /// </summary>
        public static bool HasDefaultThumbnail(IPRODUCT objProduct)
        {
            var sKey = GetThumbnailKey(objProduct);
            // A stored null counts as no thumbnail, so UpdateDefaultThumbnail with null clears the
            // entry for readers without removing the key.
            return _mapProductDefaultThumbnail.ContainsKey(sKey) && _mapProductDefaultThumbnail[sKey] != null;
        }

        /// <summary>
        /// Gets the thumbnail source for the specified product. This is solely for memory storage.
        /// </summary>
        public static byte[] GetDefaultThumbnail(IPRODUCT objProduct)
        {
            if (!HasDefaultThumbnail(objProduct))
            {
                return null;
            }
            var sKey = GetThumbnailKey(objProduct);
            return _mapProductDefaultThumbnail[sKey];
        }

        /// <summary>
        /// Updates or adds (for the first time) the thumbnail memory for the given product.
        /// </summary>
        public static void UpdateDefaultThumbnail(IPRODUCT objProduct, byte[] arrThumbnail)
        {
            var sKey = GetThumbnailKey(objProduct);
            _mapProductDefaultThumbnail[sKey] = arrThumbnail;
        }

        private static string GetThumbnailKey(string sAuthorNumber, string sLibraryNumber, string sNumber)
        {
            return string.Format("{0}_{1}_{2}", sAuthorNumber, sLibraryNumber, sNumber);
        }

        /// <summary>
        /// Returns True if the specified product has a default thumbnail.
        /// </summary>
        public static bool HasDefaultThumbnail(string sAuthorNumber, string sLibraryNumber, string sNumber)
        {
            var sKey = GetThumbnailKey(sAuthorNumber, sLibraryNumber, sNumber);
            return _mapProductDefaultThumbnail.ContainsKey(sKey) && _mapProductDefaultThumbnail[sKey] != null;
        }

        /// <summary>
        /// Gets the thumbnail source for the specified product. This is solely for memory storage.
        /// </summary>
        public static byte[] GetDefaultThumbnail(string sAuthorNumber, string sLibraryNumber, string sNumber)
        {
            if (!HasDefaultThumbnail(sAuthorNumber, sLibraryNumber, sNumber))
            {
                return null;
            }
            var sKey = GetThumbnailKey(sAuthorNumber, sLibraryNumber, sNumber);
            return _mapProductDefaultThumbnail[sKey];
        }

        /// <summary>
        /// Updates or adds (for the first time) the thumbnail memory for the given product.
        /// </summary>
        public static void UpdateDefaultThumbnail(string sAuthorNumber, string sLibraryNumber, string sNumber, byte[] arrThumbnail)
        {
            var sKey = GetThumbnailKey(sAuthorNumber, sLibraryNumber, sNumber);
            _mapProductDefaultThumbnail[sKey] = arrThumbnail;
        }

        #region Product Render

        /// <summary>
        /// Returns the last updated render list.
        /// </summary>
        public static List<string> GetGraphicThumbnailCacheList(string sLibraryNumber, string sPartNumber, string sOptionsPartNumber)
        {
            var objModelProduct = SearchProduct(sLibraryNumber, sPartNumber);
            if (objModelProduct == null)
            {
                return null;
            }
            // Characters that are invalid in a file name or a path are stripped from the options
            // number so it can be used in the render file name. SetGraphicThumbnailCacheList
            // strips them the same way, so reader and writer build matching names.
            string sInvalidChars = new string(System.IO.Path.GetInvalidFileNameChars()) + new string(System.IO.Path.GetInvalidPathChars());
            System.Text.RegularExpressions.Regex regexSearch = new System.Text.RegularExpressions.Regex(string.Format("[{0}]", System.Text.RegularExpressions.Regex.Escape(sInvalidChars)));
            sOptionsPartNumber = regexSearch.Replace(sOptionsPartNumber, "");

            var sRenderRootFolder = ProductServices.GetGraphicRenderRootFolder(objModelProduct.Author.Number, objModelProduct.Library.Number);
            ZlpDirectoryInfo objDirectory = new ZlpDirectoryInfo(sRenderRootFolder);
            if (!objDirectory.Exists)
            {
                return null;
            }
            // GW_608_B_10G1(valve_wattbouwverticaal_ml)_0.png
            // PartNumber_OptionsPartNumber_RenderNo.png
            var sRenderSearchQuery = string.Format("{0}_{1}_*.png", sPartNumber, sOptionsPartNumber);
            // Check for cache on file.
            var arrFile = objDirectory.GetFiles(sRenderSearchQuery, System.IO.SearchOption.AllDirectories);
            if (arrFile == null || arrFile.Length == 0)
            {
                return null;
            }
            // Check caching date.
            foreach (var objFile in arrFile)
            {
                TimeSpan objTimeSpan = DateTime.Now - objFile.CreationTime;
                // TimeSpan.Days counts whole days only, so a file expires once it is 16 or more
                // full days old. One expired file rejects the whole set, so every render is
                // produced again.
                if (objTimeSpan.Days > CONST_I_RENDER_CACHE_TIMEOUT) // Timeout after 15 days.
                {
                    // Expired.
                    return null;
                }
            }

            var lstRenderPaths = new List<string>();
            // The order of the returned paths follows GetFiles, not the render index in the file
            // names.
            arrFile.ToList().ForEach(objFile => lstRenderPaths.Add(objFile.FullName));
            return lstRenderPaths;
        }

        /// <summary>
        /// Saves the render list to cache.
        /// </summary>
        public static void SetGraphicThumbnailCacheList(string sLibraryNumber, string sPartNumber, string sOptionsPartNumber, List<byte[]> lstRenders)
        {
            var objModelProduct = SearchProduct(sLibraryNumber, sPartNumber);
            if (objModelProduct == null)
            {
                return;
            }
            string sInvalidChars = new string(System.IO.Path.GetInvalidFileNameChars()) + new string(System.IO.Path.GetInvalidPathChars());
            System.Text.RegularExpressions.Regex regexSearch = new System.Text.RegularExpressions.Regex(string.Format("[{0}]", System.Text.RegularExpressions.Regex.Escape(sInvalidChars)));
            sOptionsPartNumber = regexSearch.Replace(sOptionsPartNumber, "");

            var sRenderRootFolder = ProductServices.GetGraphicRenderRootFolder(objModelProduct.Author.Number, objModelProduct.Library.Number);
            if (!ZlpIOHelper.DirectoryExists(sRenderRootFolder))
            {
                ZlpIOHelper.CreateDirectory(sRenderRootFolder);
            }
            for (int iRender = 0; iRender < lstRenders.Count; iRender++)
            {
                byte[] arrRender = lstRenders[iRender];
                // Files are named part_options_index.png with the index from 0; an existing file
                // with the same name is overwritten and its creation time is set to now, which the
                // expiry check above relies on.
                var sPath = ZlpPathHelper.Combine(sRenderRootFolder, string.Format("{0}_{1}_{2}.png", sPartNumber, sOptionsPartNumber, iRender));
                try
                {
                    System.IO.File.WriteAllBytes(sPath, arrRender);
                    System.IO.File.SetCreationTime(sPath, DateTime.Now);
                    // Both thumbnail keys are overwritten on every iteration, so after the loop
                    // they point at the last render written, not at index 0.
                    var sKey = string.Format("{0}{1}", sLibraryNumber, sPartNumber);
                    _mapProductThumbnailPath[sKey] = sPath;
                    sKey = string.Format("{0}{1}{2}", sLibraryNumber, sPartNumber, sOptionsPartNumber);
                    _mapProductThumbnailPath[sKey] = sPath;
                }
                catch (Exception ex)
                {
                    // A failed write is logged and the loop goes on with the next render, so the
                    // cache may hold only some of the renders.
                    ServiceLogger.LogMessage(string.Format("**** ERROR trying to save the render result to the render cache {0}. See details below.", sRenderRootFolder));
                    ServiceLogger.LogError(ex);
                }
            }
        }
        #endregion Product Render

        /// <summary>
        /// Gets the graphic thumbnail path for the given options. This cover only options as well and is the preferred/priority choice as an option
        /// is likely to more correct the the general search.
        /// </summary>
        /// <param name="sSelectedOptionsNumber">Format must be of IOption.PartNumer format like: !!!$E_$K_$P_$X_$U.</param>
        public static string GetGraphicThumbnailPath(string sLibraryNumber, string sPartNumber, string sSelectedOptionsNumber)
        {
            // The key concatenates library, part and options numbers with no separator; the raw
            // options number is used here, while the file search strips invalid characters.
            var sKey = string.Format("{0}{1}{2}", sLibraryNumber, sPartNumber, sSelectedOptionsNumber);
            // Check if it's cached.
            if (_mapProductThumbnailPath.ContainsKey(sKey))
            {
                return _mapProductThumbnailPath[sKey];
            }
            // If we don't have one, let's search for one that is cached in one of the products cache path.
            var lstRenderCache = ServiceCache.GetGraphicThumbnailCacheList(sLibraryNumber, sPartNumber, sSelectedOptionsNumber);
            string sOut = string.Empty;
            if (lstRenderCache == null || lstRenderCache.Count == 0)
            {
                // At this point, we don't have the render cache at all but it can still be generated internally!?
                sOut = GetGraphicThumbnailPath(sLibraryNumber, sPartNumber);
            }
            else
            {
                // First item is reserved for the thumbnail. For now... I don't like constant attributes in code like this.
                sOut = lstRenderCache[CONST_I_RENDER_DEFAULT_INDEX];
            }
            // An empty or null result is cached as well, so later calls for these options return
            // it without checking the disk again.
            _mapProductThumbnailPath[sKey] = sOut;
            return sOut;
        }

        /// <summary>
        /// Gets the graphic thumbnail path for the given product (no options).
        /// </summary>
        public static string GetGraphicThumbnailPath(string sLibraryNumber, string sPartNumber)
        {
            var sKey = string.Format("{0}{1}", sLibraryNumber, sPartNumber);
            // Check if it's cached.
            if (_mapProductThumbnailPath.ContainsKey(sKey))
            {
                return _mapProductThumbnailPath[sKey];
            }
            var objProduct = ServiceCache.SearchProduct(sLibraryNumber, sPartNumber);
            if (objProduct == null)
            {
                return null;
            }
            // Refreshes the product thumbnail before its path is read and cached; a missing
            // product is not cached and is searched again next time.
            objProduct.RefreshThumbnail();
            _mapProductThumbnailPath[sKey] = objProduct.ThumbnailPath;
            return objProduct.ThumbnailPath;
        }
        #endregion Thumbnail Handling

        #region Finish Number Handling

        /// <summary>
        /// Returns the internal finish number from the given display value.
        /// </summary>
        public static string GetFinishNumber(string sLibraryNumber, string sProductPartNumber, int iPosition, string sFinishDisplayNumber)
        {
            string[] arrNumbers = GetFinishAndPropertyNumber(sLibraryNumber, sProductPartNumber, iPosition, sFinishDisplayNumber, null);
            if (arrNumbers != null && arrNumbers.Length >= 1)
            {
                // Returns only the finish number; string.Empty stands for any failure to resolve
                // it.
                return arrNumbers[0];
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns the internal finish number and the finish property number from the given display value.
        /// </summary>
        public static string[] GetFinishAndPropertyNumber(string sLibraryNumber, string sProductPartNumber, int iPosition, string sFinishDisplayNumber, string sFinishPropertyDisplayNumber)
        {
            var objModelProduct = SearchProduct(sLibraryNumber, sProductPartNumber);
            if (objModelProduct == null)
            {
                return null;
            }
            var objRule = objModelProduct.Rule;
            if (objRule == null)
            {
                // Still, could not find the option.
                return null;
            }
            // Check position first.
            if (iPosition >= objRule.Groups.Count)
            {
                return null;
            }
            var lstOptions = objRule.Groups[iPosition].Options.Where(objIOption => objIOption.DisplayNumber.Equals(sFinishDisplayNumber, StringComparison.InvariantCultureIgnoreCase));
            if (lstOptions == null || lstOptions.Count() == 0)
            {
                return null;
            }
            foreach (var objIOption in lstOptions)
            {
                // Number is serial, diplay number is not. Because the KBK_WW change did not come with a change of the display number, it is more reliable to look at the actual number.
                var objIOptionGroup = objIOption.SubGroup;
                if (objIOptionGroup != null)
                {
                    // Has a finish property to select as well.
                    var lstOptionsMore = objIOptionGroup.Options.Where(objSubOption => objSubOption.DisplayNumber.Equals(sFinishPropertyDisplayNumber, StringComparison.InvariantCultureIgnoreCase));
                    if (lstOptionsMore.Count() != 0)
                    {
                        var objIOptionMore = lstOptionsMore.First();
                        if (objIOptionMore != null)
                        {
                            // Returns the first option with a matching display number whose
                            // subgroup also holds the property display number.
                            return new string[] { objIOption.Number, objIOptionMore.Number };
                        }
                    }
                }
            }
            // This is to handle release where there are no finish properties. In this case, there's no such thing as subgroup.
            // We send back the finish subgroup option.
            return new string[] { lstOptions.First().Number, string.Empty };
        }

        #endregion Finish Number Handling
        
        #region PELRIMEX Libraries

        #region Author
        public static void RefreshAuthors()
        {
            // Reset list of authors
            _lstOnlineAuthors.Clear();
        }

        /// <summary>
        /// Loads all the authors.
        /// </summary>
        public static void LoadAuthors()
        {
            AuthorCleanUp();
            // A null result from the web service leaves the list empty after the clean-up.
            ContentCommunityAuthor[] arrAuthor = ServiceWeb.GetAuthors();
            if (arrAuthor == null)
            {
                return;
            }
            FillAuthorList(arrAuthor);
        }

        /// <summary>
        /// Loads all the authors for the current platform.
        /// </summary>
        public static void LoadAuthorsByPlatform()
        {
            AuthorCleanUp();
            ContentCommunityAuthor[] arrAuthor = ServiceWeb.GetAuthorsByPlatform();
            if (arrAuthor == null)
            {
                return;
            }
            FillAuthorList(arrAuthor);
        }

        /// <summary>
        /// Cleans up variables before doing any kind of search.
        /// </summary>
        private static void AuthorCleanUp()
        {
            ServiceMain.Invoke(new VoidDelegate(() =>
            {
                // Reset list of authors
                _lstOnlineAuthors.Clear();
            }));
        }

        /// <summary>
        /// Fills the author list and queues the author thumbnails.
        /// </summary>
        private static void FillAuthorList(ContentCommunityAuthor[] arrAuthor)
        {
            ServiceMain.Invoke(new VoidDelegate(() =>
            {
                // Authors are added sorted by name on the dispatcher thread; DoEvents after each
                // add keeps the UI responsive during a long fill.
                foreach (ContentCommunityAuthor objAuthor in arrAuthor.OrderBy(arrItem => arrItem.Name))
                {
                    ModelOnlineAuthor objModelAuthor = new ModelOnlineAuthor(objAuthor);
                    // Each author's change events are forwarded through AuthorPropertyChanged; the
                    // handler is not removed when the list is cleared.
                    objModelAuthor.PropertyChanged += new PropertyChangedEventHandler(objModelAuthor_PropertyChanged);
                    _lstOnlineAuthors.Add(objModelAuthor);
                    ControlHelper.DoEvents();
                }

                // Setup thumbnails.
                ModelOnlineThumbnailManager.Current.AddToQueue(_lstOnlineAuthors.Cast<IModelThumbnailAncestor>().ToList());
            }));
        }
        #endregion Author

        #region Events
        private static void objModelAuthor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (AuthorPropertyChanged != null)
            {
                AuthorPropertyChanged(sender, e);
            }
        }

        public static event PropertyChangedEventHandler AuthorPropertyChanged;
        #endregion Events

        #region Properties
        public static ObservableCollection<ModelOnlineAuthor> OnlineAuthors
        {
            get
            {
                return _lstOnlineAuthors;
            }
        }
        
        /// <summary>
        /// Returns True if any of the libraries are in the process of installing.
        /// </summary>
        public static bool IsInstallingLibraries
        {
            get
            {
                if (_lstOnlineAuthors == null)
                {
                    return false;
                }
                // Find if there is at least one library that is installing.
                return _lstOnlineAuthors.Where(objAuthor => objAuthor.HasLibrariesInstalling).Count() > 0;
            }
        }
        #endregion Properties

        #endregion PELRIMEX Libraries
    }
}
