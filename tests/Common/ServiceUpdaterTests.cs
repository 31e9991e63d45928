using Microsoft.Win32;
using PELRIMEX.Common.Interface.Services;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    public class ServiceUpdaterTests
    {
        [Fact]
        public void UnreachableServerIsAConnectionProblem()
        {
            ServiceRegistryCommon.SetRegProperty("CatalogueServicesAddress", "http://127.0.0.1:1/CatalogueServices/");
            try
            {
                ServiceUpdater.Initialize(@"SOFTWARE\jaldefen\tests", "000-00000000", "5.0.0.0", "OBLADEX2015", "en-US", "OblaDex2015ForAutoCAD");
                Assert.Equal(LiveUpdateStatus.ConnectionProblem, ServiceUpdater.CheckForAppUpdates());
                Assert.Equal(LiveUpdateStatus.CheckFailed, ServiceUpdater.CheckForAllUpdates());
            }
            finally
            {
                using (var objKey = Registry.CurrentUser.OpenSubKey(ServiceRegistryCommon.CONST_S_REGISTRY_ROOT, true))
                    objKey.DeleteValue("CatalogueServicesAddress");
            }
        }
    }
}
