/*
 * Tests the Revit add-in's helpers on documents built in code. It checks the schedule family file
 * shipped next to the assembly and its resource names, and creating and removing a schedule for a
 * family's parameters. It also covers load options that keep or overwrite project values, element
 * selection filters, the search for nested family instances, and moving an old item's parameters
 * into extensible storage. Most tests start from ProjectWithScheduleFamily, whose FSR value in the
 * family is 2.5.
 */
using System.IO;
using System.Linq;
using System.Resources;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Utils;
using Xunit;

namespace PELRIMEX.Tests.Revit
{
    public class PlugInRevitTests
    {
        private static readonly string AddinDir = Path.GetDirectoryName(new System.Uri(typeof(ScheduleCreationUtility).Assembly.CodeBase).LocalPath);  // the test runner shadow-copies Location
        /// <summary>
        /// The family file used by every test that loads or nests the schedule family.
        /// </summary>
        private static string ScheduleFamily => Path.Combine(AddinDir, "Data", "Attributes", "SPuC_ObtenirParametre_V2_Rev2017.rfa");

        /// <summary>
        /// Reads a string from the add-in's own resource set, so the test follows whatever names
        /// the add-in ships with.
        /// </summary>
        private static string Resource(string sName) => new ResourceManager("PELRIMEX.PlugIn.Revit.Properties.Resources", typeof(ScheduleCreationUtility).Assembly).GetString(sName);

        /// <summary>The schedule family shipped with the add-in, loaded into a new project with one type parameter "FSR".</summary>
        private static Document ProjectWithScheduleFamily(out Family family)
        {
            Document doc = new Application().NewProjectDocument(string.Empty);
            // Fails the calling test at once if the family does not load.
            Assert.True(doc.LoadFamily(ScheduleFamily, out family));
            Document famDoc = doc.EditFamily(family);
            using (var t = new Transaction(famDoc, "FSR"))
            {
                t.Start();
                // Passing false makes FSR a type parameter, set to 2.5 in the family; the change
                // needs an open transaction.
                famDoc.FamilyManager.Set(famDoc.FamilyManager.AddParameter("FSR", BuiltInParameterGroup.PG_CONSTRUCTION, ParameterType.Text, false), "2.5");
                t.Commit();
            }
            // Reloads the edited family so the project gets FSR with the family value.
            famDoc.LoadFamily(doc, new LoadFamilyAndOverrideValues());
            return doc;
        }

        [Fact]
        public void ShippedScheduleFamily_IsWhereTheResourcesNameItAndHoldsTheirType()
        {
            // The resource path is appended to the folder as is, so it must begin with a
            // separator; backslashes are turned into the platform separator.
            Assert.True(File.Exists(AddinDir + Resource("InsertScheduleFamilyFileName").Replace('\\', Path.DirectorySeparatorChar)));
            Family family;
            Document doc = ProjectWithScheduleFamily(out family);
            // The family must hold exactly one type, named as the resource says.
            Assert.Equal(Resource("InsertScheduleTypeName"), family.Symbols.Cast<FamilySymbol>().Single().Name);
        }

        [Fact]
        public void ScheduleCreationUtility_CreatesTableOfTheFsrFamilyAndRemovesIt()
        {
            var util = new ScheduleCreationUtility();
            object oTableId = null;
            // A project without the family yields false and leaves the id at null.
            Assert.False(util.CreateAndAddSchedule(new UIDocument(new Application().NewProjectDocument(string.Empty)), new[] { "FSR" }, ref oTableId));
            Assert.Null(oTableId);

            Family family;
            var uiDoc = new UIDocument(ProjectWithScheduleFamily(out family));
            // Names missing from the family are skipped: the schedule gets FSR as its only field,
            // and the family's category.
            Assert.True(util.CreateAndAddSchedule(uiDoc, new[] { "FSR", "Not in the family" }, ref oTableId));
            var schedule = (ViewSchedule)uiDoc.Document.GetElement((ElementId)oTableId);
            Assert.Equal(family.FamilyCategory.Id, schedule.Definition.CategoryId);
            Assert.Equal(new[] { "FSR" }, Enumerable.Range(0, schedule.Definition.GetFieldCount()).Select(i => schedule.Definition.GetField(i).GetName()));

            util.RemoveSchedule(uiDoc, family.Id);  // not a schedule: left alone
            Assert.NotNull(uiDoc.Document.GetElement(family.Id));
            util.RemoveSchedule(uiDoc, oTableId);
            // Removing by the schedule's id deletes the element.
            Assert.Null(uiDoc.Document.GetElement((ElementId)oTableId));
        }

        [Fact]
        public void LoadOptions_KeepProjectValuesUnlessAskedToOverwrite()
        {
            Family family;
            Document doc = ProjectWithScheduleFamily(out family);
            Parameter param = family.Symbols.Cast<FamilySymbol>().Single().get_Parameter("FSR");
            Document famDoc = doc.EditFamily(family);

            // The project value differs from the family's 2.5, so each reload shows which value
            // wins.
            param.Set("project");
            // Default options keep the project's value.
            famDoc.LoadFamily(doc, new PELRIMEXLoadFamilyOptions());
            Assert.Equal("project", param.AsString());
            // onlySaveCopy with saveInOriginal overwrites the project value with the family value.
            famDoc.LoadFamily(doc, new PELRIMEXLoadFamilyOptions(onlySaveCopy: true, saveInOriginal: true));
            Assert.Equal("2.5", param.AsString());
            param.Set("project");
            famDoc.LoadFamily(doc, new LoadFamilyAndOverrideValues());
            Assert.Equal("2.5", param.AsString());

            FamilySource source; bool bOverwrite;
            // For a shared family the default options pick the project's copy, while onlySaveCopy
            // without saveInOriginal picks the family's copy and does not overwrite.
            new PELRIMEXLoadFamilyOptions().OnSharedFamilyFound(family, true, out source, out bOverwrite);
            Assert.Equal(FamilySource.Project, source);
            new PELRIMEXLoadFamilyOptions(onlySaveCopy: true, saveInOriginal: false).OnSharedFamilyFound(family, true, out source, out bOverwrite);
            Assert.Equal(FamilySource.Family, source);
            Assert.False(bOverwrite);
        }

        [Fact]
        public void SelectionFilters_LetOnlyTheirElementsBePicked()
        {
            Document doc = new Application().NewProjectDocument(string.Empty);
            var area = doc.Add(new Area { Area = 12 });
            var dimension = doc.Add(new Dimension(3.0));
            var wall = doc.Add(new Wall(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0)), 0.5));
            var selection = new UIDocument(doc).Selection;
            // Each pass queues all three elements as picks and expects the filter to let exactly
            // one through; the site filter accepts the area.
            foreach (var pair in new[] { new { Filter = (ISelectionFilter)new AreaSelectionFilter(), Expected = (Element)area },
                                         new { Filter = (ISelectionFilter)new DimensionSelectionFilter(), Expected = (Element)dimension },
                                         new { Filter = (ISelectionFilter)new SiteSelectionFilter(), Expected = (Element)area } })
            {
                selection.Picks.AddRange(new Element[] { area, dimension, wall });
                Assert.Equal(new[] { pair.Expected.Id }, selection.PickObjects(ObjectType.Element, pair.Filter, "pick").Select(r => r.ElementId));
            }
        }

        [Fact]
        public void NestedFamilyFunctions_FilterNestedInstancesByFamilyAndTypeName()
        {
            var app = new Application();
            // A family document made from the same file, into which the family is then loaded as a
            // nested family with two instances.
            Document famDoc = app.NewFamilyDocument(ScheduleFamily);
            Family nested;
            Assert.True(famDoc.LoadFamily(ScheduleFamily, out nested));
            FamilySymbol symbol = nested.Symbols.Cast<FamilySymbol>().Single();
            famDoc.FamilyCreate.NewFamilyInstance(XYZ.Zero, symbol, (Level)null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            famDoc.FamilyCreate.NewFamilyInstance(new XYZ(1, 0, 0), symbol, (Level)null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

            // With the flag false, the type name finds both instances. With it true, the same type
            // name finds none while the family name finds both, and an unknown family name finds
            // none.
            Assert.Equal(2, NestedFamilyFunctions.GetFilteredNestedFamilyInstances(string.Empty, "TYPE FOR THE ADAPTATIVE COLUMN", famDoc, false).Count);
            Assert.Empty(NestedFamilyFunctions.GetFilteredNestedFamilyInstances(string.Empty, "TYPE FOR THE ADAPTATIVE COLUMN", famDoc, true));
            Assert.Equal(2, NestedFamilyFunctions.GetFilteredNestedFamilyInstances(nested.Name, string.Empty, famDoc, true).Count);
            Assert.Empty(NestedFamilyFunctions.GetFilteredNestedFamilyInstances("Other", string.Empty, famDoc, false));
        }

        [Fact]
        public void UpgradeFamily_MovesAnOldItemsParametersIntoExtensibleStorage()
        {
            Family family;
            Document doc = ProjectWithScheduleFamily(out family);
            FamilySymbol symbol = family.Symbols.Cast<FamilySymbol>().Single();
            FamilyInstance inst;
            using (var t = new Transaction(doc, "Old item"))
            {
                t.Start();
                inst = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, (Level)null, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
                // The old item carries its data as type parameters; no OFCD_Author is set, which
                // is why the author comes back empty below.
                foreach (var kv in new[] { new[] { "OFCD_PartNumber", "P-1" }, new[] { "OFCD_Author_GUID", "A-9" }, new[] { "OFCD_Line_GUID", "L-7" }, new[] { "OFCD_Line", "Chairs" }, new[] { "OFCD_Description", "Chair" } })
                    symbol.AddParameter(new InternalDefinition(kv[0], ParameterType.Text), StorageType.String).Set(kv[1]);
                t.Commit();
            }

            PELRIMEXExtensibleStorageController.UpgradeFamily(inst);

            var values = new[] { StorageFields.OFCD_PartNumber, StorageFields.OFCD_PartNumberMirrored, StorageFields.OFCD_Description, StorageFields.OFCD_Line, StorageFields.OFCD_Line_GUID, StorageFields.OFCD_Author, StorageFields.OFCD_Author_GUID }
                .Select(f => { string v = null; Assert.True(PELRIMEXExtensibleStorageController.GetField(inst, f, ref v)); return v; });
            // The expected values follow the field order: the part number twice (the mirrored
            // field repeats it), then description, line, line GUID, an empty author and the author
            // GUID.
            Assert.Equal(new[] { "P-1", "P-1", "Chair", "Chairs", "L-7", "", "A-9" }, values);
        }
    }
}
