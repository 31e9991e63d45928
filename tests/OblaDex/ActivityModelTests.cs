/*
 * Tests how AutoCADClient tracks time for each file. Each file name maps to one activity session
 * that holds a list of periods. Opening or saving a file starts a period in that file's session
 * and makes it the current session. The tests expect one running period at most across all
 * sessions. Closing stops the running period and leaves no current session, even when the closed
 * file is not the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OblaDex.Core.Model;
using Xunit;

namespace PELRIMEX.Tests.OblaDex
{
    public class ActivityModelTests
    {
        /// <summary>
        /// Opens each file in turn; a repeated name reuses its session and adds a period to it.
        /// </summary>
        private static AutoCADClient Open(params string[] arrFiles)
        {
            var objClient = new AutoCADClient("AutoCAD 2015");
            foreach (var sFile in arrFiles)
                objClient.AddNewActivityPeriod(sFile, new AutoCADActivitySession(sFile, new AutoCADActivityParameter()));
            return objClient;
        }

        /// <summary>
        /// Counts the running periods over all of the client's sessions.
        /// </summary>
        private static int ActivePeriods(ISoftware objClient)
        {
            return objClient.ActivitiesSessions.Values.SelectMany(s => s.Periods).Count(p => p.IsActive);
        }

        [Fact]
        public void OpeningFilesKeepsOnePeriodRunningAndReopenAddsAPeriod()
        {
            // a.dwg is opened twice, giving two sessions with two periods under a.dwg, and only
            // the newest period running.
            var objClient = Open("a.dwg", "b.dwg", "a.dwg");

            Assert.Equal(2, objClient.ActivitiesSessions.Count);
            Assert.Equal("a.dwg", objClient.CurrentActivitySession.Name);
            Assert.Equal(2, objClient.ActivitiesSessions["a.dwg"].Periods.Count);
            Assert.Equal(1, ActivePeriods(objClient));
            Assert.Equal(ActivityType.AutoCADDesign, objClient.CurrentActivitySession.ActivityType);
        }

        [Fact]
        public void SaveAsMovesTheSessionToTheNewName()
        {
            var objClient = Open("Drawing1.dwg");
            var objSession = objClient.ActivitiesSessions["Drawing1.dwg"];

            // Save-as moves the same session object to the new key and renames it, keeping its
            // running period.
            objClient.ActivitySavingAs("Drawing1.dwg", @"C:\work\plan.dwg");

            Assert.False(objClient.ActivitiesSessions.ContainsKey("Drawing1.dwg"));
            Assert.Same(objSession, objClient.ActivitiesSessions[@"C:\work\plan.dwg"]);
            Assert.Equal(@"C:\work\plan.dwg", objSession.Name);
            Assert.Equal(1, ActivePeriods(objClient));
        }

        [Fact]
        public void ClosingStopsThePeriodAndLeavesNoCurrentSession()
        {
            var objClient = Open("a.dwg", "b.dwg");

            objClient.CloseActivity("b.dwg");
            Assert.Null(objClient.CurrentActivitySession);
            Assert.Equal(0, ActivePeriods(objClient));
            // Closing an unknown name does not throw. With no current session the elapsed time is
            // zero, and an unknown name also gives zero.
            objClient.CloseActivity("unknown.dwg");
            Assert.Equal(TimeSpan.Zero, objClient.GetActivityPeriod());
            Assert.Equal(TimeSpan.Zero, objClient.GetActivityPeriod("unknown.dwg"));
        }

        [Fact]
        public void ReopeningSavingOrClosingAnotherFileCreditsOnlyTheCurrentFile()
        {
            var objClient = Open("a.dwg", "b.dwg");
            DateTime dtBeforeReopen = DateTime.Now;
            // The pause makes any end stamp taken during the reopen fall after dtBeforeReopen. The
            // check below then shows that a.dwg's first period kept the end it got when b.dwg
            // opened.
            System.Threading.Thread.Sleep(20);

            objClient.AddNewActivityPeriod("a.dwg", new AutoCADActivitySession("a.dwg", new AutoCADActivityParameter()));
            Assert.True(objClient.ActivitiesSessions["a.dwg"].Periods[0].EndDate <= dtBeforeReopen);
            objClient.ActivitySave("b.dwg");
            Assert.Equal("b.dwg", objClient.CurrentActivitySession.Name);
            Assert.Equal(1, ActivePeriods(objClient));
            objClient.CloseActivity("a.dwg");
            Assert.Null(objClient.CurrentActivitySession);
            Assert.Equal(0, ActivePeriods(objClient));
        }

        [Fact]
        public void RestoredSessionHasNoCurrentPeriodUntilOneIsAdded()
        {
            var lstPeriods = new List<IPeriod> { new Period(DateTime.Now.AddHours(-1), DateTime.Now) };
            // A session rebuilt from stored periods, here one of an hour, has no current period
            // until AddNewPeriod appends one.
            var objSession = new RevitActivitySession("7", "house.rvt", lstPeriods, new RevitActivityParameter(false, "Level 1"));

            Assert.Null(objSession.CurrentPeriod);
            objSession.AddNewPeriod();
            Assert.Equal(2, objSession.Periods.Count);
            Assert.Equal(ActivityType.RevitDesign, objSession.ActivityType);
        }
    }
}
