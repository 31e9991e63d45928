using System;
using System.Collections.Generic;
using System.Linq;
using OblaDex.Core.Model;
using Xunit;

namespace PELRIMEX.Tests.OblaDex
{
    public class ActivityModelTests
    {
        private static AutoCADClient Open(params string[] arrFiles)
        {
            var objClient = new AutoCADClient("AutoCAD 2015");
            foreach (var sFile in arrFiles)
                objClient.AddNewActivityPeriod(sFile, new AutoCADActivitySession(sFile, new AutoCADActivityParameter()));
            return objClient;
        }

        private static int ActivePeriods(ISoftware objClient)
        {
            return objClient.ActivitiesSessions.Values.SelectMany(s => s.Periods).Count(p => p.IsActive);
        }

        [Fact]
        public void OpeningFilesKeepsOnePeriodRunningAndReopenAddsAPeriod()
        {
            var objClient = Open("a.dwg", "b.dwg", "a.dwg");

            Assert.Equal(2, objClient.ActivitiesSessions.Count);
            Assert.Equal("a.dwg", objClient.CurrentActivitySession.Name);
            Assert.Equal(2, objClient.ActivitiesSessions["a.dwg"].Periods.Count);
            Assert.Equal(1, ActivePeriods(objClient));
            Assert.Equal(ActivityType.AutoCADDesign, objClient.CurrentActivitySession.ActivityType);
        }

        [Fact]
        public void SaveRenumbersAndSplitsThePeriod()
        {
            var objClient = Open("a.dwg");
            var objSession = objClient.ActivitiesSessions["a.dwg"];
            string sNumber = objSession.Number;

            objClient.ActivitySave("a.dwg");

            Assert.NotEqual(sNumber, objSession.Number);
            Assert.Equal(2, objSession.Periods.Count);
            Assert.False(objSession.Periods[0].IsActive);
            Assert.True(objSession.CurrentPeriod.IsActive);
            Assert.Throws<KeyNotFoundException>(() => objClient.ActivitySave("never-opened.dwg"));
        }

        [Fact]
        public void SaveAsMovesTheSessionToTheNewName()
        {
            var objClient = Open("Drawing1.dwg");
            var objSession = objClient.ActivitiesSessions["Drawing1.dwg"];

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
            objClient.CloseActivity("unknown.dwg");
            Assert.Equal(TimeSpan.Zero, objClient.GetActivityPeriod());
            Assert.Equal(TimeSpan.Zero, objClient.GetActivityPeriod("unknown.dwg"));
        }

        [Fact]
        public void PauseStopsAndResumeAddsAPeriodLikeTheController()
        {
            var objClient = Open("a.dwg");
            var objSession = objClient.CurrentActivitySession;

            objSession.CurrentPeriod.Stop();
            objClient.IsPaused = true;
            Assert.Equal(0, ActivePeriods(objClient));

            objSession.AddNewPeriod();
            objClient.IsPaused = false;
            Assert.Equal(2, objSession.Periods.Count);
            Assert.True(objSession.CurrentPeriod.IsActive);
        }

        [Fact]
        public void DurationIsEndMinusStartOnceStoppedAndGrowsWhileRunning()
        {
            var dtStart = new DateTime(2015, 3, 2, 10, 0, 0);
            Assert.Equal(TimeSpan.FromMinutes(25), new Period(dtStart, dtStart.AddMinutes(25)).GetDuration());

            var objRunning = new Period { StartDate = DateTime.Now.AddMinutes(-10) };
            Assert.True(objRunning.GetDuration() >= TimeSpan.FromMinutes(10));
            objRunning.Stop();
            Assert.False(objRunning.IsActive);
            Assert.True(objRunning.EndDate >= objRunning.StartDate);
        }

        [Fact]
        public void RestoredSessionHasNoCurrentPeriodUntilOneIsAdded()
        {
            var lstPeriods = new List<IPeriod> { new Period(DateTime.Now.AddHours(-1), DateTime.Now) };
            var objSession = new RevitActivitySession("7", "house.rvt", lstPeriods, new RevitActivityParameter(false, "Level 1"));

            Assert.Null(objSession.CurrentPeriod);
            objSession.AddNewPeriod();
            Assert.Equal(2, objSession.Periods.Count);
            Assert.Equal(ActivityType.RevitDesign, objSession.ActivityType);
        }

        [Fact]
        public void SummaryDayCopiesTheDayAndWritesItselfAsJson()
        {
            var objDay = new EditableSummaryDay { RecordValue = 90, ActivityQuantity = 3, RecordDate = new DateTime(2015, 3, 2), Week = 10, Month = 3, Year = 2015 };
            var objUserDay = new UserSummaryDay(objDay) { UserID = 5 };
            Assert.Equal(new object[] { 90, 3, 10, 3, 2015 }, new object[] { objUserDay.RecordValue, objUserDay.ActivityQuantity, objUserDay.Week, objUserDay.Month, objUserDay.Year });

            string sJson = new GroupActivityType { Name = "Design", Type = ActivityType.AutoCADDesign, RGBA = "#fff" }.GetJsonFormat();
            Assert.Contains("\"Name\":\"Design\"", sJson);
            Assert.Contains("\"Type\":10", sJson);
        }
    }
}
