/*
 * Checks the PELRIMEX file parser with one project that touches every part of the format: units,
 * layer, phase, group, view, typical, and a product with a property, sub-product, polygon, arc,
 * spline and extrusion. The project is written and read back through a temp file and through
 * in-memory byte arrays, and two successive serialisations must give identical bytes. Other tests
 * pin culture-independent numbers, the error messages for malformed input, IProjectManager caching
 * until Refresh, and a null result for a missing file.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Data.Drawing;
using PELRIMEX.IO.File.Data.Drawing.Operation;
using PELRIMEX.IO.File.Data.Drawing.Shape;
using PELRIMEX.IO.File.Data.Drawing.Util;
using PELRIMEX.IO.File.Parser;
using Xunit;

namespace PELRIMEX.Tests.IO
{
    public class PELRIMEXParserTests
    {
        /// <summary>
        /// The values are non-default, such as millimetres, precision 3, a frozen layer, and
        /// fractional numbers. A field dropped on write or on read would then fail its matching
        /// assertion in the round-trip test.
        /// </summary>
        private static PELRIMEXProject CreateProject()
        {
            PELRIMEXProject objProject = new PELRIMEXProject { Name = "Office", Number = "T-1", Description = "desk set", MainPartNumber = "DSK-1", MainPartNumberLibrary = "L1", MainPartNumberAuthor = "A1" };
            objProject.LengthUnit.Type = ScaleUnitType.Millimeter;
            objProject.LengthUnit.Precision = 3;
            objProject.AngleUnit.Type = AngleUnitType.Radians;
            PELRIMEXProjectLayer objLayer = new PELRIMEXProjectLayer("Furniture") { Frozen = true, LineStyle = new PELRIMEXLineStyle { Width = 2 } };
            objLayer.LineStyle.Color[0] = 255;
            objProject.AddLayer(objLayer);
            objProject.AddPhase(new PELRIMEXProjectPhase("New"));
            objProject.AddGroup(new PELRIMEXProjectGroup("Desks") { Description = "all desks" });
            objProject.AddView(new PELRIMEXProjectView("Level 1") { Elevation = 1.5 });
            objProject.AddTypical(new PELRIMEXTypical("t1", "Pod", "Pods", "42", "A1", "L1"));

            PELRIMEXProduct objProduct = new PELRIMEXProduct("DSK-1", "h1", "L1", "A1") { LayerName = "Furniture", GroupName = "Desks", ViewName = "Level 1", Is3D = true, OptionsNumber = "RED", Description = "Desk" };
            // Index 3 of the transform holds a fractional value, which the German-locale test also
            // reads back.
            objProduct.Transform[3] = 12.25;
            objProduct.AddProperty(new PELRIMEXProductProperty("Rotation") { Value = "90" });
            objProduct.AddSubProduct(new PELRIMEXProduct("LEG", "h2", "L1", "A1"));
            PELRIMEXPolygon objPolygon = new PELRIMEXPolygon();
            objPolygon.AddPoint(new PELRIMEXPoint(new double[] { 0, 0, 0 }));
            objPolygon.AddPoint(new PELRIMEXPoint(new double[] { 1.5, 0, 0 }));
            PELRIMEXSpline objSpline = new PELRIMEXSpline { Degree = 3, ControlPointTolerance = 0.01 };
            objSpline.AddControlPoint(new PELRIMEXSpline.ControlPoint(new PELRIMEXPoint(new double[] { 1, 2, 3 }), 0.5));
            objSpline.AddKnot(0); objSpline.AddKnot(1);
            objProduct.Drawing = new PELRIMEXDrawing();
            objProduct.Drawing.AddShape(objPolygon);
            objProduct.Drawing.AddShape(new PELRIMEXArc { Angle = 90, Vertex = new PELRIMEXPoint(new double[] { 1, 0, 0 }), Center = new PELRIMEXPoint(new double[] { 0, 0, 0 }) });
            objProduct.Drawing.AddShape(objSpline);
            objProduct.Drawing.AddOperation(new PELRIMEXExtrusion { Height = 0.75, Plan = new PELRIMEXPlan { P1 = new PELRIMEXPoint(new double[] { 0, 0, 0 }), P2 = new PELRIMEXPoint(new double[] { 1, 0, 0 }), P3 = new PELRIMEXPoint(new double[] { 0, 1, 0 }) } });
            objProject.AddProduct(objProduct);
            return objProject;
        }

        /// <summary>
        /// Serialises to bytes, hands them back through the out parameter so callers can compare
        /// two serialisations, then parses them from a memory stream. Nesting two calls writes an
        /// already-read project a second time.
        /// </summary>
        private static PELRIMEXProject WriteAndRead(PELRIMEXProject objProject, out byte[] arrWritten)
        {
            arrWritten = PELRIMEXParser.ToByteArray(objProject);
            using (MemoryStream objStream = new MemoryStream(arrWritten))
                return PELRIMEXParser.Read(objStream);
        }

        [Fact]
        public void ProjectReadWrittenAndReadAgainKeepsItsContent()
        {
            string sPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pelrimex");
            // This first pass uses the path overloads, so the project goes through a disk file
            // before the in-memory passes.
            PELRIMEXParser.Write(CreateProject(), sPath);
            PELRIMEXProject objRead = PELRIMEXParser.Read(sPath);
            File.Delete(sPath);
            byte[] arrFirst, arrSecond;
            // arrFirst serialises the disk-read project and arrSecond serialises its reread, so
            // any field that read and write do not map the same way shows up as a byte difference.
            PELRIMEXProject objAgain = WriteAndRead(WriteAndRead(objRead, out arrFirst), out arrSecond);

            Assert.Equal(arrFirst, arrSecond);
            Assert.Equal("Office", objAgain.Name);
            Assert.Equal("DSK-1", objAgain.MainPartNumber);
            Assert.Equal(ScaleUnitType.Millimeter, objAgain.LengthUnit.Type);
            Assert.Equal(3, objAgain.LengthUnit.Precision);
            Assert.Equal(AngleUnitType.Radians, objAgain.AngleUnit.Type);
            Assert.True(objAgain.GetLayers()[0].Frozen);
            Assert.Equal(255, objAgain.GetLayers()[0].LineStyle.Color[0]);
            Assert.Equal("New", objAgain.GetPhases()[0].Name);
            Assert.Equal("all desks", objAgain.GetGroups()[0].Description);
            Assert.Equal(1.5, objAgain.GetViews()[0].Elevation);
            Assert.Equal("Pods", objAgain.GetTypicals()[0].NameGroup);

            PELRIMEXProduct objProduct = Assert.Single(objAgain.GetProducts());
            Assert.Equal("h1", objProduct.Handle);
            Assert.Equal("L1", objProduct.LibraryNumber);
            Assert.Equal("RED", objProduct.OptionsNumber);
            Assert.True(objProduct.Is3D);
            Assert.Equal(12.25, objProduct.Transform[3]);
            // The property was added as "Rotation" and is looked up as "rotation", so GetProperty
            // is expected to ignore case.
            Assert.Equal("90", objProduct.GetProperty("rotation").Value);
            Assert.Equal("LEG", Assert.Single(objProduct.GetSubProducts()).Id);
            // Shapes come back in the order they were added: polygon, arc, spline.
            IDSIShape[] arrShapes = objProduct.Drawing.GetShapes();
            Assert.Equal(1.5, ((PELRIMEXPolygon)arrShapes[0]).GetPoints()[1].X);
            Assert.Equal(90, ((PELRIMEXArc)arrShapes[1]).Angle);
            Assert.Equal(0.5, ((PELRIMEXSpline)arrShapes[2]).GetControlPoints()[0].Weight);
            Assert.Equal(new double[] { 0, 1 }, ((PELRIMEXSpline)arrShapes[2]).GetKnots());
            Assert.Equal(0.75, ((PELRIMEXExtrusion)Assert.Single(objProduct.Drawing.GetOperations())).Height);
        }

        [Fact]
        public void NumbersWrittenUnderAGermanLocaleReadBackTheSame()
        {
            CultureInfo objCulture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE writes decimals with a comma, so 1.5 and 12.25 would not survive if the
                // writer or reader followed the current culture. The culture is restored in
                // finally because it belongs to the thread.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                byte[] arrWritten;
                PELRIMEXProject objRead = WriteAndRead(CreateProject(), out arrWritten);
                Assert.Equal(1.5, objRead.GetViews()[0].Elevation);
                Assert.Equal(12.25, objRead.GetProducts()[0].Transform[3]);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = objCulture;
            }
        }

        /// <summary>
        /// A project element without the pelrimex wrapper gives the structure error, and version
        /// 2.0 gives the newer-version error. Assert.Throws demands the exact Exception type, not a
        /// subclass.
        /// </summary>
        [Theory]
        [InlineData("<project name=\"x\"/>", "Invalid PELRIMEX file structure")]
        [InlineData("<pelrimex version=\"2.0\"><project name=\"x\"/></pelrimex>", "newer version")]
        public void MalformedFileGivesTheParserError(string sXml, string sMessage)
        {
            using (MemoryStream objStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(sXml)))
                Assert.Contains(sMessage, Assert.Throws<Exception>(() => PELRIMEXParser.Read(objStream)).Message);
        }

        /// <summary>
        /// The manager hands back the instance it saved until Refresh, after which it rereads from
        /// disk. An unreadable file then yields null rather than an exception.
        /// </summary>
        [Fact]
        public void ProjectManagerSavesCachesAndRereads()
        {
            string sPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".typ.pelrimex");
            IProjectManager objManager = new PELRIMEXParser();
            PELRIMEXProject objProject = new PELRIMEXProject { Name = "old" };
            // After the reread, "7" comes back as Number and "two desks" as Description.
            objManager.SaveProject(objProject, sPath, "7", "Pod", "two desks");
            Assert.Same(objProject, objManager.GetProject(sPath));

            objManager.Refresh();
            IProject objRead = objManager.GetProject(sPath);
            Assert.NotSame(objProject, objRead);
            Assert.Equal("7", ((PELRIMEXProject)objRead).Number);
            Assert.Equal("two desks", objRead.Description);

            // An unterminated tag makes the file unparseable.
            File.WriteAllText(sPath, "<pelrimex");
            objManager.Refresh();
            Assert.Null(objManager.GetProject(sPath));
            File.Delete(sPath);
        }

        [Fact]
        public void MissingFileReadsAsNull()
        {
            // A fresh GUID name makes sure the path does not exist.
            Assert.Null(PELRIMEXParser.Read(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pelrimex")));
        }
    }
}
