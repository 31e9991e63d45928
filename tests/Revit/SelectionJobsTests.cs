/*
 * Runs two plug-in jobs against a Revit host over the shared sample catalogue. The first gathers
 * the tagged instance inside a picked group into a project. The second imports a project whose
 * only product is not in the catalogue. The constructor re-initialises the service manager with
 * the fixture's DAO factory and model-side entity factories. It then resets the service cache and
 * waits on the last selection, so each test starts from an empty cache.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Factories;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Tests.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.Revit
{
    /// <summary>010's selection jobs over the XML DAO's sample catalogue (product P1 of library LIB1).</summary>
    [Collection("ServiceLogger")]
    public class SelectionJobsTests : IClassFixture<LocationFixture>
    {
        public SelectionJobsTests(LocationFixture objFx)
        {
            // Reuses the fixture's location DAO factory but swaps in model-side entity factories,
            // so items built during these tests are the model types the controllers work with.
            ServiceManager.Initialize(objFx.Factory, new EntitiesFactory { FinishedProductFactory = new ModelFinishedItemFactory(), LocalTypicalFactory = new LocalTypicalFactory(),
                LibraryTypicalFactory = new LibraryTypicalFactory(), SmartSearchFactory = new SmartSearchFactory(), SharedFolderFactory = new SharedFolderFactory() });
            ServiceCache.ResetCache();
            ServiceCache.WaitForLastSelection();
        }

        [Fact]
        public void SelectionForTypicalOrSearch_GathersTheTaggedItemsOfAPickedGroupAsAProject()
        {
            UIApplication uiApp;
            // TaggedInstance hands back the host through uiApp and an instance tagged with part
            // number P1, library LIB1 and author A1, which the assert below reads back from the
            // project.
            FamilyInstance inst = JobsTests.TaggedInstance(out uiApp, "P1", "LIB1", "A1");
            Document doc = inst.Document;
            Group group;
            // Grouping needs an open transaction; the group, not the instance, is what gets
            // picked, so the job has to look inside the group.
            using (var t = new Transaction(doc, "Group"))
            {
                t.Start();
                group = doc.Create.NewGroup(new[] { inst.Id });
                t.Commit();
            }
            // Queues the group as the selection the command reads.
            uiApp.ActiveUIDocument.Selection.Picks.Add(group);
            PELRIMEXProject project = null;
            System.Collections.Generic.List<PELRIMEX.Common.Interface.Models.ModelFinishedProduct> finished = null;
            // The lambda captures the project and finished-product list that Execute hands over,
            // then reports success.
            Assert.Equal(Result.Succeeded, PELRIMEXCommonController.Execute(new ExternalCommandData(uiApp), (p, l) => { project = p; finished = l; return Result.Succeeded; }));
            // Number, author and library come from the instance's tag; the handle is the
            // instance's element id written as a decimal string.
            Assert.Equal(new[] { "P1", "A1", "LIB1", inst.Id.IntegerValue.ToString() }, new[] { project.MainPartNumber, project.MainPartNumberAuthor, project.MainPartNumberLibrary, project.MainPartNumberHandle });
            // One tagged instance in the group yields exactly one finished product.
            Assert.Single(finished);
        }

        [Fact]
        public void Import_LeavesOutProductsMissingFromTheCatalogue()
        {
            UIApplication uiApp;
            JobsTests.TaggedInstance(out uiApp);
            var project = new PELRIMEXProject { Name = "Office" };
            // NOPE is not a part number of LIB1, so there is nothing to place.
            project.AddProduct(new PELRIMEXProduct("NOPE", "1", "LIB1", "A1"));
            Group group = null;
            // Import still reports success, and group stays null because no instance was placed to
            // be grouped.
            Assert.Equal(Result.Succeeded, new PELRIMEXImportExportController().DoImportProject(uiApp, project, true, ref group));
            Assert.Null(group);
            // Only the instance made by TaggedInstance is in the document, so the import added
            // none.
            Assert.Single(new FilteredElementCollector(uiApp.ActiveUIDocument.Document).OfClass(typeof(FamilyInstance)).ToElements());
        }
    }
}
