/*
 * Drives the static OblaDexService against a fresh AutoCADController and a per-test data folder.
 * It checks how open, save, save-as, close, pause and resume become periods of activity sessions,
 * and how ticks fetched for a signed-in user land in the tick file. It also checks that a failed
 * notification poll keeps its timestamp. Each test calls Start first, so Initialize and
 * ClientOpened have run before any activity call. The service's static state, DataFolder included,
 * is shared, which is why the class sits in its own xUnit collection and its tests run one at a
 * time.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;
using OblaDex.Core.Controller;
using OblaDex.Core.Model;
using OblaDex.Core.Services;
using OblaDex.Core.XmlDAO;
using OblaDexWCF;
using UserService;
using Xunit;

namespace PELRIMEX.Tests.OblaDex
{
    /// <summary>
    /// The add-in's calls through OblaDexService into an AutoCADController. Its Initialize ends in the user32 keyboard
    /// hook, which fails here and is logged; everything before it (login, timers, idle threshold) has run.
    /// </summary>
    [Collection("OblaDexService")]
    public class OblaDexServiceTests : IDisposable
    {
        /// <summary>
        /// Passed to Initialize and ClientOpened, and used as the name of the tick file's folder
        /// under the data folder.
        /// </summary>
        private const string CONST_S_PRODUCT = "AutoCAD 2015";
        private readonly string _sFolder = Path.Combine(Path.GetTempPath(), "obladex-svc-" + Guid.NewGuid().ToString("N"));
        private readonly AutoCADController _objController = new AutoCADController();
        private readonly AutoCADActivityParameter _objParam = new AutoCADActivityParameter();

        public OblaDexServiceTests()
        {
            // Set in the constructor, before any Start, so everything the service writes during
            // the test goes under this test's folder and Dispose can remove it.
            OblaDexService.DataFolder = _sFolder;
        }

        public void Dispose()
        {
            if (Directory.Exists(_sFolder)) Directory.Delete(_sFolder, true);
        }

        private void Start()
        {
            OblaDexService.Initialize(null, _objController, CONST_S_PRODUCT);
            OblaDexService.ClientOpened(CONST_S_PRODUCT);
        }

        [Fact]
        public void OpenSaveSaveAsAndCloseBecomePeriodsOfOneSession()
        {
            Start();
            OblaDexService.ActivityOpened("plan.dwg", _objParam);
            OblaDexService.ActivitySaving("plan.dwg");
            // Sessions are keyed by the activity's file name.
            IActivitySession objSession = _objController.Client.ActivitiesSessions["plan.dwg"];
            // A save ends the running period and starts another, so after open plus save there are
            // two periods with only the second active.
            Assert.False(objSession.Periods[0].IsActive);
            Assert.True(objSession.CurrentPeriod.IsActive);

            // As 022 reports Save As: the old name twice, the new name only with the next save.
            OblaDexService.ActivityOpened("plan.dwg", _objParam);
            OblaDexService.ActivitySavingAs("plan.dwg", "plan.dwg", _objParam);
            OblaDexService.ActivitySaving("plan-v2.dwg");
            // Save As must rename the existing session rather than add one: the dictionary still
            // holds one entry, now named after the new file, with a single active period.
            Assert.Same(objSession, _objController.Client.ActivitiesSessions.Single().Value);
            Assert.Equal("plan-v2.dwg", objSession.Name);
            Assert.Equal(1, objSession.Periods.Count(p => p.IsActive));

            // Closing goes to the controller directly; afterwards no period runs, so the current
            // duration reads zero.
            _objController.ActivityClosed("plan-v2.dwg");
            Assert.False(objSession.CurrentPeriod.IsActive);
            Assert.Equal(TimeSpan.Zero, OblaDexService.GetActivityPeriodDuration());
        }

        [Fact]
        public void PauseStopsThePeriodAndResumeStartsOneUnlessAFileOpenedMeanwhile()
        {
            Start();
            OblaDexService.ActivityOpened("a.dwg", _objParam);
            IActivitySession objA = _objController.Client.CurrentActivitySession;

            OblaDexService.PausePeriod();
            Assert.True(OblaDexService.IsClientPaused());
            Assert.False(objA.CurrentPeriod.IsActive);
            // Two reads 30 ms apart must match, showing that the period's clock stops while
            // paused.
            TimeSpan tsPaused = OblaDexService.GetActivityPeriodDuration();
            System.Threading.Thread.Sleep(30);
            Assert.Equal(tsPaused, OblaDexService.GetActivityPeriodDuration());

            Assert.False(OblaDexService.UserIsInactive());
            OblaDexService.ResumePeriod();
            Assert.False(OblaDexService.IsClientPaused());
            // Resume adds a second period to the same session instead of reopening the first.
            Assert.Equal(2, objA.Periods.Count);
            Assert.True(objA.CurrentPeriod.IsActive);

            // A drawing opened while paused already runs a period: resuming adds none beside it.
            OblaDexService.PausePeriod();
            OblaDexService.ActivityOpened("b.dwg", _objParam);
            OblaDexService.ResumePeriod();
            Assert.Single(_objController.Client.ActivitiesSessions["b.dwg"].Periods);
            // Across all sessions only one period may be active.
            Assert.Equal(1, _objController.Client.ActivitiesSessions.Values.SelectMany(s => s.Periods).Count(p => p.IsActive));
        }

        [Fact]
        public void SignedInSessionIsUsedAndTheFetchedTicksAreWrittenToTickFile()
        {
            // The user service host and OblaDexServiceStub are both disposed at the end of this
            // block, so later tests find neither listening.
            using (UserServiceHost.Start(new global::UserService.UserService(), "http://127.0.0.1:8731/ClientNetwork.asmx"))
            using (var objStub = new OblaDexServiceStub(48213))
            {
                objStub.Start();
                NETClientController.SaveNewUser(new BRAVAFEN_USER { Name = "Ann", Email = "ann@example.com", Password = "secret1" });
                NETClientController.Login("ann@example.com", "secret1", false);
                string sSessionKey = NETClientController.Current.SessionInfo.Key;

                // 35 minutes already uploaded by this user.
                DateTime dtStart = DateTime.Now.AddHours(-2);
                var objWorked = new AutoCADClient(CONST_S_PRODUCT);
                // A finished 35-minute period two hours back is what the service will count for
                // this user.
                objWorked.AddNewActivityPeriod("old.dwg", new AutoCADActivitySession("1", "old.dwg", new System.Collections.Generic.List<IPeriod> { new Period(dtStart, dtStart.AddMinutes(35)) }, _objParam));
                var objDAO = new JsonDAOAutoCADClient(Path.Combine(_sFolder, "upload"));
                objDAO.SaveClient(objWorked);
                // The web controller type is internal, so it is created by reflection with its
                // non-public constructor allowed. It sends the single JSON client the DAO wrote,
                // under the signed-in session key.
                var objWeb = (IWebServiceController)Activator.CreateInstance(typeof(IWebServiceController).Assembly.GetType("OblaDex.Core.Controller.AutoCADWebServiceController"), true);
                Assert.True(objWeb.SendClient("key", sSessionKey, objDAO.LoadJsonClients().Single().Json));

                Start();
                OblaDexService.ShowLevel(IntPtr.Zero);   // the ticks window (WPF) cannot open here; the ticks are fetched before it

                // The ticks are read back from the file written in the folder named after the
                // product constant; 2 ticks and 35 minutes are the service's answer for the
                // uploaded period.
                ITick objTicks = new JsonDAOAutoCADClient(Path.Combine(_sFolder, CONST_S_PRODUCT)).LoadTicks();
                Assert.Equal(2, objTicks.TotalTicks);
                Assert.Equal(35, objTicks.TotalTime);
                // Logout clears the shared signed-in state, which the notification test relies on
                // being absent.
                NETClientController.Current.Logout();
            }
        }

        [Fact]
        public void AFailedNotificationPollKeepsTheLastCheckTime()
        {
            Start();
            // The field and method are private statics, reached by reflection with the NonPublic
            // and Static flags; the target is null for static access.
            var fldLastCheck = typeof(OblaDexService).GetField("_dtLastNotificationCheck", BindingFlags.NonPublic | BindingFlags.Static);
            DateTime dtLastCheck = DateTime.Now.AddMinutes(-5);
            fldLastCheck.SetValue(null, dtLastCheck);
            // Not signed in: the poll gets no answer.
            typeof(OblaDexService).GetMethod("CheckNotifications", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null });
            // The value written five minutes back must come back unchanged after the poll gets no
            // answer.
            Assert.Equal(dtLastCheck, fldLastCheck.GetValue(null));
        }
    }
}
