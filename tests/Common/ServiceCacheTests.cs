using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.Factories;
using PELRIMEX.Common.Interface.DataSources.Local;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.ProductDownloader;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.Tests.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    /// <summary>
    /// ServiceCache and the start-page loaders over the XML DAO's sample location (one writable location).
    /// </summary>
    [Collection("ServiceLogger")]
    public class ServiceCacheTests : IClassFixture<LocationFixture>
    {
        readonly LocationFixture _objFx;

        public ServiceCacheTests(LocationFixture objFx)
        {
            _objFx = objFx;
            // The entity factories ServiceMain's start hands the core.
            ServiceManager.Initialize(objFx.Factory, new EntitiesFactory { FinishedProductFactory = new ModelFinishedItemFactory(), LocalTypicalFactory = new LocalTypicalFactory(),
                LibraryTypicalFactory = new LibraryTypicalFactory(), SmartSearchFactory = new SmartSearchFactory(), SharedFolderFactory = new SharedFolderFactory() });
            ServiceCache.ResetCache();
            ServiceCache.WaitForLastSelection();
        }

        [Fact]
        public void InitializeFindsTheMainLocationAndItsCatalogue()
        {
            Assert.Equal(_objFx.Location.Number, ServiceCache.MainLocation.Number);
            var objProduct = ServiceCache.SearchProduct("LIB1", "P1");
            Assert.Equal("Red oak chair", objProduct.Description);
            Assert.Same(objProduct, ServiceCache.SearchProduct("lib1", "p1"));
            Assert.Equal("O2", ServiceCache.GetFinishNumber("LIB1", "P1", 0, "02"));
            Assert.Null(ServiceCache.SearchProduct("LIB1", "NOPE"));

            // The tree: shared folders, then the author, its library and classifications.
            var objLocation = ServiceCache.Locations.Single();
            objLocation.IsExpanded = true;
            var objRootFolder = (ViewModelRootSharedFolder)objLocation.Children[0];
            objRootFolder.IsExpanded = true;
            var objFolder = objRootFolder.AddNewSharedFolder("Favourites " + Guid.NewGuid());
            Assert.Same(ServiceCache.MainLocation, objFolder.SharedFolder.ModelLocation);
            objFolder.AddItemLibrary(new AModelProductGraphic[] { ServiceCache.SearchProduct("LIB1", "P1").GraphicRFA });
            Assert.Equal(new[] { "RFA", "DWG2D" }, objFolder.SharedFolder.GetProductAllGraphics(DisplayGraphicType.All).Select(o => o.GraphicType));
            Assert.Empty(objFolder.SharedFolder.ProductRVTGraphics);
            var objAuthor = (ViewModelAuthor)objLocation.Children[1];
            objAuthor.IsExpanded = true;
            var objLibrary = (ViewModelLibrary)objAuthor.Children.Single();
            objLibrary.IsExpanded = true;
            var objClassification = (ViewModelProductClassification)objLibrary.Children.Single();
            Assert.Equal("P2", objClassification.Products.Single().PartNumber);
            objClassification.IsExpanded = true;
            var objSeats = (ViewModelProductClassification)objClassification.Children.Single();
            Assert.Equal("P1", objSeats.Products.Single().PartNumber);
            Assert.Equal("p1.dwg", objSeats.ProductDWG2D3DGraphics.Single().FilenameDisplay);
        }

        [Fact]
        public void LocalThumbnailIsFoundAndCached()
        {
            var objProduct = ServiceCache.SearchProduct("LIB1", "P1");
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
            Assert.Equal(sThumb, ServiceCache.GetGraphicThumbnailPath("LIB1", "P1"));

            // A Revit or AutoCAD file's preview is the PNG inside it.
            var arrPng = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 7, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 };
            var sFile = Path.Combine(_objFx.Root, "preview.rfa");
            File.WriteAllBytes(sFile, new byte[] { 1, 2, 3 }.Concat(arrPng).Concat(new byte[] { 9 }).ToArray());
            Assert.Equal(arrPng, ThumbnailCreator.GetThumbnail(sFile));
        }

        [Fact]
        public void GraphicOnDiskIsUsedAndAMissingOneFails()
        {
            var objProduct = ServiceCache.SearchProduct("LIB1", "P1");
            var sGraphics = ServiceManager.GetCurrentLocationLibraryGraphicsPath(objProduct.Product.Library);
            Directory.CreateDirectory(sGraphics);
            File.WriteAllBytes(Path.Combine(sGraphics, "p1.dwg"), new byte[10]);
            Assert.True(objProduct.GraphicDWG2D3D.CheckGraphicFilename());
            Assert.Equal(Phase.Done, objProduct.GraphicDWG2D3D.GraphicDownloadPhase);

            // The RFA is neither on disk nor on a server.
            var objRFA = objProduct.GraphicRFA;
            Assert.False(objRFA.CheckGraphicFilename());
            Assert.Equal(Phase.Failed, objRFA.GraphicDownloadPhase);
        }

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
            Assert.Equal(new[] { "P1" }, Load(new LocalSearchDataLoader("oak", objFilter, SearchGraphicFilter.ALL)).Select(o => o.Number));
            // P2 has no graphic, so the RFA filter keeps P1 only.
            Assert.False(new SearchGraphicTypeFilter(SearchGraphicFilter.RFA).IsValid(ServiceCache.SearchProduct("LIB1", "P2")));

            ServiceCache.SearchProduct("LIB1", "P1").GraphicRFA.TryLoggingContentUseAsync("TEST").Wait();
            var lstRecent = Load(new LocalRecentDataLoader(objFilter, SearchGraphicFilter.ALL));
            Assert.Equal(MetroItemFactory.CreateItem(ServiceCache.SearchProduct("LIB1", "P1")), lstRecent.Single());
            Assert.Contains(lstRecent.Single(), Load(new LocalTopForYouDataLoader(objFilter, SearchGraphicFilter.ALL)));
        }
    }
}
