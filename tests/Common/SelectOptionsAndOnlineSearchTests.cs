/*
 * Checks two things that feed the options and insert windows without opening either window. The
 * first is ModelFinishedProductGroup built over render files placed in the folder ProductServices
 * gives. The second is ServiceWeb.SearchAllLibraries answered by the catalogue server from files
 * written under its root. The constructor sets ServiceWeb's address to this class's fixture and
 * gives each test a freshly reset cache.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELRIMEX.Common.Interface.Factories;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.Tests.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    /// <summary>
    /// The options window's product groups with their renders, and the insert window's online search through the catalogue stand-in.
    /// </summary>
    [Collection("ServiceLogger")]
    public class SelectOptionsAndOnlineSearchTests : IClassFixture<LocationFixture>, IClassFixture<CatalogueFixture>
    {
        readonly string _sRoot;

        public SelectOptionsAndOnlineSearchTests(LocationFixture objFx, CatalogueFixture objCatalogue)
        {
            _sRoot = objCatalogue.Root;
            // ServiceWeb is set to this fixture's address again before the cache is reset.
            ServiceWeb.BaseAddress = objCatalogue.Address;
            ServiceManager.Initialize(objFx.Factory, new EntitiesFactory { FinishedProductFactory = new ModelFinishedItemFactory(), LocalTypicalFactory = new LocalTypicalFactory(),
                LibraryTypicalFactory = new LibraryTypicalFactory(), SmartSearchFactory = new SmartSearchFactory(), SharedFolderFactory = new SharedFolderFactory() });
            ServiceCache.ResetCache();
            ServiceCache.WaitForLastSelection();
        }

        [Fact]
        public void ProductsWithTheSameFinishesShareAGroupWhoseCachedRendersArePagedRoundTheList()
        {
            // Render files sit in the folder given for the author and the library, named by part
            // number, two underscores and an index.
            string sRenders = ProductServices.GetGraphicRenderRootFolder("A1", "LIB1");
            Directory.CreateDirectory(sRenders);
            File.WriteAllBytes(Path.Combine(sRenders, "P1__0.png"), new byte[] { 1 });
            File.WriteAllBytes(Path.Combine(sRenders, "P1__1.png"), new byte[] { 2 });
            // A second product that differs only in its first argument, with the same library,
            // part number and null finishes, is expected to give the same group key.
            var objGroup = new ModelFinishedProductGroup(new ModelFinishedProduct("h1", "LIB1", "P1", null));
            Assert.Equal(ModelFinishedProductGroup.GetKey(new ModelFinishedProduct("h2", "LIB1", "P1", null)), objGroup.Key);
            Assert.True(objGroup.HasMultipleThumbnails);
            // Paging wraps around: starting at render 0 of 2, Previous goes to index 1, and two
            // Next calls go to 0 and then back to 1.
            Assert.Equal(new byte[] { 1 }, objGroup.CurrentThumbnail);
            objGroup.PreviousThumbnail();
            Assert.Equal(new byte[] { 2 }, objGroup.CurrentThumbnail);
            objGroup.NextThumbnail();
            objGroup.NextThumbnail();
            Assert.Equal(new byte[] { 2 }, objGroup.CurrentThumbnail);
            // Deletes the thumbnail files ServiceCache lists for P1, so later tests find none.
            foreach (var sFile in ServiceCache.GetGraphicThumbnailCacheList("LIB1", "P1", ""))
                File.Delete(sFile);
        }

        [Fact]
        public void OnlineSearchFindsLibrariesAndProductsAndInsertsOnlyInstalledOnes()
        {
            Directory.CreateDirectory(Path.Combine(_sRoot, "Libraries/A1/LIB1"));
            Directory.CreateDirectory(Path.Combine(_sRoot, "Libraries/A2/LIB7"));
            File.WriteAllText(Path.Combine(_sRoot, "Libraries/A1/author.txt"), "Acme");
            File.WriteAllText(Path.Combine(_sRoot, "Libraries/A1/LIB1/library.txt"), "Oak chairs\n2.0");
            File.WriteAllText(Path.Combine(_sRoot, "Libraries/A1/LIB1/items.txt"), "P1;Red oak chair\nP2;Pine shelf");
            File.WriteAllText(Path.Combine(_sRoot, "Libraries/A2/LIB7/library.txt"), "Tables\n1.0");
            // LIB1's name and the descriptions of P1 and T5 contain oak; P2's description does
            // not.
            File.WriteAllText(Path.Combine(_sRoot, "Libraries/A2/LIB7/items.txt"), "T5;Oak table");
            // The window's lists are built from these; their library models hold WPF images, so the test stops at the results.
            var arrResults = ServiceWeb.SearchAllLibraries("OAK", (int)ServiceSearch.GetGraphicFilter(DisplayGraphicType.All)).OrderBy(o => o.LibraryNumber + o.PartNumber).ToArray();
            // The term is upper case while the data is mixed case, so the match ignores letter
            // case; a library hit has an empty part number, so it sorts first as LIB1|.
            Assert.Equal(new[] { "LIB1|", "LIB1|P1", "LIB7|T5" }, arrResults.Select(o => o.LibraryNumber + "|" + o.PartNumber));
            Assert.Equal("Acme", arrResults[0].AuthorName);
            // Only the product hits are wrapped, skipping the library hit at index 0.
            var lstProducts = arrResults.Skip(1).Select(o => new ModelOnlineProductGraphic(o, DisplayGraphicType.All)).ToList();
            Assert.Equal("P1", lstProducts[0].GetModelGraphic().PartNumber);
            // T5 belongs to LIB7, which the location does not hold, so it has no local graphic,
            // while P1 in LIB1 does.
            Assert.Null(lstProducts[1].GetModelGraphic());
        }
    }
}
