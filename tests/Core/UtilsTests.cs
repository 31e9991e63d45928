/*
 * Tests two utilities. XmlConverter turns a Sample into an XmlDocument and loads a document back
 * into a fresh Sample, asking a mapper for the concrete type behind interface-typed values.
 * JaldeFenAppSettings saves named settings to a file and reloads them with defaults given at
 * construction, looking names up regardless of case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PELRIMEX.Core.Utils;
using Xunit;

namespace PELRIMEX.Tests.Core
{
    public class UtilsTests
    {
        public interface IPart { string Code { get; set; } }
        public class Part : IPart { public string Code { get; set; } }
        public enum Finish { Matte, Gloss }

        /// <summary>
        /// One property of each kind the round trip checks: number, bool, string, DateTime, enum,
        /// an interface-typed object and an interface-typed list whose setter is private.
        /// </summary>
        public class Sample
        {
            public Sample() { Parts = new List<IPart>(); }
            public int Count { get; set; }
            public double Width { get; set; }
            public bool Active { get; set; }
            public string Name { get; set; }
            public DateTime Created { get; set; }
            public Finish Finish { get; set; }
            public IPart Main { get; set; }
            public IList<IPart> Parts { get; private set; }
        }

        /// <summary>
        /// Every interface maps to Part, the only class behind IPart here.
        /// </summary>
        private class Mapper : IXmlConverterInterfaceMapper
        {
            public Type GetConcreteType(Type objInterfaceType) { return typeof(Part); }
        }

        [Fact]
        public void XmlConverterRoundTripsAnObject()
        {
            DateTime dtCreated = new DateTime(2024, 3, 5, 9, 7, 3, DateTimeKind.Utc);
            Sample objSample = new Sample { Count = 7, Width = 1.25, Active = true, Name = "desk", Created = dtCreated, Finish = Finish.Gloss, Main = new Part { Code = "M" } };
            objSample.Parts.Add(new Part { Code = "a" });
            objSample.Parts.Add(new Part { Code = "b" });

            Sample objRead = new Sample();
            // The target is a new Sample, so every asserted value must have come through the
            // document.
            XmlConverter.LoadFromDocument(XmlConverter.ConvertToDocument(objSample), objRead, new Mapper());

            Assert.Equal(7, objRead.Count);
            Assert.Equal(1.25, objRead.Width);
            Assert.True(objRead.Active);
            Assert.Equal("desk", objRead.Name);
            // The read value is compared after ToUniversalTime, so it may come back in local time
            // while naming the same instant.
            Assert.Equal(dtCreated, objRead.Created.ToUniversalTime());
            Assert.Equal(Finish.Gloss, objRead.Finish);
            Assert.Equal("M", objRead.Main.Code);
            Assert.Equal(new[] { "a", "b" }, new[] { objRead.Parts[0].Code, objRead.Parts[1].Code });
        }

        [Fact]
        public void XmlConverterWritesANullStringAndReadsADocumentWithDeclaration()
        {
            // Name is null; the file read back starts with an XML declaration.
            XmlDocument objDocument = new XmlDocument();
            // Puts an XML declaration before the converter's output and reparses it.
            // LoadFromDocument then gets a document whose first node is the declaration rather
            // than the root element.
            objDocument.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + XmlConverter.ConvertToDocument(new Sample { Count = 3 }).OuterXml);

            Sample objRead = new Sample();
            XmlConverter.LoadFromDocument(objDocument, objRead, new Mapper());
            Assert.Equal(3, objRead.Count);
        }

        [Fact]
        public void AppSettingsSaveAndReload()
        {
            // A fresh GUID folder keeps runs apart. The folder does not exist yet, so Save has to
            // create it.
            string sPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "app.config.xml");
            JaldeFenAppSettings objSettings = new JaldeFenAppSettings(sPath, new Dictionary<string, object> { { "Width", 300 }, { "Theme", "dark" } });
            // The list is stored joined by '|', and GetProperty with the same separator splits it
            // back into "a" and "b".
            objSettings.SetProperty("Recent", new List<string> { "a", "b" }, '|');
            objSettings.SetProperty("Theme", "light");
            objSettings.Save();

            // The reload default for Width is 100, but "300" comes back. So Save wrote the earlier
            // default, and stored values win over load defaults.
            JaldeFenAppSettings objReloaded = new JaldeFenAppSettings(sPath, new Dictionary<string, object> { { "Width", 100 } });
            // Deleting before the asserts removes the folder even when an assertion fails.
            Directory.Delete(Path.GetDirectoryName(sPath), true);

            // "width" and "THEME" find "Width" and "Theme", and values come back as strings.
            Assert.Equal("300", objReloaded.GetProperty("width"));
            Assert.Equal("light", objReloaded.GetProperty("THEME"));
            Assert.Equal(new[] { "a", "b" }, objReloaded.GetProperty("Recent", '|'));
        }
    }
}
