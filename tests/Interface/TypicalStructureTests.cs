/*
 * Tests the typical-structure rows against the sample location supplied by LocationFixture. The
 * constructor wires ServiceManager to the fixture's DAO factory and a new EntitiesFactory, then
 * resets ServiceCache and waits for its last selection, so each test starts from a fresh cache.
 * Local typicals get GUID-suffixed names, which keeps runs against the same location apart. The
 * tests check a product row's typical filtering and handles, finished-product lookup by library
 * and part number, and the naming of a copied typical.
 */
using System;
using System.Linq;
using PELRIMEX.Common.Interface.Factories;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Tests.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.Interface
{
    /// <summary>
    /// The rows of the typical-structure window over the XML DAO's sample location.
    /// </summary>
    [Collection("ServiceLogger")]
    public class TypicalStructureTests : IClassFixture<LocationFixture>
    {
        public TypicalStructureTests(LocationFixture objFx)
        {
            ServiceManager.Initialize(objFx.Factory, new EntitiesFactory { FinishedProductFactory = new ModelFinishedItemFactory(), LocalTypicalFactory = new LocalTypicalFactory(),
                LibraryTypicalFactory = new LibraryTypicalFactory(), SmartSearchFactory = new SmartSearchFactory(), SharedFolderFactory = new SharedFolderFactory() });
            ServiceCache.ResetCache();
            ServiceCache.WaitForLastSelection();
        }

        [Fact]
        public void A_product_row_offers_the_typicals_holding_it_filtered_by_main_item_and_search_and_keeps_its_handles()
        {
            var objProject = new PELRIMEXProject();
            objProject.AddProduct(new PELRIMEXProduct("P1", "h1", "LIB1", "A1"));
            var objGroup = ServiceTypical.CreateNewLocalTypicalGroup("Desks");
            string sName = "Corner desk " + Guid.NewGuid().ToString("N");
            var objTypical = ServiceManager.Current.LocalTypicalServices.CreateTypical(objGroup, sName, "with a chair", objProject, new ModelTypicalThumbnail(new byte[] { 1 }));

            // The row gets the typical's number, and SelectedTypical resolves that number back to
            // the typical; an unknown number such as "nope" resolves to null.
            var objRow = new ModelProductXTypical("h1", ServiceCache.SearchProduct("LIB1", "P1"), objTypical.Number);
            Assert.Equal(objTypical.Number, objRow.SelectedTypical.Number);
            objRow.AddHandle("h2");
            // EqualsProduct matches "p1" and "lib1" against "P1" and "LIB1" under another handle,
            // so the match ignores case and handle.
            Assert.True(objRow.HasHandle("h2") && objRow.EqualsProduct(new PELRIMEXProduct("p1", "h9", "lib1", "A1")));

            // The upper-case search still finds the mixed-case name, so filtering ignores case.
            objRow.AvailableTypicalsSearchCriteria = "CORNER";
            Assert.Contains(objRow.AvailableTypicals, t => t.Name == sName);
            objRow.AvailableTypicalsSearchCriteria = "sofa";
            Assert.Empty(objRow.AvailableTypicals);
            objRow.AvailableTypicalsSearchCriteria = null;
            objRow.SearchOnlyMainItem = true;   // the typical names no main item
            Assert.DoesNotContain(objRow.AvailableTypicals, t => t.Name == sName);
            Assert.Null(new ModelProductXTypical("h3", ServiceCache.SearchProduct("LIB1", "P1"), "nope").SelectedTypical);
        }

        [Fact]
        public void A_finished_product_found_by_library_and_part_number_knows_its_catalogue_product()
        {
            Assert.Same(ServiceCache.SearchProduct("LIB1", "P1"), ModelFinishedProduct.GetFinishedProduct("h1", "P1", "LIB1", null).ProductModel);
            Assert.Null(ModelFinishedProduct.GetFinishedProduct("h2", "NOPE", "LIB1", null));
        }

        [Fact]
        public void A_copied_typical_leaves_the_original_and_its_project_as_they_were()
        {
            var objProject = new PELRIMEXProject();
            objProject.AddProduct(new PELRIMEXProduct("P1", "h1", "LIB1", "A1"));
            string sName = "Desk " + Guid.NewGuid().ToString("N");
            var objTypical = (ModelLocalTypical)ServiceManager.Current.LocalTypicalServices.CreateTypical(ServiceTypical.CreateNewLocalTypicalGroup("Desks"), sName, "d", objProject, new ModelTypicalThumbnail(new byte[] { 1 }));
            // Mono can't bind a call beside the overload taking a WPF image, so the copy (declared last) is invoked.
            var objCopy = (ModelLocalTypical)typeof(ServiceTypical).GetMethods().Where(m => m.Name == "CreateNewLocalTypical").OrderBy(m => m.MetadataToken).Last()
                .Invoke(null, new object[] { ServiceTypical.CreateNewLocalTypicalGroup("Copies"), objTypical });
            // The copy's project is renamed with " (2)" while the original keeps its name, so the
            // copy holds a separate project object.
            Assert.Equal(new[] { sName, sName + " (2)" }, new[] { objTypical.Project.Name, objCopy.Project.Name });
            Assert.Equal("P1", ((PELRIMEXProject)objCopy.Project).Products.Single().Id);
        }
    }
}
