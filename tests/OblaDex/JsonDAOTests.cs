/*
 * Round-trips activity clients through the JSON data-access classes. Each test uses its own
 * temporary folder, which Dispose deletes. The tests cover which sessions and periods get written,
 * how the RevitClient and VSClient parameters come back, and backups that hide saved client files
 * from loading. They also cover the tick file and the lock file, which one DAO instance at a time
 * can hold.
 */
using System;
using System.IO;
using System.Linq;
using OblaDex.Core.Model;
using OblaDex.Core.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.OblaDex
{
    public class JsonDAOTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives each test instance its own folder; Dispose deletes it with its
        /// contents.
        /// </summary>
        private readonly string _sFolder = Path.Combine(Path.GetTempPath(), "obladex-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_sFolder, true);
        }

        /// <summary>
        /// plan.dwg ends with two stopped periods: one ended by the save, and one ended when
        /// Drawing1.dwg opened. Drawing1.dwg holds the only running period.
        /// </summary>
        private static AutoCADClient WorkedClient()
        {
            var objClient = new AutoCADClient("AutoCAD 2015");
            objClient.AddNewActivityPeriod(@"C:\work\plan.dwg", new AutoCADActivitySession(@"C:\work\plan.dwg", new AutoCADActivityParameter()));
            objClient.ActivitySave(@"C:\work\plan.dwg");
            objClient.AddNewActivityPeriod("Drawing1.dwg", new AutoCADActivitySession("Drawing1.dwg", new AutoCADActivityParameter()));
            return objClient;
        }

        [Fact]
        public void SavedClientReloadsWithItsStoppedPeriods()
        {
            var objDAO = new JsonDAOAutoCADClient(_sFolder);
            var objClient = WorkedClient();
            var objSession = objClient.ActivitiesSessions[@"C:\work\plan.dwg"];

            // Drawing1.dwg is not written, because its single period is still running.
            Assert.True(objDAO.SaveClient(objClient));

            var objLoaded = objDAO.LoadClients().Single();
            Assert.Equal("AutoCAD 2015", objLoaded.VersionName);
            // Only sessions with a stopped period are written, and only their stopped periods.
            var objLoadedSession = objLoaded.ActivitiesSessions.Values.Single();
            Assert.Equal(@"C:\work\plan.dwg", objLoadedSession.Name);
            Assert.Equal(objSession.Number, objLoadedSession.Number);
            Assert.Equal(2, objLoadedSession.Periods.Count);
            // Only the first 23 characters of the "O" format are compared, which covers the date
            // and time down to milliseconds, so finer digits need not survive the file.
            Assert.Equal(objSession.Periods[1].EndDate.ToString("O").Substring(0, 23), objLoadedSession.Periods[1].EndDate.ToString("O").Substring(0, 23));
            Assert.Null(objLoadedSession.CurrentPeriod);
            // IsSafeToRemove is true for a stopped period and false for the running one.
            Assert.True(objSession.Periods[0].IsSafeToRemove);
            Assert.False(objClient.CurrentActivitySession.CurrentPeriod.IsSafeToRemove);
        }

        [Fact]
        public void HostParametersComeBackForRevitAndVisualStudio()
        {
            var objRevit = new RevitClient("Revit 2015");
            objRevit.AddNewActivityPeriod("house.rvt", new RevitActivitySession("house.rvt", new RevitActivityParameter(true, "Level 1")));
            // CloseActivity without a name stops the current period, so the session has a stopped
            // period and is written.
            objRevit.CloseActivity();
            // Each client kind is saved into its own subfolder of the test folder.
            var objRevitDAO = new JsonDAORevitClient(Path.Combine(_sFolder, "rvt"));
            objRevitDAO.SaveClient(objRevit);
            // The loaded parameter is cast back to RevitActivityParameter, and its family flag and
            // view name come back unchanged.
            var objParam = (RevitActivityParameter)objRevitDAO.LoadClients().Single().ActivitiesSessions["house.rvt"].Parameter;
            Assert.True(objParam.IsFamily);
            Assert.Equal("Level 1", objParam.ViewName);

            var objVS = new VSClient("VS 2013");
            objVS.AddNewActivityPeriod("Program.cs", new VSActivitySession("Program.cs", new VSActivityParameter(@"C:\src\App.sln", "App")));
            objVS.CloseActivity();
            var objVSDAO = new JsonDAOVSClient(Path.Combine(_sFolder, "vs"));
            objVSDAO.SaveClient(objVS);
            var objSession = objVSDAO.LoadClients().Single().ActivitiesSessions["Program.cs"];
            Assert.Equal(@"C:\src\App.sln", ((VSActivityParameter)objSession.Parameter).SolutionName);
            Assert.Equal(ActivityType.VSDevelopment, objSession.ActivityType);
        }

        [Fact]
        public void BackUpHidesFilesUntilRecoveredCleanedOrTheFolderIsOpenedAgain()
        {
            var objDAO = new JsonDAOAutoCADClient(_sFolder);
            objDAO.SaveClient(WorkedClient());
            objDAO.SaveClient(WorkedClient());
            // Two saves give two files, whose names are used below to recover one and clean the
            // other.
            var arrNames = objDAO.LoadJsonClients().Select(j => j.FileName).ToArray();

            objDAO.CreateBackUp();
            // After CreateBackUp, loading finds no client files.
            Assert.Empty(objDAO.LoadJsonClients());

            // Recovering brings one file back and cleaning drops the other's backup; cleaning an
            // unknown name does not throw.
            objDAO.RecoverBackUp(arrNames[0]);
            objDAO.CleanBackUp(arrNames[1]);
            objDAO.CleanBackUp("missing.json");
            Assert.Equal(new[] { arrNames[0] }, objDAO.LoadJsonClients().Select(j => j.FileName));

            objDAO.SaveClient(WorkedClient());
            objDAO.CreateBackUp();
            // A new DAO on the folder brings the hidden files back: the two hidden by the second
            // backup load again, while the cleaned one stays gone.
            Assert.Equal(2, new JsonDAOAutoCADClient(_sFolder).LoadJsonClients().Count);
        }

        [Fact]
        public void TicksRoundTripAndABrokenFileGivesEmptyTicks()
        {
            var objDAO = new JsonDAOAutoCADClient(_sFolder);
            // With no tick file yet, loading gives zero totals rather than an error.
            Assert.Equal(0, objDAO.LoadTicks().TotalTicks);

            objDAO.SaveTicks(new Tick { TotalTicks = 42, LastWeekTicks = 7 });
            Assert.Equal(42, objDAO.LoadTicks().TotalTicks);
            // The tick file is not listed among the client files.
            Assert.Empty(objDAO.LoadJsonClients());

            // Ticks are read from tick.tck in the folder, and text that cannot be parsed reads as
            // zero totals.
            File.WriteAllText(Path.Combine(_sFolder, "tick.tck"), "{broken");
            Assert.Equal(0, objDAO.LoadTicks().TotalTicks);
        }

        [Fact]
        public void LockFileIsHeldUntilRemoved()
        {
            var objDAO = new JsonDAOAutoCADClient(_sFolder);
            var objOther = new JsonDAOAutoCADClient(_sFolder);

            // Only one instance holds the folder's lock; the other fails until the first removes
            // it.
            Assert.True(objDAO.CreateLockFile());
            Assert.False(objOther.CreateLockFile());
            objDAO.RemoveLockFile();
            Assert.True(objOther.CreateLockFile());
            objOther.RemoveLockFile();
        }
    }
}
