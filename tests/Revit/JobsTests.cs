/*
 * Tests the add-in's jobs against project documents built in code: tagging a placed family
 * instance with product data, exporting it, sizing a small sewer network and ungrouping a typical.
 * TaggedInstance builds a project, loads the family shipped beside the add-in, places one instance
 * and stores a product on it. The other tests start from that instance. Validation checks are
 * found and run by reflection through RunStandard, and Messages reads their private result list.
 * Selections and dialog answers are queued on the UI objects before a job runs, so the job reads
 * them in the order they were queued.
 */
using System.Collections;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.Utils;
using Xunit;

namespace PELRIMEX.Tests.Revit
{
    /// <summary>010's jobs run on stand-in documents built here.</summary>
    public class JobsTests
    {
        /// <summary>
        /// The family file is resolved from the folder of the assembly holding
        /// ScheduleCreationUtility; LocalPath turns the CodeBase URI into a file path.
        /// </summary>
        private static readonly string AddinDir = Path.GetDirectoryName(new System.Uri(typeof(ScheduleCreationUtility).Assembly.CodeBase).LocalPath);

        /// <summary>A project holding one instance of the shipped family at (3, 4, 0), tagged as product P-1 of library L-7.</summary>
        internal static FamilyInstance TaggedInstance(out UIApplication uiApp, string sPart = "P-1", string sLibrary = "L-7", string sAuthor = "A-9")
        {
            var app = new Application();
            Document doc = app.NewProjectDocument(string.Empty);
            // Making the new document the active UI document lets commands and checks that read
            // ActiveUIDocument work on it.
            uiApp = new UIApplication(app) { ActiveUIDocument = new UIDocument(doc) };
            Family family;
            // The test stops here if the shipped family cannot be loaded.
            Assert.True(doc.LoadFamily(Path.Combine(AddinDir, "Data", "Attributes", "SPuC_ObtenirParametre_V2_Rev2017.rfa"), out family));
            FamilyInstance inst;
            using (var t = new Transaction(doc, "Place"))
            {
                t.Start();
                // Single() requires the family to carry exactly one symbol; the instance is placed
                // with no level.
                inst = doc.Create.NewFamilyInstance(new XYZ(3, 4, 0), family.Symbols.Cast<FamilySymbol>().Single(), (Level)null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                t.Commit();
            }
            var product = new PELRIMEXProduct(sPart, "h", sLibrary, sAuthor) { Description = "Chair", OptionsDescription = "Oak", OptionsNumber = "02", GroupName = "Room 1" };
            // Writes the product's fields into the instance's extensible storage; every test after
            // this reads them back from the element.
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
            // The full part number joins Id and OptionsDescription: "P-1" + "Oak" gives "P-1Oak".
            Assert.Equal("P-1Oak", sFull);
            PELRIMEXProduct back = PELRIMEXFamilyController.FamilyInstanceToProduct(inst);
            // All seven product fields survive the round trip through the instance.
            Assert.Equal(new[] { "P-1", "L-7", "A-9", "Chair", "Oak", "02", "Room 1" }, new[] { back.Id, back.LibraryId, back.AuthorId, back.Description, back.OptionsDescription, back.OptionsNumber, back.GroupName });

            // Tagging the instance again keeps the typical name it was given.
            PELRIMEXExtensibleStorageController.SetExtensibleStorageByType(inst.Document, new[] { inst.Id }, "|Room|T-1", StorageFields.OFCD_TypicalName);
            // Naming the typical keeps the instance's other fields.
            Assert.True(PELRIMEXExtensibleStorageController.GetField(inst, StorageFields.OFCD_FullPartNumber, ref sFull));
            Assert.Equal("P-1Oak", sFull);
            // The price is stored and read back in currency.
            Element element = inst;
            // SetField takes the element by ref, so the instance is first held in an Element
            // local.
            Assert.True(PELRIMEXExtensibleStorageController.SetField(ref element, StorageFields.OFCD_Price, 12.5));
            double dPrice = 0;
            Assert.True(PELRIMEXExtensibleStorageController.GetField(inst, StorageFields.OFCD_Price, ref dPrice));
            Assert.Equal(12.5, dPrice);
            // back was read before the typical name was set, so it carries no typical name of its
            // own.
            PELRIMEXExtensibleStorageController.SetExtensibleStorage(inst, new ProductProxy(back), back);
            string sTypical = null;
            Assert.True(PELRIMEXExtensibleStorageController.GetField(inst, StorageFields.OFCD_TypicalName, ref sTypical));
            Assert.Equal("|Room|T-1", sTypical);

            // Exports the active document with an empty element set; the written file is then read
            // back.
            PELRIMEXProject project = new PELRIMEXImportExportController().ExportToProject(new ExternalCommandData(uiApp), new ElementSet());
            string sFile = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".pelrimex");
            PELRIMEX.IO.File.Parser.PELRIMEXParser.Write(project, sFile);  // what ExportToPELRIMEXFile writes once its window has named the file
            PELRIMEXProduct exported = PELRIMEX.IO.File.Parser.PELRIMEXParser.Read(sFile).GetProducts().Single();
            File.Delete(sFile);
            Assert.Equal("P-1", exported.Id);
            // Transform[3] holds the placement's x, 3 feet, scaled by the export factor for the
            // project's length unit, and is compared to 6 decimal places.
            Assert.Equal(3 * PELRIMEXRevitDocumentUtils.GetLengthExportFactor(project.LengthUnit), exported.Transform[3], 6);
        }

        /// <summary>A sanitary fixture (UHC 6) → branch pipe → collector pipe whose far end is the outlet; diameters in mm.</summary>
        private static Pipe SewerNetwork(FamilyInstance fixture, double dBranchMm, double dCollectorMm)
        {
            Document doc = fixture.Document;
            // The sanitary system type is what the fixture's system type parameter points at; the
            // water test relies on this kind to be refused.
            var sanitary = doc.Add(new PipingSystemType("Sanitary", PipeSystemType.Sanitary));
            fixture.Category = Category.Of(BuiltInCategory.OST_PlumbingFixtures);
            // The fixture contributes 6 UHC, which the check adds up along the branch and the
            // collector.
            fixture.AddParameter(new InternalDefinition("UHC", ParameterType.Number), StorageType.Double).Set(6.0);
            fixture.AddParameter(new InternalDefinition("System Type", ParameterType.Invalid), StorageType.ElementId, BuiltInParameter.RBS_SYSTEM_TYPE_PARAM).Set(sanitary.Id);
            fixture.MEPModel = new MEPModel(fixture);
            Connector outlet = fixture.MEPModel.ConnectorManager.AddConnector(new XYZ(3, 4, 0), ConnectorType.End, PipeSystemType.Sanitary, FlowDirectionType.Out);
            // The branch runs from the fixture outlet at (3, 4, 0) down to (3, 0, 0), where the
            // collector starts and runs on to (9, 0, 0).
            Pipe branch = Pipe.Create(doc, sanitary.Id, ElementId.InvalidElementId, ElementId.InvalidElementId, new XYZ(3, 4, 0), new XYZ(3, 0, 0));
            Pipe collector = Pipe.Create(doc, sanitary.Id, ElementId.InvalidElementId, ElementId.InvalidElementId, new XYZ(3, 0, 0), new XYZ(9, 0, 0));
            // Diameters are set in feet, the document's internal length unit: 100 mm / 304.8 ≈
            // 0.328 ft.
            branch.Diameter = dBranchMm / 304.8;
            collector.Diameter = dCollectorMm / 304.8;
            // Uses the first connector of each pipe as its start and the last as its end, which
            // gives fixture → branch → collector; the collector's far end is left unconnected.
            outlet.ConnectTo(branch.ConnectorManager.Connectors.Cast<Connector>().First());
            branch.ConnectorManager.Connectors.Cast<Connector>().Last().ConnectTo(collector.ConnectorManager.Connectors.Cast<Connector>().First());
            return collector;
        }

        /// <summary>
        /// Reads the private _arrValidationResult list by reflection and turns each result into its
        /// report description; renaming that field makes GetField return null, and the test then
        /// fails.
        /// </summary>
        private static string[] Messages(IDSMEPValidation validation) =>
            ((ArrayList)typeof(IDSMEPValidation).GetField("_arrValidationResult", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(validation))
                .Cast<IDSMEPValidationResult>().Select(r => r.CreateReportMessageProxy().Description).ToArray();

        private static string[] RunStandard(string sClass, string sMethod, UIApplication uiApp)
        {
            var validation = new IDSMEPValidation();
            // Finds the standard class by name in the Standards namespace and calls its public
            // static method with (ExternalCommandData, validation); the results collect in
            // validation.
            typeof(IDSMEPValidation).Assembly.GetType("PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards." + sClass).GetMethod(sMethod).Invoke(null, new object[] { new ExternalCommandData(uiApp), validation });
            return Messages(validation);
        }

        [Fact]
        public void SewerCheck_SizesBranchAndCollectorByNbr8160()
        {
            UIApplication uiApp;
            Pipe collector = SewerNetwork(TaggedInstance(out uiApp), 100, 100);
            // Picks are consumed in order, so the same collector answers both selection prompts.
            uiApp.ActiveUIDocument.Selection.Picks.AddRange(new Element[] { collector, collector });  // start pick, then no stacks
            TaskDialog.Replies.Enqueue(TaskDialogResult.CommandLink2);  // 1 %
            string[] ok = RunStandard("IDSMEPStandardSewer", "RunSewer", uiApp);
            // A passing run gives three messages: the first is for the branch and the last is for
            // the collector.
            Assert.Equal(3, ok.Length);
            Assert.EndsWith("está de acordo com o critério do número máximo de unidades de Hunter de contribuição.", ok[0]);
            Assert.EndsWith("O projeto do coletor predial está de acordo com o critério da somatória das UHC.", ok[2]);
        }

        [Fact]
        public void SewerCheck_FindsA250mmCollectorInTheTable()
        {
            UIApplication uiApp;
            // The 250 mm collector has to match its table row even though the diameter comes back
            // with floating-point noise.
            Pipe collector = SewerNetwork(TaggedInstance(out uiApp), 100, 250);  // 250 mm comes back from feet as 250.00000000000003
            uiApp.ActiveUIDocument.Selection.Picks.AddRange(new Element[] { collector, collector });
            TaskDialog.Replies.Enqueue(TaskDialogResult.CommandLink2);  // 1 %
            string[] ok = RunStandard("IDSMEPStandardSewer", "RunSewer", uiApp);
            Assert.Equal(3, ok.Length);
            Assert.EndsWith("O projeto do coletor predial está de acordo com o critério da somatória das UHC.", ok[2]);
        }

        [Fact]
        public void SewerAndWaterChecks_ReportAnUndersizedBranchAndRefuseAnotherSystemKind()
        {
            UIApplication uiApp;
            // A 40 mm branch is too small for the fixture, so the first message is a failure,
            // while the 100 mm collector is unaffected.
            Pipe collector = SewerNetwork(TaggedInstance(out uiApp), 40, 100);
            uiApp.ActiveUIDocument.Selection.Picks.AddRange(new Element[] { collector, collector });
            TaskDialog.Replies.Enqueue(TaskDialogResult.CommandLink2);
            Assert.Contains("O projeto do ramal de esgoto NÃO está de acordo", RunStandard("IDSMEPStandardSewer", "RunSewer", uiApp)[0]);

            // The same sanitary collector is handed to the water check, which answers with two
            // messages instead of sizing anything.
            uiApp.ActiveUIDocument.Selection.Picks.Add(collector);
            Assert.Equal(new[] { "O elemento selecionado não está conectado a um tipo de sistema que possue validações.", "O Sistema está vazio ou inválido." },
                RunStandard("IDSMEPStandardColdHotWater", "RunColdHotWater", uiApp));
        }

        [Fact]
        public void SewerCheck_WarnsOfAFixtureWithNoPipingSystemTypeAndGoesOn()
        {
            UIApplication uiApp;
            FamilyInstance fixture = TaggedInstance(out uiApp);
            Pipe collector = SewerNetwork(fixture, 100, 100);
            // Clearing the fixture's system type makes the sewer check add a leading warning and
            // still report the collector.
            fixture.get_Parameter(BuiltInParameter.RBS_SYSTEM_TYPE_PARAM).Set(ElementId.InvalidElementId);
            uiApp.ActiveUIDocument.Selection.Picks.AddRange(new Element[] { collector, collector });
            TaskDialog.Replies.Enqueue(TaskDialogResult.CommandLink2);
            string[] messages = RunStandard("IDSMEPStandardSewer", "RunSewer", uiApp);
            // Four messages: the warning about mixed systems, followed by the three a passing run
            // gives.
            Assert.Equal(4, messages.Length);
            Assert.StartsWith("Elementos foram conectados usando sockets de sistemas diferentes.", messages[0]);
            Assert.EndsWith("O projeto do coletor predial está de acordo com o critério da somatória das UHC.", messages[3]);
        }

        [Fact]
        public void ExplodeTypical_UngroupsThePickedTypical()
        {
            UIApplication uiApp;
            FamilyInstance inst = TaggedInstance(out uiApp);
            Group group;
            using (var t = new Transaction(inst.Document, "Group"))
            {
                t.Start();
                // The tagged instance becomes the only member of a new group, which the command
                // then picks.
                group = inst.Document.Create.NewGroup(new[] { inst.Id });
                t.Commit();
            }
            uiApp.ActiveUIDocument.Selection.Picks.Add(group);
            string sMessage = null;
            Assert.Equal(Result.Succeeded, new PELRIMEX.PlugIn.Revit.Commands.ExplodeTypical().Execute(new ExternalCommandData(uiApp), ref sMessage, new ElementSet()));
            // After ungrouping, the group element is gone from the document and the instance no
            // longer belongs to any group.
            Assert.Null(inst.Document.GetElement(group.Id));
            Assert.Equal(ElementId.InvalidElementId, inst.GroupId);
        }
    }
}
