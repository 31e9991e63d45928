using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Utils;
using Xunit;

namespace PELRIMEX.Tests.Revit
{
    /// <summary>010's jobs run on stand-in documents built here.</summary>
    public class JobsTests
    {
        private static readonly string AddinDir = Path.GetDirectoryName(new System.Uri(typeof(ScheduleCreationUtility).Assembly.CodeBase).LocalPath);

        /// <summary>A project holding one instance of the shipped family at (3, 4, 0), tagged as product P-1 of library L-7.</summary>
        private static FamilyInstance TaggedInstance(out UIApplication uiApp)
        {
            var app = new Application();
            Document doc = app.NewProjectDocument(string.Empty);
            uiApp = new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) };
            Family family;
            Assert.True(doc.LoadFamily(Path.Combine(AddinDir, "Data", "Attributes", "SPuC_ObtenirParametre_V2_Rev2017.rfa"), out family));
            FamilyInstance inst;
            using (var t = new Transaction(doc, "Place"))
            {
                t.Start();
                inst = doc.Create.NewFamilyInstance(new XYZ(3, 4, 0), family.Symbols.Cast<FamilySymbol>().Single(), (Level)null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }
            var product = new PELRIMEXProduct("P-1", "h", "L-7", "A-9") { Description = "Chair", OptionsDescription = "Oak", OptionsNumber = "02", GroupName = "Room 1" };
            PELRIMEXExtensibleStorageController.SetExtensibleStorage(inst, new ProductProxy(product), product);
            return inst;
        }

        [Fact]
        public void TaggedInstance_ReadsBackAsProductAndExportsWithItsPlace()
        {
            UIApplication uiApp;
            FamilyInstance inst = TaggedInstance(out uiApp);
            string sFull = null;
            Assert.True(PELRIMEXExtensibleStorageController.GetField(inst, StorageFields.OFCD_FullPartNumber, ref sFull));
            Assert.Equal("P-1Oak", sFull);
            PELRIMEXProduct back = PELRIMEXFamilyController.FamilyInstanceToProduct(inst);
            Assert.Equal(new[] { "P-1", "L-7", "A-9", "Chair", "Oak", "02", "Room 1" }, new[] { back.Id, back.LibraryId, back.AuthorId, back.Description, back.OptionsDescription, back.OptionsNumber, back.GroupName });

            PELRIMEXProject project = new PELRIMEXImportExportController().ExportToProject(new ExternalCommandData(uiApp), new ElementSet());
            PELRIMEXProduct exported = project.GetProducts().Single();
            Assert.Equal("P-1", exported.Id);
            Assert.Equal(3 * PELRIMEXRevitDocumentUtils.GetLengthExportFactor(project.LengthUnit), exported.Transform[3], 6);
        }
    }
}
