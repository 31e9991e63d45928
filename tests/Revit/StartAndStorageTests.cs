/*
 * Checks two pieces of persisted plug-in state. The first is the product type, kept as a numeric
 * string in the current user's registry. The second is a list of sites written to the project
 * information's extensible storage and read back. The registry test saves the prior value and puts
 * it back in finally, so the user's setting is left as it was.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Microsoft.Win32;
using PELRIMEX.Interface.Model;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Utils;
using Xunit;

namespace PELRIMEX.Tests.Revit
{
    public class StartAndStorageTests
    {
        /// <summary>
        /// Key under HKEY_CURRENT_USER that holds the TypeProduct value.
        /// </summary>
        private const string CONST_S_ROOT = @"SOFTWARE\jaldefen\jaldefen ralmetec 2015 for Revit";

        [Fact]
        public void TypeProduct_IsReadFromTheUserRegistryAndIsNoneWhenNotANumber()
        {
            // CreateSubKey opens the key writable, creating it if absent, so the test can set and
            // restore values.
            using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(CONST_S_ROOT))
            {
                // Null when the value did not exist; finally then deletes it instead of restoring
                // it.
                object objOld = objKey.GetValue("TypeProduct");
                try
                {
                    // Stored as a numeric string: "2" reads back as MEP.
                    objKey.SetValue("TypeProduct", "2");
                    Assert.Equal(TypeProduct.MEP, ServiceRegistryPELRIMEXPluginRevit.GetTypeProduct());
                    // Setting Full writes its number "3", also as a string.
                    ServiceRegistryPELRIMEXPluginRevit.SetTypeProduct(TypeProduct.Full);
                    Assert.Equal("3", objKey.GetValue("TypeProduct"));
                    // A name is not parsed: the non-numeric "MEP" gives None.
                    objKey.SetValue("TypeProduct", "MEP");
                    Assert.Equal(TypeProduct.None, ServiceRegistryPELRIMEXPluginRevit.GetTypeProduct());
                }
                finally
                {
                    // false keeps DeleteValue from throwing if the value is already gone.
                    if (objOld == null) objKey.DeleteValue("TypeProduct", false); else objKey.SetValue("TypeProduct", objOld);
                }
            }
        }

        [Fact]
        public void Sites_AreStoredOnTheProjectInformationAndReadBackWithTheirOwnElements()
        {
            // An empty template path gives a fresh project document to write into.
            Document doc = new Application().NewProjectDocument(string.Empty);
            // ElementsIds is a list of object; the sites carry ElementIds so the read-back can
            // cast them.
            var siteA = new Site("A", "north") { ElementsIds = new List<object> { new ElementId(11), new ElementId(12) } };
            var siteB = new Site("B", "south") { ElementsIds = new List<object> { new ElementId(13) } };
            using (var t = new Transaction(doc, "Sites"))
            {
                t.Start();
                // Writing to extensible storage needs the open transaction.
                Assert.True(SiteExtensibleStorageController.SetExtensibleStorage(doc.ProjectInformation, new List<Site> { siteA, siteB }));
                t.Commit();
            }

            IList<Site> lstSites = new List<Site>();
            Assert.True(SiteExtensibleStorageController.LoadExtensibleStorage(doc.ProjectInformation, ref lstSites));
            // Sites come back in the order written, each with only its own ids: A with 11 and 12,
            // B with 13.
            Assert.Equal(new[] { "A:north:11,12", "B:south:13" }, lstSites.Select(s => s.Name + ":" + s.Description + ":" + string.Join(",", s.ElementsIds.Cast<ElementId>().Select(i => i.IntegerValue))));
            // A null element makes the load return false rather than throw.
            Assert.False(SiteExtensibleStorageController.LoadExtensibleStorage(null, ref lstSites));
        }
    }
}
