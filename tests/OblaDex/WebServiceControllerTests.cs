/*
 * Exercises the internal web service controllers end to end. Against OblaDexServiceStub it uploads
 * a session, then reads back ticks, activity reports, a ranking after an invitation and the new
 * notifications of both users. With nothing listening, it checks each call's failure value.
 * Controllers are built by class name through reflection, and the DAO writes clients to a per-test
 * folder that Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OblaDex.Core.Controller;
using OblaDex.Core.Model;
using OblaDex.Core.XmlDAO;
using OblaDex.Interface.Services;
using OblaDexWCF;
using Xunit;

namespace PELRIMEX.Tests.OblaDex
{
    /// <summary>
    /// tests/App.config points the setting OblaDexWebServiceBaseUrl at 127.0.0.1:48213, where the stand-in is started.
    /// </summary>
    public class WebServiceControllerTests : IDisposable
    {
        private const int CONST_I_PORT = 48213;
        private const string CONST_S_SERVICE_KEY = "api-key";
        private readonly string _sFolder = Path.Combine(Path.GetTempPath(), "obladex-ws-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_sFolder)) Directory.Delete(_sFolder, true);
        }

        // The controllers are internal; the program creates them inside its AutoCAD/Revit/VS controllers.
        private static IWebServiceController Create(string sClass)
        {
            // Activator.CreateInstance with true accepts a non-public constructor. GetType returns
            // null for an unknown class name, and CreateInstance then throws.
            return (IWebServiceController)Activator.CreateInstance(typeof(IWebServiceController).Assembly.GetType("OblaDex.Core.Controller." + sClass), true);
        }

        [Fact]
        public void UploadedPeriodsComeBackAsTicksReportsRankingAndNotifications()
        {
            using (var objStub = new OblaDexServiceStub(CONST_I_PORT))
            {
                objStub.Start();
                // The first argument is the session key that later calls pass to act as that user.
                objStub.Data.AddUser("sk-ana", "Ana", "ana@example.com");
                objStub.Data.AddUser("sk-bia", "Bia", "bia@example.com");
                var objController = Create("AutoCADWebServiceController");

                // 35 minutes on a drawing whose name is not ASCII, saved by the DAO and sent file by file.
                DateTime dtStart = DateTime.Now.AddHours(-1);
                // The accented name checks that non-ASCII text survives the JSON upload and comes
                // back unchanged in the report.
                var objSession = new AutoCADActivitySession("1", "Planta Térrea.dwg", new List<IPeriod> { new Period(dtStart, dtStart.AddMinutes(35)) }, new AutoCADActivityParameter());
                var objDAO = new JsonDAOAutoCADClient(_sFolder);
                objDAO.SaveClient(new AutoCADClient("AutoCAD 2015", new List<IPeriod>(), new Dictionary<string, IActivitySession> { { objSession.Name, objSession } }));
                // Each saved file's JSON is sent separately, and every send must report success.
                foreach (JsonClient objJson in objDAO.LoadJsonClients())
                    Assert.True(objController.SendClient(CONST_S_SERVICE_KEY, "sk-ana", objJson.Json));

                ITick objTicks = objController.LoadUserTicks(CONST_S_SERVICE_KEY, "sk-ana");
                Assert.Equal(2, objTicks.TotalTicks);
                Assert.Equal(35, objTicks.TotalTime);

                IActivityReport objReport = objController.LoadActivityReports(CONST_S_SERVICE_KEY, "sk-ana").Single();
                Assert.Equal("Planta Térrea.dwg", objReport.Name);
                // The report's worked time equals the uploaded period's 35 minutes.
                Assert.Equal(TimeSpan.FromMinutes(35), objReport.WorkedTime);

                Assert.True(objController.InviteFriendsByEmail(CONST_S_SERVICE_KEY, "sk-ana", "bia@example.com"));
                IRankingItem[] arrRanking = objController.GetMinimalRankingItems(CONST_S_SERVICE_KEY, "sk-ana");
                // After the invitation the ranking holds the sender and the invited user in that
                // order, the sender carrying the 2 ticks just earned.
                Assert.Equal(new[] { "Ana", "Bia" }, arrRanking.Select(r => r.User.Name));
                Assert.Equal(2, arrRanking[0].CurrentTicks);

                // The window starts ten minutes back, so it takes in the tick award and the
                // invitation made above.
                INotification[] arrNew = objController.GetNewNotifications(CONST_S_SERVICE_KEY, "sk-ana", DateTime.Now.AddMinutes(-10), 50, 50);
                Assert.Equal("You earned 2 ticks.", arrNew.Single().Message);
                Assert.Equal("Friend invitation", objController.GetNewNotifications(CONST_S_SERVICE_KEY, "sk-bia", DateTime.Now.AddMinutes(-10), 50, 50).Single().Title);
            }
        }

        [Fact]
        public void ClosedPortGivesFalseNullAndTheRegistryTicks()
        {
            var objController = Create("RevitWebServiceController");
            // No OblaDexServiceStub is started here, so every call fails; the tick count then
            // comes from the registry value set to 7.
            ServiceRegistry.SetNumberTicks(7);

            // Failures show as false for sends and invitations and as null for reports, ranking
            // and notifications, while ticks still come back as an object.
            Assert.False(objController.SendClient(CONST_S_SERVICE_KEY, "sk-ana", "\"objClient\" : {}"));
            Assert.False(objController.InviteFriendsByEmail(CONST_S_SERVICE_KEY, "sk-ana", "bia@example.com"));
            Assert.Equal(7, objController.LoadUserTicks(CONST_S_SERVICE_KEY, "sk-ana").TotalTicks);
            Assert.Null(objController.LoadActivityReports(CONST_S_SERVICE_KEY, "sk-ana"));
            Assert.Null(objController.GetMinimalRankingItems(CONST_S_SERVICE_KEY, "sk-ana"));
            Assert.Null(objController.GetNewNotifications(CONST_S_SERVICE_KEY, "sk-ana", DateTime.Now, 50, 50));
        }
    }
}
