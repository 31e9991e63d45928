/*
 * Runs CatalogueServicesStub over a fresh temporary folder on a free loopback port and points
 * ServiceWeb at it. Against that server the tests check update checks, an unreachable server and
 * the mailing of logs. CatalogueFixture is shared by all tests of a class through IClassFixture,
 * and the tests write files under its Root (Updates, Mail) to shape what the server answers or to
 * read what it received. ServiceWeb.BaseAddress is static, so the fixture sets it when built and
 * clears it in Dispose, and a test that points it elsewhere puts the old value back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using CatalogueServices;
using JaldeFen.Utilities.Logger;
using PELRIMEX.Common.Interface.Services;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    /// <summary>
    /// The catalogue stand-in on a free port of this machine, with ServiceWeb pointed at it.
    /// </summary>
    public sealed class CatalogueFixture : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "c001cat-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Field initializers run before the constructor, so the port is picked once and the same
        /// address goes both to the server and to ServiceWeb.
        /// </summary>
        public readonly string Address = string.Format("http://127.0.0.1:{0}/CatalogueServices/", FreePort());
        private readonly CatalogueServicesStub _objStub;

        public CatalogueFixture()
        {
            Directory.CreateDirectory(Root);
            _objStub = new CatalogueServicesStub(Root, Address);
            ServiceWeb.BaseAddress = Address;
            // The logger is initialized once per fixture, before any test of the class runs.
            ServiceLogger.Initialize();
        }

        public static int FreePort()
        {
            // Binding to port 0 makes the system assign an unused port, which is read back from
            // LocalEndpoint; the listener is then stopped so the port is released for the server
            // to bind.
            var objListener = new TcpListener(IPAddress.Loopback, 0);
            objListener.Start();
            int iPort = ((IPEndPoint)objListener.LocalEndpoint).Port;
            objListener.Stop();
            return iPort;
        }

        public void Dispose()
        {
            _objStub.Dispose();
            // Cleared so that code running after this fixture does not keep an address whose
            // server has been disposed.
            ServiceWeb.BaseAddress = null;
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// ServiceUpdater, ServiceWeb and ServiceLogger.SendLog against the catalogue stand-in.
    /// </summary>
    [Collection("ServiceLogger")]
    public class CatalogueServiceTests : IClassFixture<CatalogueFixture>
    {
        private readonly string _sRoot;

        public CatalogueServiceTests(CatalogueFixture objFixture)
        {
            _sRoot = objFixture.Root;
        }

        private void AddUpdate(string sVersion, string sRelativePath)
        {
            // Updates are laid out as Updates/product code/version/relative path, and the product
            // code here matches the fourth argument given to ServiceUpdater.Initialize.
            string sPath = Path.Combine(_sRoot, "Updates", "OBLADEX2015", sVersion, sRelativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, "payload " + sVersion);
        }

        [Fact]
        public void UpdateCheckFollowsTheServersVersions()
        {
            AddUpdate("5.0.0.0", "OblaDex.dll");
            // The installed version passed here equals the only version on the server, so the
            // first check is expected to report UpToDate.
            ServiceUpdater.Initialize(@"SOFTWARE\jaldefen\tests", "000-00000000", "5.0.0.0", "OBLADEX2015", "en-US", "OblaDex2015ForAutoCAD");
            Assert.Equal(LiveUpdateStatus.UpToDate, ServiceUpdater.CheckForAppUpdates());

            // A newer package without an installer is downloaded, then reported as an error.
            AddUpdate("5.1.0.0", Path.Combine("bin", "OblaDex.dll"));
            Assert.Equal(LiveUpdateStatus.Error, ServiceUpdater.CheckForAppUpdates());
            // The downloaded package is expected in the temp folder under product code and
            // version, keeping its relative path (bin/OblaDex.dll); that folder is deleted at the
            // end of the test.
            Assert.Equal("payload 5.1.0.0", File.ReadAllText(Path.Combine(Path.GetTempPath(), "OBLADEX2015", "5.1.0.0", "bin", "OblaDex.dll")));
            // Once the app check has failed, the combined check is expected to report CheckFailed.
            Assert.Equal(LiveUpdateStatus.CheckFailed, ServiceUpdater.CheckForAllUpdates());
            Directory.Delete(Path.Combine(Path.GetTempPath(), "OBLADEX2015"), true);
        }

        [Fact]
        public void UnreachableServerIsAConnectionProblem()
        {
            string sAddress = ServiceWeb.BaseAddress;
            // A port that was just found free has no listener at that moment, so the requests go
            // to a server that is not there.
            ServiceWeb.BaseAddress = string.Format("http://127.0.0.1:{0}/CatalogueServices/", CatalogueFixture.FreePort());
            ServiceUpdater.Initialize(@"SOFTWARE\jaldefen\tests", "000-00000000", "5.0.0.0", "OBLADEX2015", "en-US", "OblaDex2015ForAutoCAD");
            Assert.Equal(LiveUpdateStatus.ConnectionProblem, ServiceUpdater.CheckForAppUpdates());
            Assert.Equal(LiveUpdateStatus.CheckFailed, ServiceUpdater.CheckForAllUpdates());
            ServiceWeb.BaseAddress = sAddress;
        }

        [Fact]
        public void SendLogMailsTheLogs()
        {
            ServiceLogger.LogMessage("before sending");
            var objExtra = new Dictionary<string, OFCILogger>();
            Assert.True(ServiceLogger.SendLog("PELRIMEX", "5.0", "123-45678901", objExtra));

            // The server writes each mail as a file under Root/Mail, and the first file found is
            // read.
            string sMail = File.ReadAllText(Directory.GetFiles(Path.Combine(_sRoot, "Mail"))[0]);
            Assert.Contains("Application Serial Number: 123-45678901", sMail);
            Assert.Contains("before sending", sMail);
        }
    }
}
