using System;
using Microsoft.Win32;
using OblaDex.Interface.Services;
using PELRIMEX.Common.Interface.Services;
using Xunit;

namespace PELRIMEX.Tests.OblaDex
{
    public class ServiceRegistryTests : IDisposable
    {
        private static void Clear()
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(ServiceRegistryCommon.CONST_S_REGISTRY_ROOT))
            {
                foreach (string s in new[] { "OblaDexMinimumIdleTime", "OblaDexNotificationTime" })
                    k.DeleteValue(s, false);
            }
        }

        public ServiceRegistryTests() { Clear(); }
        public void Dispose() { Clear(); }

        [Fact]
        public void IdleTime_DefaultsToFiveMinutes_AndReadsBackTheChoice()
        {
            Assert.Equal(5, ServiceRegistry.GetMinimumIdleTime());
            ServiceRegistry.SetMinimumIdleTime(10);
            Assert.Equal(10, ServiceRegistry.GetMinimumIdleTime());
        }

        [Fact]
        public void NotificationTime_DefaultsToFourHours_ButKeepsNever()
        {
            Assert.Equal(240, ServiceRegistry.GetNotificationTime());
            ServiceRegistry.SetNotificationTime(0);
            Assert.Equal(0, ServiceRegistry.GetNotificationTime());
        }
    }
}
