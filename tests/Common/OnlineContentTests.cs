/*
 * Runs the start page's online data loaders, library downloads and signed-in search against the
 * local catalogue server and a user service hosted in the test process. xUnit builds the class for
 * each test, so every test gets a fresh setup. The constructor sets up the service manager and
 * cache over LocationFixture's location, writes one author, one library and its item list under
 * the catalogue root, starts the user service, and registers and signs in a user. Several tests
 * sign out partway through to show that online sources stop answering. Dispose releases the start
 * page's manager, signs out and stops the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.DataSources.Online;
using PELRIMEX.Common.Interface.Factories;
using PELRIMEX.Common.Interface.MetroContentService;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.Tests.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    /// <summary>
    /// Online start-page content and library installs through the catalogue stand-in, signed in at the user-service stand-in.
    /// </summary>
    [Collection("ServiceLogger")]
    public class OnlineContentTests : IClassFixture<LocationFixture>, IClassFixture<CatalogueFixture>, IDisposable
    {
        readonly string _sRoot;
        readonly IDisposable _objUserHost;

        public OnlineContentTests(LocationFixture objFx, CatalogueFixture objCatalogue)
        {
            _sRoot = objCatalogue.Root;
            // Same entity factories as the other cache tests; the cache is then reset and the last
            // selection awaited, so each test starts from the location as saved.
            ServiceManager.Initialize(objFx.Factory, new EntitiesFactory { FinishedProductFactory = new ModelFinishedItemFactory(), LocalTypicalFactory = new LocalTypicalFactory(),
                LibraryTypicalFactory = new LibraryTypicalFactory(), SmartSearchFactory = new SmartSearchFactory(), SharedFolderFactory = new SharedFolderFactory() });
            ServiceCache.ResetCache();
            ServiceCache.WaitForLastSelection();
            Write("Libraries/A1/author.txt", "Acme");
            Write("Libraries/A1/LIB1/library.txt", "Chairs\n2.0");
            // One item per line as number;description; two of the three descriptions contain oak,
            // which the oak searches below rely on.
            Write("Libraries/A1/LIB1/items.txt", "P1;Red oak chair\nP9;Oak bench\nP8;Pine shelf");
            _objUserHost = UserService.UserServiceHost.Start(new UserService.UserService(), "http://127.0.0.1:8731/ClientNetwork.asmx");
            // The user is saved before Login so that the sign-in finds the account.
            NETClientController.SaveNewUser(new BRAVAFEN_USER { Name = "Ann", Email = "ann@example.com", Password = "secret1" });
            NETClientController.Login("ann@example.com", "secret1", false);
        }

        public void Dispose()
        {
            // The start page's manager leaves the shared listeners (internal Dispose).
            typeof(MetroDataManager).GetMethod("Dispose", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, null);
            NETClientController.Current.Logout();
            _objUserHost.Dispose();
        }

        void Write(string sRelative, string sText)
        {
            string sPath = Path.Combine(_sRoot, sRelative);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sText);
        }

        /// <summary>
        /// Waits up to 20 seconds for whichever callback comes first, done or failed. Items the
        /// loader added are returned as they are, and a failure comes back through excFailed
        /// instead of being thrown.
        /// </summary>
        static List<IMetroItem> Load(IListDataLoader objLoader, out Exception excFailed)
        {
            var lstItems = new List<IMetroItem>();
            var objDone = new ManualResetEvent(false);
            Exception exc = null;
            objLoader.LoadItemsAsync(lstItems, 10, () => objDone.Set(), e => { exc = e; objDone.Set(); });
            Assert.True(objDone.WaitOne(20000));
            excFailed = exc;
            return lstItems;
        }

        [Fact]
        public void OnlineSearchGivesInstalledProductsAsLocalItems()
        {
            Exception exc;
            var lstItems = Load(new OnlineSearchDataLoader("oak", SearchGraphicFilter.ALL), out exc);
            Assert.Null(exc);
            // P1 and P9 have oak in their descriptions and P8 does not; the expected order is P1
            // then P9.
            Assert.Equal(new[] { "P1", "P9" }, lstItems.Select(o => o.Number));
            // Although the hit came from the online search, the first result is expected as a
            // MetroProductItem.
            Assert.IsType<MetroProductItem>(lstItems[0]);
            Assert.Equal("Oak bench", lstItems[1].Description);

            // Signed out, the loader cancels instead of listing.
            NETClientController.Current.Logout();
            // Signed out, the list is expected to be empty, and the non-null exception shows that
            // the failure callback ran.
            Assert.Empty(Load(new OnlineSearchDataLoader("oak", SearchGraphicFilter.ALL), out exc));
            Assert.NotNull(exc);
        }

        // ModelOnlineLibrary.Install runs LibraryDownloader through the location's DownloadLibrary; its models hold WPF images, so the test starts there.
        [Fact]
        public void LibraryUpdateAppliesTheServersPackageToTheMainLocation()
        {
            // The package lists P1 again and adds P3, a product the location does not have yet.
            Write("Libraries/A1/LIB1/package/library.xml", "<library><prod pn='P1' desc='Red oak chair' lmod='20200101000000'/><prod pn='P3' desc='Walnut stool' lmod='20250101000000'/></library>");
            var objProgress = new List<int>();
            var objDownloader = new LibraryDownloader("1.0");
            objDownloader.ProgressChanged += objProgress.Add;
            // Progress is reported through ProgressChanged, and only a single value of 100 is
            // expected.
            Assert.True(ServiceCache.MainLocation.Manager.LibraryServices.DownloadLibrary("A1", "LIB1", objDownloader));
            Assert.Equal(new[] { 100 }, objProgress);
            // The cache is reset so the product and the library are read again from the location
            // rather than taken from models built before the download.
            ServiceCache.ResetCache();
            Assert.Equal("Walnut stool", ServiceCache.SearchProduct("LIB1", "P3").Description);
            // The version expected is the second line of the server's library.txt.
            Assert.Equal("2.0", ServiceCache.SearchLibraryInAllLocations("LIB1").Version);
            // The index built at the first install is older than the update: it is built again.
            var objSearch = ServiceCache.MainLocation.Manager.SearchServices.SearchAllConditions(ServiceSearch.CreateNewCondition("walnut stool"), SearchGraphicFilter.ALL);
            Assert.Equal("P3", objSearch.Results.Single().Item.Identifier);

            // The package is the user's: signed out, none is fetched.
            NETClientController.Current.Logout();
            // ThrowsAny accepts any exception type, because only the fact that the call fails is
            // checked.
            Assert.ThrowsAny<Exception>(() => ServiceCache.MainLocation.Manager.LibraryServices.DownloadLibrary("A1", "LIB1", new LibraryDownloader("1.0")));
        }

        [Fact]
        public void NewLibraryLoadsAfterItsDownload()
        {
            Write("Libraries/A2/author.txt", "Bolt");
            Write("Libraries/A2/LIB2/library.txt", "Desks\n1.4");
            Write("Libraries/A2/LIB2/package/library.xml", "<library><prod pn='D1' desc='Standing desk'/></library>");
            // Unlike the update test, the downloader is built with a null version here.
            Assert.True(ServiceCache.MainLocation.Manager.LibraryServices.DownloadLibrary("A2", "LIB2", new LibraryDownloader(null)));
            ServiceCache.ResetCache();
            var objLibrary = ServiceCache.SearchLibraryInAllLocations("LIB2");
            // The author name comes from author.txt, and the name and version from the two lines
            // of library.txt.
            Assert.Equal(new[] { "Bolt", "Desks", "1.4" }, new[] { objLibrary.Author.Name, objLibrary.Name, objLibrary.Version });
            Assert.Equal("Standing desk", ServiceCache.SearchProduct("LIB2", "D1").Description);
        }

        /// <summary>
        /// LoadNextAsync is started on a pool thread and waited on. The test then spins for up to
        /// 20 seconds until FullItems stops loading, and returns the numbers it holds.
        /// </summary>
        static string[] Search(string sTerm)
        {
            DoubleSource objSource = MetroDataManager.Current.GetSearchSource(sTerm);
            System.Threading.Tasks.Task.Run(() => objSource.LoadNextAsync()).Wait();
            Assert.True(SpinWait.SpinUntil(() => !objSource.FullItems.IsLoading, 20000));
            return objSource.FullItems.Select(o => o.Number).ToArray();
        }

        [Fact]
        public void SigningInTurnsTheStartPageOnline()
        {
            // The online palette data source setting is turned on for this test and turned off
            // again at its end.
            ServiceRegistryCommon.SetOnlineContentPalleteDataSource(true);
            NETClientController.Current.Logout();
            // Check is called after every sign-in change in this test, before the next search is
            // run.
            MelnoNiaLoginListener.Check();
            MetroDataManager.Initialize(DisplayGraphicType.All, new[] { SearchGraphicFilter.ALL });
            Assert.Equal(new[] { "P1" }, Search("oak"));

            // Signed in, the search goes to the content service too (P9 is not installed).
            NETClientController.Login("ann@example.com", "secret1", false);
            // After this sign-in, Check runs again before the search.
            MelnoNiaLoginListener.Check();
            Assert.Equal(new[] { "P1", "P9" }, Search("oak"));

            // An insert is logged with the service, which lists it among the user's recent items.
            MetroDataManager.Current.LogItemInsert(new MetroOnlineItem(new MetroContentItem { AuthorNumber = "A1", LibraryNumber = "LIB1", Number = "P9" }), "TEST");
            Exception exc;
            // Read right after the insert, the online recent loader is expected to return P9 as
            // its only item.
            Assert.Equal("P9", Load(new OnlineRecentDataLoader(SearchGraphicFilter.ALL), out exc).Single().Number);

            // Signed out again, it reads the local catalogue only.
            NETClientController.Current.Logout();
            MelnoNiaLoginListener.Check();
            Assert.Equal(new[] { "P1" }, Search("oak"));
            ServiceRegistryCommon.SetOnlineContentPalleteDataSource(false);
        }
    }
}
