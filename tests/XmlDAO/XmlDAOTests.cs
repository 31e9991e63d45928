/*
 * Exercises the XML-backed data layer end to end on a throwaway sample location under the temp
 * folder. LocationFixture writes locations.xml and a texture, and points XDG_CONFIG_HOME into its
 * root. It starts ServiceManager over an XmlDAOFactory and downloads LIB1 of author A1 through a
 * Downloader that writes the library's XML files. The tests read and write through the
 * LocationManager services and drive SingleDepthXmlDB and SingleTreeLevelXmlDB directly on files
 * under db/. Because one fixture is shared by a whole test class, tests that add a location remove
 * it in finally, and tests that damage a file restore it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using PELRIMEX.Core.DAO.XmlDAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Errors;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Parser;
using Xunit;

namespace PELRIMEX.Tests.XmlDAO
{
    /// <summary>
    /// Writes a sample location (one author, one library with products, options, classifications,
    /// tags, a family and a texture) to a temp folder and starts the core on it the way the program
    /// does: ServiceManager over an XmlDAOFactory.
    /// </summary>
    public class LocationFixture
    {
        /// <summary>
        /// A fresh folder per fixture instance, so runs never share files; the N format gives 32
        /// hex digits without dashes.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "xmldao-" + Guid.NewGuid().ToString("N"));
        public readonly ILOCATION Location;
        public readonly LocationManager Manager;
        public readonly XmlDAOFactory Factory;

        /// <summary>
        /// The folder the download puts LIB1's files in, under
        /// loc/Libraries/&lt;author&gt;/&lt;library&gt;/Common; tests use it to find library.idx
        /// and tags.xml.
        /// </summary>
        public string LibPath { get { return Path.Combine(Root, "loc", "Libraries", "A1", "LIB1", "Common"); } }

        /// <summary>
        /// Creates any missing parent folders first, then overwrites the file at the path relative
        /// to Root.
        /// </summary>
        public void Write(string sRelative, string sXml)
        {
            string sPath = Path.Combine(Root, sRelative);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sXml);
        }

        public LocationFixture()
        {
            // The location number gets a new Guid so it is unique; its path is loc under the root,
            // with read-write access so typicals, tags and searches can be saved there.
            Write("locations.xml", "<locations><location number='L" + Guid.NewGuid().ToString("N") + "' name='Main' path='" + Path.Combine(Root, "loc") + "' access='rw'/></locations>");
            // Texture T1 of author A1, which the layer of product P1 refers to.
            Write("loc/Textures/A1/T1.xml", "<XmlTexture Classes='wood' Glossiness='0.5'><Image FileName='t1.png' FileSize='7'/></XmlTexture>");

            // Set before the factory is built, so per-user files under the application-data folder
            // land inside the root instead of the real config folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            Factory = new XmlDAOFactory(Path.Combine(Root, "locations.xml"), new PELRIMEXParser());
            // The fixture's own factories stand in for the UI's entity types; one SearchFactory
            // serves both smart searches and shared folders.
            ServiceManager.Initialize(Factory, new EntitiesFactory { LocalTypicalFactory = new TypicalFactory(), SmartSearchFactory = new SearchFactory(), SharedFolderFactory = new SearchFactory() });
            Location = ServiceManager.Current.LocationServices.GetMainLocation();
            // The manager owns the per-location services the tests call.
            Manager = ServiceManager.Current.GetManager(Location);
            // Every test reads LIB1, so the download must succeed here.
            Assert.True(Manager.LibraryServices.DownloadLibrary("A1", "LIB1", new Downloader(this)));
        }

        /// <summary>
        /// Puts the sample library's files in the folder the library is downloaded to and lists it in the
        /// location's authors.xml, as a download does.
        /// </summary>
        class Downloader : ILibraryDownloader
        {
            LocationFixture _objFx;
            public Downloader(LocationFixture objFx) { _objFx = objFx; }

            /// <summary>
            /// Writes authors.xml at the location root and every library file under sLib, the
            /// folder the library services pass in, then reports the download as done.
            /// </summary>
            public bool DownloadLibraryMetadata(ILOCATION objLocation, string sAuthorNumber, string sLibraryNumber, string sLib)
            {
                // LIB1 has code CH and pricing on; the catalogue-code test looks it up as
                // lower-case "ch".
                _objFx.Write("loc/authors.xml", "<authors><author nb='A1' nm='Acme' mcode='ACM' tex='true'><library nb='LIB1' nm='Chairs' code='CH' pricing='true' pricedate='20250101000000'/></author></authors>");
                // P1 has rule R1, a 2D drawing, a family file and layer 1 with texture T1; P1 was
                // last modified earlier than P2, which the date-range load relies on.
                _objFx.Write(Path.Combine(sLib, "library.xml"), "<library>" +
                    "<prod pn='P1' desc='Red oak chair' rule='R1' w='600' lmod='20200101000000'><dwg2d fn='p1.dwg' size='10'/><rfa fn='p1.rfa' ftype='Chair'/><tlay nb='1' texture='T1'/></prod>" +
                    "<prod pn='P2' desc='Steel table' lmod='20230101000000'/></library>");
                // C2 is nested in C1, so P1's classification has C1 as its parent, while P2 sits
                // directly in the root C1.
                _objFx.Write(Path.Combine(sLib, "classifications.xml"), "<classifications><class nb='C1' nm='Furniture'><class nb='C2' nm='Seats'><prod pn='P1'/></class><prod pn='P2'/></class></classifications>");
                _objFx.Write(Path.Combine(sLib, "tags.xml"), "<tags><tag nm='wood'><prod pn='P1'/></tag><tag nm='metal'><prod pn='P2'/></tag></tags>");
                // Family F1's parameter Seat holds Leather for P1.
                _objFx.Write(Path.Combine(sLib, "families.xml"), "<families><family guid='F1' nm='Chairs'><param nm='Seat'><val pn='P1' v='Leather'/></param></family></families>");
                _objFx.Write(Path.Combine(sLib, "options", "OPT_O1.xml"), "<options><opt nb='O1' dsp='01' desc='Oak'/></options>");
                _objFx.Write(Path.Combine(sLib, "options", "OPT_O2.xml"), "<options><opt nb='O2' dsp='02' desc='Walnut'/></options>");
                // Group G1 links options O1 then O2, so Options[0] is O1 and Options[1] is O2.
                _objFx.Write(Path.Combine(sLib, "groups", "OPTG_G1.xml"), "<groups><grp nb='G1' nm='Wood'><lnko onb='O1'/><lnko onb='O2'/></grp></groups>");
                // Rule R1 uses group G1; P1 refers to R1.
                _objFx.Write(Path.Combine(sLib, "rules", "OPTR_R1.xml"), "<rules><rule nb='R1' desc='Chair finish'><lnkg gnb='G1'/></rule></rules>");
                // A limitation on R1 whose allowed option is O2.
                _objFx.Write(Path.Combine(sLib, "limitations", "OPTL_R1.xml"), "<limitations><lim rule='R1' limiterOrder='0' limiterNumber='O1' allowedOrder='1' allowedNumber='O2'/></limitations>");
                _objFx.Write(Path.Combine(sLib, "prices", "zones.xml"), "<zones metadate='20240101000000'><zone nb='Z1' nm='Europe'/></zones>");
                _objFx.Write(Path.Combine(sLib, "prices", "products.xml"), "<prices><price pn='P1' zone='Z1' v='100'/></prices>");
                // Only O2 of G1 has a price in Z1: 10, as a percentage; O1 has none, which the
                // pricing test reads as null.
                _objFx.Write(Path.Combine(sLib, "prices", "options.xml"), "<prices><price grp='G1' opt='O2' zone='Z1' v='10' pct='true'/></prices>");
                return true;
            }
        }

        /// <summary>
        /// Resolved through the services on each read, not cached in the fixture.
        /// </summary>
        public ILIBRARY Library
        {
            get { return Manager.LibraryServices.GetLibrary("LIB1", Manager.AuthorServices.GetAuthor("A1")); }
        }

        /// <summary>
        /// Minimal concrete subclasses so the core can build typical groups, typicals and inbox
        /// packages; Typical passes t before p to the base constructor.
        /// </summary>
        class Group : ALocalTypicalGroup { public Group(string sNumber, string sName) : base(sNumber, sName) { } }
        class Typical : ALocalTypical { public Typical(ALocalTypicalGroup g, string n, string s, string d, IProject p, IThumbnail t) : base(g, n, s, d, t, p) { } }
        class Package : ATypicalInboxPackage { public Package(string n, string p, string c, string a) : base(n, p, c, a) { } }

        class TypicalFactory : ILocalTypicalFactory
        {
            public ALocalTypicalGroup CreateGroupInstance(string sNumber, string sName) { return new Group(sNumber, sName); }
            public ALocalTypical CreateTypicalInstance(ALocalTypicalGroup g, string n, string s, string d, IProject p, IThumbnail t) { return new Typical(g, n, s, d, p, t); }
            public ATypicalInboxPackage CreateInboxPackage(string n, string p, string c, string a) { return new Package(n, p, c, a); }
        }

        /// <summary>
        /// One class plays both smart search and shared folder; every member is a plain settable
        /// property.
        /// </summary>
        class SmartSearch : ISharedSmartSearch, ISharedFolder
        {
            public string Number { get; set; }
            public string Name { get; set; }
            public ISearch Search { get; set; }
            public ILOCATION Location { get; set; }
            public ISharedFolder Parent { get; set; }
            public bool IsVisible { get; set; }
        }

        class SearchFactory : ISmartSearchFactory, ISharedFolderFactory
        {
            public ISmartSearch CreateSmartSearch(string n, string s, ISearch objSearch, ILOCATION l) { return new SmartSearch { Number = n, Name = s, Search = objSearch, Location = l }; }
            public ISharedSmartSearch CreateSharedSmartSearch(string n, string s, ISearch objSearch, ILOCATION l) { return new SmartSearch { Number = n, Name = s, Search = objSearch, Location = l }; }
            public ISharedFolder CreateSharedFolder(string n, string s, ILOCATION l) { return new SmartSearch { Number = n, Name = s, Location = l }; }
            /// <summary>
            /// A sub-folder takes its location from its parent.
            /// </summary>
            public ISharedFolder CreateSharedFolder(string n, string s, ISharedFolder p) { return new SmartSearch { Number = n, Name = s, Location = p.Location, Parent = p }; }
        }
    }

    public class XmlDAOTests : IClassFixture<LocationFixture>
    {
        readonly LocationFixture _objFx;

        public XmlDAOTests(LocationFixture objFx) { _objFx = objFx; }

        [Fact]
        public void OpensLocationAndListsAuthorsAndLibraries()
        {
            List<IAUTHOR> lstAuthors = new List<IAUTHOR>();
            // Fills the empty list handed in, so Single proves there is exactly one author.
            _objFx.Manager.AuthorServices.LoadAuthors(lstAuthors);
            Assert.Equal("Acme", lstAuthors.Single().Name);
            Assert.Equal("Acme", AuthorServices.FindAuthorName("A1"));

            List<ILIBRARY> lstLibraries = new List<ILIBRARY>();
            _objFx.Manager.LibraryServices.LoadLibraries(lstLibraries, lstAuthors[0]);
            Assert.Equal("Chairs", lstLibraries.Single().Name);
            Assert.True(lstLibraries[0].IsPricingON);
            // Lower-case "ch" still finds LIB1, whose code is CH.
            Assert.Equal("LIB1", _objFx.Manager.LibraryServices.GetLibraryByCatalogCode("ch", lstAuthors[0]).Number);
            // An unknown author number gives null rather than throwing.
            Assert.Null(_objFx.Manager.AuthorServices.GetAuthor("nobody"));
        }

        [Fact]
        public void ReadsProductsWithOptionsTexturesAndClassifications()
        {
            IPRODUCT objProduct = _objFx.Manager.ProductServices.GetProduct("P1", _objFx.Library);
            Assert.Equal("Red oak chair", objProduct.Description);
            Assert.Equal("p1.dwg", objProduct.DWG2D.Filename);
            Assert.Equal(10, objProduct.DWG2D.FileSize);
            Assert.Equal("Chair", objProduct.RFA.FamilyType);
            // Only the leaf class C2 is listed for P1; its Parent link reaches C1.
            Assert.Equal("C2", objProduct.Classifications.Single().Number);
            Assert.Equal("C1", objProduct.Classifications[0].Parent.Number);

            IOPTION_GROUP objGroup = objProduct.Rule.Groups.Single();
            Assert.Equal(new[] { "Oak", "Walnut" }, objGroup.Options.Select(objItem => objItem.Description));
            // Limitations are fetched per rule; R1 has one.
            IOPTION_LIMITATION objLimitation = _objFx.Manager.OptionServices.GetLimitations(objProduct.Rule).Single();
            Assert.Equal("O2", objLimitation.AllowedOption.Number);

            ITEXTURE objTexture = objProduct.Layers.Single().Texture;
            Assert.Equal("wood", objTexture.Classes);
            Assert.Equal("t1.png", objTexture.Image.FileName);
            // Same, not Equal: the layer's texture image points at the very object the texture
            // services return for A1 and T1.
            Assert.Same(_objFx.Manager.TextureServices.GetTexture(objProduct.Library.Author, "T1"), objTexture.Image.Texture);

            List<IPRODUCT_CLASSIFICATION> lstRoots = new List<IPRODUCT_CLASSIFICATION>();
            _objFx.Manager.ProductServices.LoadClassifications(lstRoots, _objFx.Library);
            // Only roots are returned: C1 holds C2 as a child and P2 directly, P1 being filed
            // under C2.
            Assert.Equal("Seats", lstRoots.Single().Children.Single().Name);
            Assert.Equal("P2", lstRoots[0].Products.Single().PartNumber);

            List<IPRODUCT> lstProducts = new List<IPRODUCT>();
            // The range starts after P1's last-modified time but before P2's, so only P2 is
            // loaded.
            _objFx.Manager.ProductServices.LoadAllProducts(lstProducts, _objFx.Library, new DateTime(2022, 1, 1, 0, 0, 0, DateTimeKind.Utc), DateTime.UtcNow);
            Assert.Equal("P2", lstProducts.Single().PartNumber);
            // Family found by product, then parameter Seat, then the value for part number P1.
            Assert.Equal("Leather", _objFx.Manager.ProductServices.GetFamilyByProdPartNumber(_objFx.Library, objProduct).GetParameter("Seat").GetValue("P1"));
        }

        [Fact]
        public void CreatesSavesAndRemovesLocalTypicals()
        {
            // Typicals come from the global ServiceManager, not the fixture's location manager.
            ILocalTypicalServices objServices = ServiceManager.Current.LocalTypicalServices;
            ALocalTypicalGroup objGroup = objServices.CreateTypicalGroup("Office");
            PELRIMEXProject objProject = new PELRIMEXProject { Name = "Desk set", Description = "d" };
            ALocalTypical objTypical = objServices.CreateTypical(objGroup, "Desk set", "Two desks", objProject, new Thumbnail());
            Assert.NotNull(objTypical);
            // Found under the lower-case name, so the name match ignores case.
            Assert.True(objServices.HasTypical("desk set"));

            // Refresh drops the DAO's in-memory state so the load below reflects storage.
            _objFx.Factory.LocalTypicalDAO.Refresh();
            List<ALocalTypicalGroup> lstGroups = new List<ALocalTypicalGroup>();
            objServices.LoadTypicalGroups(lstGroups);
            List<ALocalTypical> lstTypicals = new List<ALocalTypical>();
            _objFx.Factory.LocalTypicalDAO.LoadTypicals(lstGroups.Single(), lstTypicals, false);
            Assert.Equal("Desk set", lstTypicals.Single().Name);

            objServices.RemoveLocalTypical(objTypical);
            // Removal is seen both by HasTypical and by a direct load through the DAO.
            Assert.False(objServices.HasTypical("Desk set"));
            lstTypicals.Clear();
            _objFx.Factory.LocalTypicalDAO.LoadTypicals(lstGroups.Single(), lstTypicals, false);
            Assert.Empty(lstTypicals);
        }

        /// <summary>
        /// Stub thumbnail: each call builds a new three-byte array, and the stream wraps its own
        /// copy.
        /// </summary>
        class Thumbnail : IThumbnail
        {
            public Stream GetNewImageStreamInstance() { return new MemoryStream(AsArray()); }
            public bool IsValid() { return true; }
            public byte[] AsArray() { return new byte[] { 1, 2, 3 }; }
        }

        /// <summary>
        /// Builds a single Contains condition on objField with sTerm and runs it through
        /// SearchAllConditions with the ALL graphic filter; uses the fixture's manager unless one
        /// is given.
        /// </summary>
        ISearch Search(ISearchField objField, string sTerm, LocationManager objManager = null)
        {
            // AvaliableCriterias is spelled as the API has it; First throws if the field has no
            // Contains criterion.
            ISearchCriteria objCriteria = objField.CriteriaType.AvaliableCriterias.First(objItem => objItem.Name == "Contains");
            return (objManager ?? _objFx.Manager).SearchServices.SearchAllConditions(new List<SearchCondition> { new SearchCondition(objField, objCriteria, sTerm) }, SearchGraphicFilter.ALL);
        }

        /// <summary>
        /// Looks a search field up by its display name; First throws if none matches.
        /// </summary>
        ISearchField Field(string sName)
        {
            List<ISearchField> lstFields = new List<ISearchField>();
            SearchServices.LoadAllFields(lstFields);
            return lstFields.First(objItem => objItem.Name == sName);
        }

        [Fact]
        public void SearchesTheLibraryIndexByTextAndByField()
        {
            // The default field matches description text, and "oak" occurs only in P1's
            // description.
            Assert.Equal(new[] { "P1" }, Search(SearchServices.DefaultField, "oak").Results.Select(objItem => objItem.Item.Identifier));
            // Searching leaves an index file, library.idx, in the library folder.
            Assert.True(File.Exists(Path.Combine(_objFx.LibPath, "library.idx")));
            Assert.Equal(new[] { "P2" }, Search(Field("Item Description"), "steel").Results.Select(objItem => objItem.Item.Identifier));
            // The description field does not match part numbers, so "P2" finds nothing there.
            Assert.Empty(Search(Field("Item Description"), "P2").Results);
            Assert.Equal(new[] { "P2" }, Search(Field("Item Name/ID"), "P2").Results.Select(objItem => objItem.Item.Identifier));
        }

        [Fact]
        public void LibraryOfALocationAddedLaterIsSearched()
        {
            // Copied by hand into a folder then added in Preferences: never downloaded.
            _objFx.Write("shared/authors.xml", "<authors><author nb='A2' nm='Bolt'><library nb='LIB2' nm='Desks'/></author></authors>");
            // The new location gets its own authors.xml and library, and nothing is recorded as
            // downloaded.
            _objFx.Write("shared/Libraries/A2/LIB2/Common/library.xml", "<library><prod pn='D1' desc='Standing desk'/></library>");
            LocationServices objLocations = ServiceManager.Current.LocationServices;
            // Read-only access; the search only reads.
            objLocations.SaveNewLocation("Shared", Path.Combine(_objFx.Root, "shared"), LocationAccess.Read);
            List<ILOCATION> lstLocations = new List<ILOCATION>();
            objLocations.LoadLocations(lstLocations);
            ILOCATION objShared = lstLocations.Single(objItem => objItem.Name == "Shared");
            try
            {
                // Searched through the new location's own manager, which finds D1 by its
                // description.
                Assert.Equal(new[] { "D1" }, Search(SearchServices.DefaultField, "desk", ServiceManager.Current.GetManager(objShared)).Results.Select(objItem => objItem.Item.Identifier));
            }
            finally
            {
                // Removed in finally so later tests in this class see only the fixture's location.
                objLocations.RemoveLocation(objShared.Number);
            }
        }

        /// <summary>
        /// Adds a location holding two authors whose libraries have the same number, each with a
        /// product P1 and an option O1 described after the author; removed again by the caller.
        /// </summary>
        ILOCATION AddTwoAuthorsLocation(string sName)
        {
            // Both authors have a library numbered LIB1, and each library holds P1 and O1, so only
            // the author tells them apart.
            _objFx.Write(sName + "/authors.xml", "<authors><author nb='A1' nm='Acme'><library nb='LIB1' nm='Chairs'/></author><author nb='A2' nm='Bolt'><library nb='LIB1' nm='Desks'/></author></authors>");
            foreach (string sAuthor in new[] { "A1", "A2" })
            {
                // Each author gets its own library folder under Libraries/<author>/LIB1/Common.
                string sLib = sName + "/Libraries/" + sAuthor + "/LIB1/Common/";
                _objFx.Write(sLib + "library.xml", "<library><prod pn='P1' desc='" + sAuthor + " item'/></library>");
                _objFx.Write(sLib + "options/OPT_O1.xml", "<options><opt nb='O1' dsp='01' desc='" + sAuthor + " finish'/></options>");
            }
            LocationServices objLocations = ServiceManager.Current.LocationServices;
            objLocations.SaveNewLocation(sName, Path.Combine(_objFx.Root, sName), LocationAccess.Read);
            List<ILOCATION> lstLocations = new List<ILOCATION>();
            objLocations.LoadLocations(lstLocations);
            // Single throws if the name was already in use, so each caller passes its own name.
            return lstLocations.Single(objItem => objItem.Name == sName);
        }

        ILIBRARY Library(LocationManager objManager, string sAuthor)
        {
            // Picks LIB1 of the given author in that manager's location.
            return objManager.LibraryServices.GetLibrary("LIB1", objManager.AuthorServices.GetAuthor(sAuthor));
        }

        [Fact]
        public void OptionsOfTwoAuthorsWithTheSameLibraryNumberStayApart()
        {
            ILOCATION objLocation = AddTwoAuthorsLocation("twoauthors-options");
            try
            {
                LocationManager objManager = ServiceManager.Current.GetManager(objLocation);
                Assert.Equal("A1 finish", objManager.OptionServices.GetOption(Library(objManager, "A1"), "O1").Description);
                // Same library and option numbers but different descriptions: option lookups are
                // told apart by author as well.
                Assert.Equal("A2 finish", objManager.OptionServices.GetOption(Library(objManager, "A2"), "O1").Description);
            }
            finally
            {
                ServiceManager.Current.LocationServices.RemoveLocation(objLocation.Number);
            }
        }

        [Fact]
        public void DissociatingATagLeavesTheSamePartNumberOfAnotherLibraryTagged()
        {
            ILOCATION objLocation = AddTwoAuthorsLocation("twoauthors-tags");
            try
            {
                LocationManager objManager = ServiceManager.Current.GetManager(objLocation);
                // The tag DAO is per location; here it is the two-author one.
                PELRIMEX.Core.DAO.IUserTagDAO objDAO = _objFx.Factory.GetUserTagDAO(objLocation);
                IPRODUCT objP1OfA1 = objManager.ProductServices.GetProduct("P1", Library(objManager, "A1"));
                IPRODUCT objP1OfA2 = objManager.ProductServices.GetProduct("P1", Library(objManager, "A2"));
                objDAO.Associate(objP1OfA2, "spare");
                objDAO.Associate(objP1OfA1, "spare");
                // Tagging both P1s and untagging only A1's checks that a tag is stored per
                // library, not by part number alone.
                objDAO.Dissociate(objP1OfA1, "spare");
                ISearch objSearch = Search(Field("User Tags"), "spare", objManager);
                Assert.NotEmpty(objSearch.Results);
                // Every remaining hit is the P1 of author A2.
                Assert.All(objSearch.Results, objItem => Assert.Equal("A2", objItem.Item.Library.Author.Number));
            }
            finally
            {
                ServiceManager.Current.LocationServices.RemoveLocation(objLocation.Number);
            }
        }

        [Fact]
        public void AssociatesAndDissociatesUserTags()
        {
            IPRODUCT objProduct = _objFx.Manager.ProductServices.GetProduct("P2", _objFx.Library);
            PELRIMEX.Core.DAO.IUserTagDAO objDAO = _objFx.Factory.GetUserTagDAO(_objFx.Location);
            objDAO.Associate(objProduct, "favourite-table");
            Assert.True(objDAO.IsAssociated(objProduct, "favourite-table"));
            List<string> lstTags = new List<string>();
            objDAO.LoadUserTags(lstTags, objProduct);
            Assert.Equal(new[] { "favourite-table" }, lstTags);
            // Contains on User Tags matches "favourite" inside the tag favourite-table.
            Assert.Equal(new[] { "P2" }, Search(Field("User Tags"), "favourite").Results.Select(objItem => objItem.Item.Identifier));

            objDAO.Dissociate(objProduct, "favourite-table");
            Assert.False(objDAO.IsAssociated(objProduct, "favourite-table"));
        }

        [Fact]
        public void SavesAndReadsBackSmartSearchesAndFavorites()
        {
            // Condition on the library field, with its first criterion and the LIB1 object itself
            // as the term.
            SearchCondition objCondition = new SearchCondition(SearchServices.LibraryField, SearchServices.LibraryField.CriteriaType.AvaliableCriterias[0], _objFx.Library);
            ISearch objSearch = new AllConditionsSearch(new List<SearchCondition> { objCondition }, SearchServices.GetFilterStrategy(SearchGraphicFilter.ALL));
            ISmartSearch objSaved = _objFx.Manager.SmartSearchServices.SaveNewSearch(objSearch, "Chairs only");

            List<ISmartSearch> lstSearches = new List<ISmartSearch>();
            _objFx.Manager.SmartSearchServices.LoadSmartSearches(lstSearches);
            ISmartSearch objRead = lstSearches.Single(objItem => objItem.Number == objSaved.Number);
            Assert.Equal("Chairs only", objRead.Name);
            // On load, the stored term comes back as a library object with number LIB1.
            Assert.Equal("LIB1", ((ILIBRARY)objRead.Search.Conditions.Single().OriginalTerm).Number);
            // RefreshResults runs the stored search in the fixture's location; the library
            // condition matches both P1 and P2.
            objRead.Search.RefreshResults(_objFx.Location);
            Assert.Equal(2, objRead.Search.Results.Count);

            PELRIMEXFavoriteGroup objGroup = new PELRIMEXFavoriteGroup("G1", "Mine", false);
            _objFx.Factory.FavoriteDAO.SaveGroup(objGroup);
            List<PELRIMEXFavoriteGroup> lstGroups = new List<PELRIMEXFavoriteGroup>();
            _objFx.Factory.FavoriteDAO.LoadGroups(lstGroups, false);
            Assert.Equal("Mine", lstGroups.Single().Name);
        }

        [Fact]
        public void PricesProductsAndOptionsPerZone()
        {
            PricingServices objPricing = _objFx.Manager.PricingServices;
            List<IEDITABLE_PRICE_ZONE> lstZones = new List<IEDITABLE_PRICE_ZONE>();
            objPricing.LoadPriceZones(lstZones, _objFx.Library);
            IPRODUCT objProduct = _objFx.Manager.ProductServices.GetProduct("P1", _objFx.Library);
            // 100 is P1's price in zone Z1 from prices/products.xml.
            Assert.Equal(100, objPricing.GetProductPrice(objProduct, lstZones.Single()));

            IOPTION_GROUP objGroup = objProduct.Rule.Groups[0];
            // Options[1] is O2, priced 10 in Z1 and flagged as a percentage; Options[0] is O1,
            // which has no price info.
            Assert.Equal(10, objPricing.GetOptionPrice(_objFx.Library, objGroup, objGroup.Options[1], lstZones[0]));
            Assert.True(objPricing.GetIsPercentageOptionPrice(_objFx.Library, objGroup, objGroup.Options[1], lstZones[0]));
            Assert.Null(objPricing.GetOptionPriceInfo(_objFx.Library, objGroup, objGroup.Options[0], lstZones[0]));
            // LIB1 is the only library listed with pricing metadata updates.
            Assert.Equal("LIB1", objPricing.GetAvailablePricesMetadataUpdates().Single().Number);
        }

        [Fact]
        public void LogsUsesAndSharesItemsInFolders()
        {
            ILIBRARY_ITEM objP1 = _objFx.Manager.ProductServices.GetProduct("P1", _objFx.Library);
            ILIBRARY_ITEM objP2 = _objFx.Manager.ProductServices.GetProduct("P2", _objFx.Library);
            StatisticsServices objStatistics = _objFx.Manager.StatisticsServices;
            // P2 is used alone once, then P1 twice with P2 alongside, so P1 (two uses) ranks above
            // P2 (one) and P1 is related to P2.
            objStatistics.LogUse(new List<ILIBRARY_ITEM>(), objP2);
            objStatistics.LogUse(new List<ILIBRARY_ITEM> { objP2 }, objP1);
            objStatistics.LogUse(new List<ILIBRARY_ITEM> { objP2 }, objP1);
            List<ILIBRARY_ITEM> lstItems = new List<ILIBRARY_ITEM>();
            objStatistics.LoadTopItems(lstItems, 0, 10);
            Assert.Equal(new[] { "P1", "P2" }, lstItems.Select(objItem => objItem.Identifier));
            lstItems.Clear();
            objStatistics.LoadRelatedItems(lstItems, objP2, 0, 10);
            Assert.Equal("P1", lstItems.Single().Identifier);

            SharedFolderServices objFolders = _objFx.Manager.SharedFolderServices;
            ISharedFolder objFolder = objFolders.CreateNewSharedFolder("Team");
            objFolders.AddItem(objFolder, objP1);
            // Adding the same item to a folder twice throws.
            Assert.Throws<ItemAlreadyAddedToFolderException>(() => objFolders.AddItem(objFolder, objP1));
            lstItems.Clear();
            // The folder is fetched again by number, so the items are read back rather than taken
            // from the object in hand.
            objFolders.LoadFolderItems(objFolders.GetSharedFolder(objFolder.Number), lstItems);
            Assert.Equal("P1", lstItems.Single().Identifier);
            // A folder that still holds items cannot be removed.
            Assert.Throws<FolderNotEmptyException>(() => objFolders.RemoveFolder(objFolder));
            objFolders.RemoveItem(objFolder, objP1);
            objFolders.RemoveFolder(objFolder);
            List<ISharedFolder> lstRoots = new List<ISharedFolder>();
            objFolders.LoadRootFolders(lstRoots);
            // The fixture's location has no other shared folders, so none are left.
            Assert.Empty(lstRoots);
        }

        [Fact]
        public void MissingAndCorruptFiles()
        {
            // A missing tags file gives no tags; a part number not in the library gives null.
            Directory.Move(Path.Combine(_objFx.LibPath, "tags.xml"), Path.Combine(_objFx.LibPath, "tags.bak"));
            try
            {
                List<IPRODUCT_TAG> lstTags = new List<IPRODUCT_TAG>();
                _objFx.Manager.ProductServices.LoadProductTags(lstTags, _objFx.Manager.ProductServices.GetProduct("P1", _objFx.Library));
                Assert.Empty(lstTags);
            }
            finally
            {
                // Restored in finally so later tests still find the tags.
                Directory.Move(Path.Combine(_objFx.LibPath, "tags.bak"), Path.Combine(_objFx.LibPath, "tags.xml"));
            }
            Assert.Null(_objFx.Manager.ProductServices.GetProduct("nope", _objFx.Library));

            string sFamilies = Path.Combine(_objFx.LibPath, "families.xml");
            string sGood = File.ReadAllText(sFamilies);
            // Writes truncated XML; clearing the cache makes the next read parse the file again
            // instead of reusing the copy loaded earlier.
            File.WriteAllText(sFamilies, "<families><family guid='F1'");
            AXmlDB.ClearAllCache();
            try
            {
                // The parse error reaches the caller as an XmlException.
                Assert.Throws<System.Xml.XmlException>(() => _objFx.Manager.ProductServices.GetFamilyByGUID(_objFx.Library, "F1"));
            }
            finally
            {
                File.WriteAllText(sFamilies, sGood);
                // Cleared again so later tests re-read the restored file.
                AXmlDB.ClearAllCache();
            }
        }

        [Fact]
        public void AttributeSearchSkipsItemsWithoutTheAttribute()
        {
            // A rule with no description must not abort the search by description.
            _objFx.Write("db/rules.xml", "<rules><rule nb='R1'/><rule nb='R2' desc='Chair finish'/></rules>");
            // Over db/rules.xml: root element rules, entries rule, keyed by nb.
            SingleDepthXmlDB objDB = new SingleDepthXmlDB(Path.Combine(_objFx.Root, "db", "rules.xml"), "rules", "rule", "nb");
            string[] arrAttributes = { "desc" };
            // The expected hit on R2's "Chair finish" with lower-case "chair" shows that values
            // are matched without regard to case.
            Regex[] arrValues = { new Regex("chair") };
            List<string> lstFound = new List<string>();
            // The callback gets each matching node with its parent list; only the nb of each match
            // is kept.
            objDB.ExecuteOnAllNodes(arrAttributes, arrValues, (objNode, lstParents) => lstFound.Add(AXmlDB.GetStringAttribute(objNode, "nb")));
            Assert.Equal(new[] { "R2" }, lstFound);
            // GetAllNodes with the same filter returns the same single node.
            Assert.Equal("R2", AXmlDB.GetStringAttribute(objDB.GetAllNodes(arrAttributes, arrValues).Single(), "nb"));
        }

        [Fact]
        public void ItemSavedAndRemovedBeforeTheCommitIsNotWritten()
        {
            _objFx.Write("db/items.xml", "<items><item nb='A'/></items>");
            SingleDepthXmlDB objDB = new SingleDepthXmlDB(Path.Combine(_objFx.Root, "db", "items.xml"), "items", "item", "nb");
            System.Xml.XmlNode objNew = AXmlDB.CreateNewEmptyElement("item");
            AXmlDB.SetStringAttribute(objNew, "nb", "B");
            // B is only queued; nothing is written until Commit.
            objDB.SaveNode(objNew);
            // Removing B before Commit cancels its queued save, so the file keeps only A.
            objDB.RemoveNode("B");
            objDB.Commit();
            Assert.Equal(new[] { "A" }, objDB.GetAllNodes().Select(objNode => AXmlDB.GetStringAttribute(objNode, "nb")));
        }

        [Fact]
        public void NewItemWithQueuedChildrenKeepsItsOtherChildren()
        {
            // A new folder F holding a note and a new sub-folder S: saving S queues F as well.
            _objFx.Write("db/folders.xml", "<folders><folder nb='A'/></folders>");
            // A tree of folder elements keyed by nb under the root folders, where folders can
            // nest.
            SingleTreeLevelXmlDB objDB = new SingleTreeLevelXmlDB(Path.Combine(_objFx.Root, "db", "folders.xml"), "folders", new XmlTagType("folder", "nb"));
            System.Xml.XmlNode objFolder = AXmlDB.CreateNewEmptyElement("folder");
            AXmlDB.SetStringAttribute(objFolder, "nb", "F");
            // A note child of F that is not saved itself and must still be written with F.
            AXmlDB.SetStringAttribute(AXmlDB.CreateNewEmptyElement("note", objFolder), "text", "keep");
            // S is created under F; only S is saved explicitly.
            System.Xml.XmlNode objSubFolder = AXmlDB.CreateNewEmptyElement("folder", objFolder);
            AXmlDB.SetStringAttribute(objSubFolder, "nb", "S");
            objDB.SaveNode(objSubFolder);
            objDB.Commit();

            System.Xml.XmlDocument objDocument = new System.Xml.XmlDocument();
            // The file is read directly rather than through the DB, so the checks cover what
            // Commit wrote.
            objDocument.Load(Path.Combine(_objFx.Root, "db", "folders.xml"));
            Assert.NotNull(objDocument.SelectSingleNode("/folders/folder[@nb='F']/folder[@nb='S']"));
            // F was written with all its children, not only the queued sub-folder.
            Assert.NotNull(objDocument.SelectSingleNode("/folders/folder[@nb='F']/note[@text='keep']"));
        }
    }
}
