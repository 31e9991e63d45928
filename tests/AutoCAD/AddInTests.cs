/*
 * Drives the AutoCAD add-in through opening a drawing, a quick save and a close that discards
 * changes, then reads back what Terminate wrote. The static DataFolder and the registry
 * ProductName are both set before Startup.Initialize, so they are in place when the add-in starts.
 * The saved clients are then loaded with JsonDAOAutoCADClient from a subfolder of the data folder
 * named after that product name. Each test instance gets its own temporary folder, and Dispose
 * deletes it.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Microsoft.Win32;
using OblaDex.Core.Model;
using OblaDex.Core.Services;
using OblaDex.Core.XmlDAO;
using OblaDex.Plugin.AutoCAD;
using Xunit;

namespace PELRIMEX.Tests.AutoCAD
{
    /// <summary>
    /// The add-in started as AutoCAD starts it, on the AutoCAD stand-in: its document events become periods,
    /// and Terminate keeps the time not yet saved.
    /// </summary>
    [Collection("OblaDexService")]
    public class AddInTests : IDisposable
    {
        private readonly string _sFolder = Path.Combine(Path.GetTempPath(), "obladex-acad-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_sFolder)) Directory.Delete(_sFolder, true);
        }

        [Fact]
        public void DocumentEventsBecomePeriodsAndTerminateSavesThemLocally()
        {
            // Set before the add-in is created, because Terminate's saved JSON is read back from
            // under this folder below.
            OblaDexService.DataFolder = _sFolder;
            using (RegistryKey objKey = Registry.LocalMachine.CreateSubKey(HostApplicationServices.Current.MachineRegistryProductRootKey))
            {
                objKey.SetValue("ProductName", "AutoCAD 2015");
            }
            Startup objApp = new Startup();
            objApp.Initialize();
            Document objDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Open(Path.Combine(_sFolder, "plan.dwg"));
            objDoc.SendStringToExecute("QSAVE ", true, false, true);
            objDoc.CloseAndDiscard();
            objApp.Terminate();

            ISoftware objSaved = new JsonDAOAutoCADClient(Path.Combine(_sFolder, "AutoCAD 2015")).LoadClients().Single();
            // The session is matched on the end of its name, because its name ends with plan.dwg,
            // the opened file's name.
            IActivitySession objPlan = objSaved.ActivitiesSessions.Values.Single(s => s.Name.EndsWith("plan.dwg"));
            // Expecting at least two periods, none of them active, means the activity was split
            // into closed periods and none was left running after Terminate.
            Assert.True(objPlan.Periods.Count >= 2);
            Assert.True(objPlan.Periods.All(p => !p.IsActive));
        }
    }
}
