/*
 * Tests ServiceWarehouse.CheckMessages against a LocalFolderWarehouse in a temp folder, set as the
 * static WarehouseClient.Server; Dispose clears it and deletes the folder. One message goes to the
 * second user. Checking with true returns it and raises MessagesReceived with its attachment. A
 * check with false still returns it, and a further check with false finds none. So true leaves
 * messages on the server, false removes them, and an unknown user gets an empty result.
 */
using System;
using System.IO;
using System.Linq;
using PELRIMEX.Interface;
using PELRIMEX.Warehouse.Client;
using PELRIMEX.Warehouse.Core;
using Warehouse;
using Xunit;

namespace PELRIMEX.Tests.Interface
{
    [Collection("Warehouse")]
    public class WarehouseAutoCheckTests : IDisposable
    {
        private readonly string _sRoot = Path.Combine(Path.GetTempPath(), "whc-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            WarehouseClient.Server = null;
            Directory.Delete(_sRoot, true);
        }

        [Fact]
        public void TheCheckReceivesTheUsersMessagesAndLeavesThemOnTheServerOnlyWhenAsked()
        {
            var objServer = new LocalFolderWarehouse(Path.Combine(_sRoot, "server"));
            objServer.AddUser("me@x.com");
            objServer.AddUser("you@x.com");
            var objMe = new LoginSession("s1", new WarehouseUser(1, "me@x.com", "Me"));
            objServer.SendMessage(objMe, "you@x.com", "Plan", "see attached", new[] { new Document { DocumentID = "d1" } });
            Message[] arrReceived = null;
            Action<Message[]> evReceived = a => arrReceived = a;
            ServiceWarehouse.MessagesReceived += evReceived;
            WarehouseClient.Server = objServer;

            Assert.Equal("me@x.com", ServiceWarehouse.CheckMessages("you@x.com", "pw", true).Single().From);
            Assert.Equal("d1", arrReceived.Single().Attachments.Single().DocumentID);
            Assert.Equal("Plan", ServiceWarehouse.CheckMessages("you@x.com", "pw", false).Single().Title);
            Assert.Empty(ServiceWarehouse.CheckMessages("you@x.com", "pw", false));
            Assert.Empty(ServiceWarehouse.CheckMessages("nobody@x.com", "pw", false));
            ServiceWarehouse.MessagesReceived -= evReceived;
        }
    }
}
