using System;
using System.Collections.Generic;
using System.IO;
using CatalogueServices;
using JaldeFen.Utilities.Logger;
using PELRIMEX.Common.Interface.Services;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    /// <summary>
    /// ServiceUpdater, ServiceWeb and ServiceLogger.SendLog against the catalogue stand-in at ServiceWeb's default address.
    /// </summary>
    [Collection("ServiceLogger")]
    public class CatalogueServiceTests : IDisposable
    {
        private readonly string _sRoot = Path.Combine(Path.GetTempPath(), "c001cat-" + Guid.NewGuid().ToString("N"));
        private readonly CatalogueServicesStub _objStub;

        public CatalogueServiceTests()
        {
            Directory.CreateDirectory(_sRoot);
            _objStub = new CatalogueServicesStub(_sRoot, ServiceWeb.BaseAddress);
            ServiceLogger.Initialize();
        }

        public void Dispose()
        {
            _objStub.Dispose();
            Directory.Delete(_sRoot, true);
        }

        private void AddUpdate(string sVersion, string sRelativePath)
        {
            string sPath = Path.Combine(_sRoot, "Updates", "OBLADEX2015", sVersion, sRelativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, "payload " + sVersion);
        }

        [Fact]
        public void UpdateCheckFollowsTheServersVersions()
        {
            AddUpdate("5.0.0.0", "OblaDex.dll");
            ServiceUpdater.Initialize(@"SOFTWARE\jaldefen\tests", "000-00000000", "5.0.0.0", "OBLADEX2015", "en-US", "OblaDex2015ForAutoCAD");
            Assert.Equal(LiveUpdateStatus.UpToDate, ServiceUpdater.CheckForAppUpdates());

            // A newer package without an installer is downloaded, then reported as an error.
            AddUpdate("5.1.0.0", Path.Combine("bin", "OblaDex.dll"));
            Assert.Equal(LiveUpdateStatus.Error, ServiceUpdater.CheckForAppUpdates());
            Assert.Equal("payload 5.1.0.0", File.ReadAllText(Path.Combine(Path.GetTempPath(), "OBLADEX2015", "5.1.0.0", "bin", "OblaDex.dll")));
            Assert.Equal(LiveUpdateStatus.CheckFailed, ServiceUpdater.CheckForAllUpdates());
            Directory.Delete(Path.Combine(Path.GetTempPath(), "OBLADEX2015"), true);
        }

        [Fact]
        public void UnreachableServerIsAConnectionProblem()
        {
            _objStub.Dispose();
            ServiceUpdater.Initialize(@"SOFTWARE\jaldefen\tests", "000-00000000", "5.0.0.0", "OBLADEX2015", "en-US", "OblaDex2015ForAutoCAD");
            Assert.Equal(LiveUpdateStatus.ConnectionProblem, ServiceUpdater.CheckForAppUpdates());
            Assert.Equal(LiveUpdateStatus.CheckFailed, ServiceUpdater.CheckForAllUpdates());
        }

        [Fact]
        public void SendLogMailsTheLogs()
        {
            ServiceLogger.LogMessage("before sending");
            var objExtra = new Dictionary<string, OFCILogger>();
            Assert.True(ServiceLogger.SendLog("PELRIMEX", "5.0", "123-45678901", objExtra));

            string sMail = File.ReadAllText(Directory.GetFiles(Path.Combine(_sRoot, "Mail"))[0]);
            Assert.Contains("Application Serial Number: 123-45678901", sMail);
            Assert.Contains("before sending", sMail);
        }

        [Fact]
        public void LibraryCallsReadTheServersLibraries()
        {
            string sLibrary = Path.Combine(_sRoot, "Libraries", "A7", "L3");
            Directory.CreateDirectory(sLibrary);
            File.WriteAllText(Path.Combine(_sRoot, "Libraries", "A7", "author.txt"), "Acme");
            File.WriteAllText(Path.Combine(sLibrary, "library.txt"), "Chairs\n2.1");
            File.WriteAllText(Path.Combine(sLibrary, "changelog-2.1.txt"), "New armchairs.");

            Assert.Equal("Acme", ServiceWeb.GetAuthorByNumber("A7").Name);
            Assert.Equal("2.1", ServiceWeb.GetLibraryByNumber("A7", "L3").Version);
            Assert.Equal("New armchairs.", ServiceWeb.GetLibraryChangeLog("A7", "L3", "2.1").ToString());
            Assert.Single(ServiceWeb.GetAuthors());
        }
    }
}
