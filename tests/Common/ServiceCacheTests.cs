/*
 * Exercises ServiceCache and the code around it over LocationFixture's sample location. The tests
 * cover product and code lookups, the location tree, restoring the last tree selection from the
 * registry, thumbnails, graphic downloads, the start-page loaders, switching the main location,
 * the current project, favorites and tags. The constructor gives each test a freshly reset cache.
 * Tests that change shared state (registry values, files, the thumbnail manager's online state,
 * static events, location access) undo it in finally blocks, so later tests see the fixture as
 * written. Graphics and thumbnails missing on disk are served from CatalogueFixture's root, where
 * tests place files under Graphics or Thumbnails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.Factories;
using PELRIMEX.Common.Interface.DataSources.Local;
using PELRIMEX.Common.Interface.MetroContentService;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.ProductDownloader;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Tests.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    /// <summary>
    /// ServiceCache and the start-page loaders over the XML DAO's sample location (one writable location),
    /// with the catalogue stand-in as the server of missing graphics.
    /// </summary>
    [Collection("ServiceLogger")]
    public class ServiceCacheTests : IClassFixture<LocationFixture>, IClassFixture<CatalogueFixture>
    {
        readonly LocationFixture _objFx;
        readonly string _sCatalogue;

        public ServiceCacheTests(LocationFixture objFx, CatalogueFixture objCatalogue)
        {
            _objFx = objFx;
            _sCatalogue = objCatalogue.Root;
            // The entity factories ServiceMain's start hands the core.
            ServiceManager.Initialize(objFx.Factory, new EntitiesFactory { FinishedProductFactory = new ModelFinishedItemFactory(), LocalTypicalFactory = new LocalTypicalFactory(),
                LibraryTypicalFactory = new LibraryTypicalFactory(), SmartSearchFactory = new SmartSearchFactory(), SharedFolderFactory = new SharedFolderFactory() });
            // In this file every ResetCache is followed by WaitForLastSelection before the tree or
            // the lookups are used.
            ServiceCache.ResetCache();
            ServiceCache.WaitForLastSelection();
        }

        [Fact]
        public void InitializeFindsTheMainLocationAndItsCatalogue()
        {
            Assert.Equal(_objFx.Location.Number, ServiceCache.MainLocation.Number);
            var objProduct = ServiceCache.SearchProduct("LIB1", "P1");
            Assert.Equal("Red oak chair", objProduct.Description);
            // A lookup in lower case is expected to return the very same model instance, not an
            // equal copy.
            Assert.Same(objProduct, ServiceCache.SearchProduct("lib1", "p1"));
            Assert.Equal("O2", ServiceCache.GetFinishNumber("LIB1", "P1", 0, "02"));
            // An unknown part number gives null rather than throwing.
            Assert.Null(ServiceCache.SearchProduct("LIB1", "NOPE"));
            // A quick-schedule row of a project product without a description takes the catalogue's.
            Assert.Equal("Red oak chair", new PELRIMEX.Interface.UI.PELRIMEXScheduleItem(null, new PELRIMEXProduct("P1", "h1", "LIB1", "A1")).ProductDescription);
            // Codes match whatever their letter case, as the cache keys do.
            Assert.Equal("CH", ServiceCache.SearchLibraryByCatalogCodeInAllLocations("acm", "ch").CatalogCode);

            // The tree: shared folders, then the author, its library and classifications.
            var objLocation = ServiceCache.Locations.Single();
            // Each level is expanded before its Children are indexed: Children[0] is the root
            // shared folder and Children[1] the author.
            objLocation.IsExpanded = true;
            var objRootFolder = (ViewModelRootSharedFolder)objLocation.Children[0];
            objRootFolder.IsExpanded = true;
            // A Guid in the name keeps the folder name unused on every run.
            var objFolder = objRootFolder.AddNewSharedFolder("Favourites " + Guid.NewGuid());
            Assert.Same(ServiceCache.MainLocation, objFolder.SharedFolder.ModelLocation);
            objFolder.AddItemLibrary(new AModelProductGraphic[] { ServiceCache.SearchProduct("LIB1", "P1").GraphicRFA });
            // Adding P1's RFA graphic to the folder lists both the RFA and the DWG2D graphic of
            // the product, and no RVT graphic.
            Assert.Equal(new[] { "RFA", "DWG2D" }, objFolder.SharedFolder.GetProductAllGraphics(DisplayGraphicType.All).Select(o => o.GraphicType));
            Assert.Empty(objFolder.SharedFolder.ProductRVTGraphics);
            var objAuthor = (ViewModelAuthor)objLocation.Children[1];
            objAuthor.IsExpanded = true;
            var objLibrary = (ViewModelLibrary)objAuthor.Children.Single();
            objLibrary.IsExpanded = true;
            var objClassification = (ViewModelProductClassification)objLibrary.Children.Single();
            // The top classification holds P2 directly, and its one child classification holds P1,
            // whose single DWG graphic is shown as p1.dwg.
            Assert.Equal("P2", objClassification.Products.Single().PartNumber);
            objClassification.IsExpanded = true;
            var objSeats = (ViewModelProductClassification)objClassification.Children.Single();
            Assert.Equal("P1", objSeats.Products.Single().PartNumber);
            Assert.Equal("p1.dwg", objSeats.ProductDWG2D3DGraphics.Single().FilenameDisplay);
        }

        [Fact]
        public void CodeLookupsAfterAResetReturnTheNewLocationsModels()
        {
            // A lookup is made before the reset so the old cache has a result; after the reset
            // both lookups must return the new location's models, checked by reference.
            Assert.NotNull(ServiceCache.SearchLibraryByCatalogCodeInAllLocations("acm", "ch"));
            ServiceCache.ResetCache();
            ServiceCache.WaitForLastSelection();

            var objAuthor = ServiceCache.SearchAuthorByManufacturerCodeInAllLocations("acm");
            Assert.Same(ServiceCache.MainLocation.Authors.Single(o => o.ManufacturerCode.Equals("acm", StringComparison.InvariantCultureIgnoreCase)), objAuthor);
            Assert.Same(objAuthor.Libraries.Single(o => o.CatalogCode.Equals("ch", StringComparison.InvariantCultureIgnoreCase)), ServiceCache.SearchLibraryByCatalogCodeInAllLocations("acm", "ch"));
        }

        [Fact]
        public void LastTreeSelectionIsRestoredFromTheRegistry()
        {
            // One registry value for each level of the tree path: location, author, library,
            // classification, product and graphic.
            var mapSelection = new Dictionary<string, string> { { "LastSelectedLocation", _objFx.Location.Number }, { "LastSelectedAuthor", "A1" }, { "LastSelectedLibrary", "LIB1" },
                { "LastSelectedProductClassification", "C2" }, { "LastSelectedProductPartNumber", "P1" }, { "LastSelectedProductGraphic", "P1.DWG" } };
            foreach (var objEntry in mapSelection)
                ServiceRegistryCommon.SetRegProperty(objEntry.Key, objEntry.Value);
            try
            {
                ServiceCache.ResetCache();
                ServiceCache.WaitForLastSelection();
            }
            finally
            {
                // The values are deleted in finally so that later resets restore no selection,
                // even if this reset throws; the checks below read models that were already built.
                using (var objKey = Registry.CurrentUser.OpenSubKey(ServiceRegistryCommon.CONST_S_REGISTRY_ROOT, true))
                    foreach (var sName in mapSelection.Keys)
                        objKey.DeleteValue(sName);
            }
            var objLibrary = (ViewModelLibrary)ServiceCache.Locations.Single().Children[1].Children.Single();
            Assert.True(objLibrary.IsSelected && objLibrary.IsExpanded);
            var objSeats = (ViewModelProductClassification)objLibrary.Children.Single().Children.Single();
            Assert.True(objSeats.IsSelected);
            // The graphic value P1.DWG is expected to select the product's DWG2D graphic.
            Assert.True(objSeats.Products.Single().GraphicDWG2D.IsSelected);
        }

        [Fact]
        public void LocalThumbnailIsFoundAndCached()
        {
            var objProduct = ServiceCache.SearchProduct("LIB1", "P1");
            // The thumbnail path comes from the fixture manager's ProductServices for P1's RFA,
            // and a one-byte file there is enough for the cache to find it.
            var sThumb = _objFx.Manager.ProductServices.GetGraphicThumbFullPath(objProduct.Product.RFA);
            Directory.CreateDirectory(Path.GetDirectoryName(sThumb));
            File.WriteAllBytes(sThumb, new byte[] { 1 });
            try
            {
                Assert.Equal(sThumb, ServiceCache.GetGraphicThumbnailPath("LIB1", "P1"));
            }
            finally
            {
                File.Delete(sThumb);
            }
            // Asked again after the file is gone, the same path comes back, so the first answer
            // was kept in the cache.
            Assert.Equal(sThumb, ServiceCache.GetGraphicThumbnailPath("LIB1", "P1"));

            // Without a cached thumbnail the start page reads the preview PNG inside the RFA, and keeps it.
            var arrPng = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 7, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
            var sRFA = Path.Combine(ServiceManager.GetCurrentLocationLibraryGraphicsPath(objProduct.Product.Library), "p1.rfa");
            Directory.CreateDirectory(Path.GetDirectoryName(sRFA));
            // The arrPng bytes are written between a three-byte prefix and a one-byte suffix, and
            // the thumbnail must equal them exactly, so the reader has to find where they start
            // and end inside the file.
            File.WriteAllBytes(sRFA, new byte[] { 1, 2, 3 }.Concat(arrPng).Concat(new byte[] { 9 }).ToArray());
            try
            {
                var objItem = MetroItemFactory.CreateItem(objProduct);
                ModelThumbnailManager.Current.AddToCurrent(objItem);
                // Polls every 50 ms for up to 200 rounds, about 10 seconds, until the thumbnail
                // manager fills the item.
                for (int i = 0; i < 200 && !objItem.IsThumbnailFilled(); i++) Thread.Sleep(50);
                Assert.Equal(arrPng, objItem.Thumbnail.ImageData);
                // The codes passed are lower case, so this lookup also ignores letter case, and
                // the default thumbnail kept is the bytes taken from the RFA.
                Assert.Equal(arrPng, ServiceCache.GetDefaultThumbnail("a1", "lib1", "p1"));
            }
            finally
            {
                File.Delete(sRFA);
            }
        }

        [Fact]
        public void CatalogueItemNotInstalledGetsItsPictureOnline()
        {
            // A unique number keeps this item out of any thumbnail cached by an earlier run.
            string sNumber = "PT-" + Guid.NewGuid().ToString("N");
            _objFx.Write(Path.Combine(_sCatalogue, "Thumbnails/A1/LIB9/" + sNumber + ".png"), "png");
            // The connectivity check's host never resolves here: the manager is told the network came online, as the
            // check tells it (the check's other listeners, such as the OblaDex add-in's sign-in, are left out).
            const System.Reflection.BindingFlags CONST_E_PRIVATE = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            // Reflection calls the private handler with no arguments on the manager's Current
            // instance.
            typeof(ModelThumbnailManager).GetMethod("InternetConnectivityListener_NetworkOnline", CONST_E_PRIVATE).Invoke(ModelThumbnailManager.Current, null);
            try
            {
                var objItem = new MetroOnlineItem(new MetroContentItem { AuthorNumber = "A1", LibraryNumber = "LIB9", Number = sNumber });
                ModelThumbnailManager.Current.AddToCurrent(objItem);
                Assert.True(SpinWait.SpinUntil(objItem.IsThumbnailFilled, 10000));
                Assert.Equal("png", System.Text.Encoding.ASCII.GetString(objItem.Thumbnail.ImageData));
            }
            finally
            {
                // The offline handler runs in finally, so the manager is offline again for the
                // other tests.
                typeof(ModelThumbnailManager).GetMethod("InternetConnectivityListener_NetworkOffline", CONST_E_PRIVATE).Invoke(ModelThumbnailManager.Current, null);
            }
        }

        [Fact]
        public void GraphicOnDiskIsUsedAndAMissingOneFails()
        {
            var objProduct = ServiceCache.SearchProduct("LIB1", "P1");
            var sGraphics = ServiceManager.GetCurrentLocationLibraryGraphicsPath(objProduct.Product.Library);
            Directory.CreateDirectory(sGraphics);
            // The content does not matter here; the test only checks that a file with this name is
            // found.
            File.WriteAllBytes(Path.Combine(sGraphics, "p1.dwg"), new byte[10]);
            Assert.True(objProduct.GraphicDWG2D3D.CheckGraphicFilename());
            Assert.Equal(Phase.Done, objProduct.GraphicDWG2D3D.GraphicDownloadPhase);

            // The RFA is neither on disk nor on a server.
            var objRFA = objProduct.GraphicRFA;
            Assert.False(objRFA.CheckGraphicFilename());
            Assert.Equal(Phase.Failed, objRFA.GraphicDownloadPhase);
        }

        [Fact]
        public void MissingGraphicIsDownloadedFromTheCatalogueServer()
        {
            var objRFA = ServiceCache.SearchProduct("LIB1", "P1").GraphicRFA;
            _objFx.Write(Path.Combine(_sCatalogue, "Graphics/A1/LIB1/p1.rfa"), "rfa");
            var lstPhases = new List<Phase>();
            // Every change of GraphicDownloadPhase is recorded in the order it happens.
            objRFA.PropertyChanged += (s, e) => { if (e.PropertyName == "GraphicDownloadPhase") lstPhases.Add(objRFA.GraphicDownloadPhase); };
            try
            {
                // The local file is missing at this point, so GetFullFilename is expected to fetch
                // it from the server before the read.
                Assert.Equal("rfa", File.ReadAllText(objRFA.GetFullFilename()));
            }
            finally
            {
                Directory.Delete(Path.Combine(_sCatalogue, "Graphics"), true);
                // Both the server copy and the downloaded local copy are removed.
                File.Delete(Path.Combine(ServiceManager.GetCurrentLocationLibraryGraphicsPath(objRFA.ProductOwner.Product.Library), "p1.rfa"));
            }
            // A missing graphic is expected to pass through Checking, NeedDownload and Done, in
            // that order.
            Assert.Equal(new[] { Phase.Checking, Phase.NeedDownload, Phase.Done }, lstPhases.ToArray());
        }

        /// <summary>
        /// Waits up to 20 seconds for either callback; a failure is not reported and only the items
        /// are returned.
        /// </summary>
        private static List<IMetroItem> Load(IListDataLoader objLoader)
        {
            var lstItems = new List<IMetroItem>();
            var objDone = new ManualResetEvent(false);
            objLoader.LoadItemsAsync(lstItems, 10, () => objDone.Set(), e => objDone.Set());
            Assert.True(objDone.WaitOne(20000));
            return lstItems;
        }

        [Fact]
        public void StartPageLoadersReturnLocalItems()
        {
            var objFilter = new SearchGraphicTypeFilter(SearchGraphicFilter.ALL);
            // P1 is expected to be the only hit for red chair.
            Assert.Equal(new[] { "P1" }, Load(new LocalSearchDataLoader("red chair", objFilter, SearchGraphicFilter.ALL)).Select(o => o.Number));
            // P2 has no graphic, so the RFA filter keeps P1 only.
            Assert.False(new SearchGraphicTypeFilter(SearchGraphicFilter.RFA).IsValid(ServiceCache.SearchProduct("LIB1", "P2")));

            // Logging a use of P1's RFA, and waiting for it to finish, is expected to make P1 the
            // only recent item and to put it in Top for you.
            ServiceCache.SearchProduct("LIB1", "P1").GraphicRFA.TryLoggingContentUseAsync("TEST").Wait();
            var lstRecent = Load(new LocalRecentDataLoader(objFilter, SearchGraphicFilter.ALL));
            // A freshly made item is compared with the loaded one, so the items are compared with
            // Equals, not by reference.
            Assert.Equal(MetroItemFactory.CreateItem(ServiceCache.SearchProduct("LIB1", "P1")), lstRecent.Single());
            Assert.Contains(lstRecent.Single(), Load(new LocalTopForYouDataLoader(objFilter, SearchGraphicFilter.ALL)));

            // A use is related to the products already in the project: the Related list.
            var objProject = new PELRIMEXProject();
            objProject.AddProduct(new PELRIMEXProduct("P2", "h1", "LIB1", "A1"));
            // The project holding P2 is made current before the second use, so that use is related
            // to P2.
            CurrentProjectListener.ChangeCurrentProject(objProject);
            ServiceCache.SearchProduct("LIB1", "P1").GraphicRFA.TryLoggingContentUseAsync("TEST").Wait();
            Assert.Equal(new[] { "P2" }, Load(new LocalRelatedDataLoader(lstRecent.Single(), objFilter, SearchGraphicFilter.ALL)).Select(o => o.Number));
        }

        [Fact]
        public void ChangingTheMainLocationLeavesTheOldOneReadOnly()
        {
            var objServices = ServiceManager.Current.LocationServices;
            string sPath = Path.Combine(_objFx.Root, "second");
            Directory.CreateDirectory(sPath);
            // The location is saved read-only and then found again by its path among all loaded
            // locations, to learn the number it was given.
            objServices.SaveNewLocation("Second", sPath, LocationAccess.Read);
            var lstLocations = new List<ILOCATION>();
            objServices.LoadLocations(lstLocations);
            var objSecond = lstLocations.Single(o => o.Path == sPath);
            string sNumber = objSecond.Number;
            ServiceManager.Current.GetManager(objSecond);   // its services, made while it is read-only
            try
            {
                // Made read-write, it is expected to become the main location after the reset, and
                // its manager must report the new access, not the read-only state its services
                // were built with.
                Assert.True(objServices.ChangeAccess(sNumber, LocationAccess.ReadWrite));
                ServiceCache.ResetCache();
                ServiceCache.WaitForLastSelection();
                Assert.Equal(sNumber, ServiceCache.MainLocation.Number);
                Assert.Equal(LocationAccess.ReadWrite, ServiceCache.MainLocation.Manager.Location.Access);
            }
            finally
            {
                // The fixture's location is made read-write again and the second location removed,
                // so later tests see a single main location.
                objServices.ChangeAccess(_objFx.Location.Number, LocationAccess.ReadWrite);
                objServices.RemoveLocation(sNumber);
            }
        }

        [Fact]
        public void OfflineSearchListsTheGraphicsFound()
        {
            var objLocation = ServiceCache.Locations.Single();
            objLocation.IsExpanded = true;
            var objAuthor = (ViewModelAuthor)objLocation.Children[1];
            objAuthor.IsExpanded = true;
            var objDone = new ManualResetEvent(false);
            // The handler is kept in a variable so the same delegate can be unsubscribed in
            // finally.
            EventHandler evDone = (s, e) => objDone.Set();
            ServiceSearch.OnSearchOfflineCompleted += evDone;
            try
            {
                ServiceSearch.SearchOffline(objLocation, objAuthor, (ViewModelLibrary)objAuthor.Children.Single(), "oak", ProductSearchContextType.ProductAndSmartSearch, DisplayGraphicType.All);
                Assert.True(objDone.WaitOne(20000));
            }
            finally
            {
                ServiceSearch.OnSearchOfflineCompleted -= evDone;
            }
            // The offline search is expected to list P1's RFA first and then its DWG.
            Assert.Equal(new[] { "p1.rfa", "p1.dwg" }, ServiceSearch.SearchResultsOffline.Select(o => o.GetModelGraphic(false).FilenameDisplay));
        }

        [Fact]
        public void CurrentProjectKeepsItsUniqueProducts()
        {
            var objProject = new PELRIMEXProject();
            objProject.AddProduct(new PELRIMEXProduct("P1", "h1", "LIB1", "A1"));
            // P1 is added twice with different second arguments, so the project holds three
            // products but only two unique ones.
            objProject.AddProduct(new PELRIMEXProduct("P1", "h2", "LIB1", "A1"));
            objProject.AddProduct(new PELRIMEXProduct("P2", "h3", "LIB1", "A1"));
            var lstEvents = new List<string>();
            Action<PELRIMEXProduct> evAdded = o => lstEvents.Add("+" + o.Id), evRemoved = o => lstEvents.Add("-" + o.Id);
            CurrentProjectListener.UniqueProductsAdded += evAdded;
            CurrentProjectListener.UniqueProductsRemoved += evRemoved;
            try
            {
                CurrentProjectListener.ChangeCurrentProject(objProject);
                Assert.Equal(2, CurrentProjectListener.UniqueProductsCount);
                // A third P1 is already counted, so no added event is raised; removing P2 raises
                // -P2, and removing it a second time raises nothing more.
                CurrentProjectListener.ItemAdded(new PELRIMEXProduct("P1", "h4", "LIB1", "A1"));
                CurrentProjectListener.ItemRemoved(objProject.Products[2]);
                CurrentProjectListener.ItemRemoved(objProject.Products[2]);
                Assert.Equal(new[] { "-P2" }, lstEvents);
            }
            finally
            {
                CurrentProjectListener.UniqueProductsAdded -= evAdded;
                CurrentProjectListener.UniqueProductsRemoved -= evRemoved;
            }
        }

        [Fact]
        public void FavoriteProductIsSavedAndListed()
        {
            var objGraphic = ServiceCache.SearchProduct("LIB1", "P1").GraphicRFA;
            // Setting IsFavorite is expected to save the favorite, so the group read next already
            // holds P1.
            objGraphic.IsFavorite = true;
            try
            {
                // Read back from the favorites file as a product favorite.
                Assert.Equal("P1", ServiceFavorite.GetProductFavoritesGroup().Favorites.OfType<PELRIMEXProductFavorite>().Single().Product.PartNumber);
                Assert.True(objGraphic.IsFavorite);
                Assert.Contains(MetroItemFactory.CreateItem(objGraphic.ProductOwner), Load(new LocalFavoritesLoader(new SearchGraphicTypeFilter(SearchGraphicFilter.ALL), SearchGraphicFilter.ALL)));
            }
            finally
            {
                objGraphic.IsFavorite = false;
            }
            // Clearing it in finally removes it from the saved group too, so no favorites remain.
            Assert.Empty(ServiceFavorite.GetProductFavoritesGroup().Favorites);
        }

        [Fact]
        public void TagsJoinTheLibrarysAndTheUsers()
        {
            var objChair = ServiceCache.SearchProduct("LIB1", "P1");
            var objTable = ServiceCache.SearchProduct("LIB1", "P2");
            // office goes on both products and lounge only on the chair.
            objChair.AddNewTag("office");
            objTable.AddNewTag("office");
            objChair.AddNewTag("lounge");
            // The library's own tag wood comes first, then the user tags in the order they were
            // added, the last being a ModelUserTag.
            Assert.Equal(new[] { "wood", "office", "lounge" }, objChair.ReadOnlyModelTags.Select(o => o.Name));
            Assert.IsType<ModelUserTag>(objChair.ReadOnlyModelTags.Last());
            var lstCommon = new List<IModelItemTag>();
            ModelProduct.LoadCommonTags(new List<ModelProduct> { objChair, objTable }, lstCommon);
            // wood and lounge are on the chair only, so office is the single tag common to both
            // products.
            Assert.Equal(new[] { "office" }, lstCommon.Select(o => o.Name));
            objChair.RemoveTag("lounge");
            // The user tags are removed so that only the library's tag is left for later tests.
            objChair.RemoveTag("office");
            objTable.RemoveTag("office");
            Assert.Equal(new[] { "wood" }, objChair.ReadOnlyModelTags.Select(o => o.Name));
        }
    }
}
