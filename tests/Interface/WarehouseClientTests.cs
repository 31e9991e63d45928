/*
 * Tests WarehouseClient.SendToWarehouse against a LocalFolderWarehouse in a temp folder, uploading
 * a 150000-byte file. Send points the static server at the given instance, gives the shared
 * Recorder the login session, and registers it as both client listener and send-message listener,
 * so every callback lands in one ordered event list. A successful send must run the init, upload,
 * info and send phases in order, reach 100 percent, store the exact bytes and put one file in the
 * recipient's inbox. Each refused send must stop before any document is stored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELRIMEX.Warehouse.Client;
using PELRIMEX.Warehouse.Core;
using Warehouse;
using Xunit;

namespace PELRIMEX.Tests.Interface
{
    [Collection("Warehouse")]
    public class WarehouseClientTests : IDisposable
    {
        private readonly string _sRoot = Path.Combine(Path.GetTempPath(), "wh-" + Guid.NewGuid().ToString("N"));
        private readonly LocalFolderWarehouse _objServer;
        private readonly Recorder _objRecorder = new Recorder();
        private readonly string _sFile;

        public WarehouseClientTests()
        {
            _objServer = new LocalFolderWarehouse(_sRoot);
            _objServer.AddUser("me@x.com");
            _objServer.AddUser("you@x.com");
            _sFile = Path.Combine(_sRoot, "plan.pelrimex");
            // The byte cast wraps i modulo 256, so the file repeats 0 to 255, and the stored
            // document must match it byte for byte.
            File.WriteAllBytes(_sFile, Enumerable.Range(0, 150000).Select(i => (byte)i).ToArray());
        }

        public void Dispose()
        {
            WarehouseClient.Server = null;
            Directory.Delete(_sRoot, true);
        }

        private void Send(IWarehouseServer objServer, string sTo, LoginSession objSession)
        {
            WarehouseClient.Server = objServer;
            _objRecorder.Session = objSession;
            var objClient = new WarehouseClient(null);
            objClient.AddListener((IWarehouseClientListener)_objRecorder);
            objClient.AddListener((ISendMessageListener)_objRecorder);
            // The recorder is also passed as the login requester, so RequestLogin returns the
            // session set above; a null session leads to InvalidRequester in the refusal test.
            objClient.SendToWarehouse("key", _objRecorder, sTo, "Plan", "see attached", _sFile, DocumentType.PELRIMEX_FILE);
        }

        private static LoginSession Me { get { return new LoginSession("s1", new WarehouseUser(1, "me@x.com", "Me")); } }

        [Fact]
        public void SendsTheFileAsAMessageAttachment()
        {
            Send(_objServer, "you@x.com", Me);

            // Progress callbacks are dropped before the comparison, so only the order of the phase
            // events is checked, and LastPct holds the final percentage.
            Assert.Equal(new[] { "InitStarted", "InitFinished", "UploadStarted", "UploadFinished", "InfoStarted", "InfoFinished", "SendStarted", "SendFinished" }, _objRecorder.Events.Where(e => e != "Progress"));
            Assert.Equal(100, _objRecorder.LastPct);
            Document objSent = _objRecorder.Sent.Attachments.Single();
            Assert.Equal(File.ReadAllBytes(_sFile), _objServer.ReadDocument(objSent.DocumentID));
            Assert.Single(Directory.GetFiles(Path.Combine(_sRoot, "users", "you@x.com", "inbox")));
        }

        [Fact]
        public void StopsBeforeUploadingWhenTheWarehouseRefuses()
        {
            // All four sends share one recorder, so the list gathers one refusal per send: no
            // server, a server one core version above the client, no login session, then an
            // unknown recipient.
            Send(null, "you@x.com", Me);
            Send(new LocalFolderWarehouse(_sRoot, WarehouseClient.CoreVersion + 1), "you@x.com", Me);
            Send(_objServer, "you@x.com", null);
            Send(_objServer, "nobody@x.com", Me);

            Assert.Equal(new[] { "NotAvailable", "WrongVersion", "InvalidRequester", "InvalidDestination" }, _objRecorder.Events);
            // An empty documents folder shows that none of the refused sends uploaded anything.
            Assert.Empty(Directory.GetFiles(Path.Combine(_sRoot, "documents")));
        }

        /// <summary>
        /// Records each callback as a short event name in call order, and keeps the last sent
        /// message and the last percentage for assertions.
        /// </summary>
        private class Recorder : IWarehouseClientListener, ISendMessageListener, ILoginRequester
        {
            public readonly List<string> Events = new List<string>();
            public LoginSession Session;
            public Message Sent;
            public int LastPct;

            public LoginSession RequestLogin() { return Session; }
            public void InvalidRequester() { Events.Add("InvalidRequester"); }
            public void WarehouseServerNotAvailable(string sReason) { Events.Add("NotAvailable"); }
            public void WarehouseWrongCoreVersion() { Events.Add("WrongVersion"); }
            public void InvalidDestination(string sDestinationEmail) { Events.Add("InvalidDestination"); }
            public void DocumentInitializationStarted() { Events.Add("InitStarted"); }
            public void DocumentInitializationFinished(Document objProject) { Events.Add("InitFinished"); }
            public void DocumentInitializationFailed() { Events.Add("InitFailed"); }
            public void UploadStarted(Document objProject) { Events.Add("UploadStarted"); }
            public void UploadProgressChanged(Document objProject, int iPct) { Events.Add("Progress"); LastPct = iPct; }
            public void UploadFinished(Document objProject) { Events.Add("UploadFinished"); }
            public void UploadFailed(Document objProject) { Events.Add("UploadFailed"); }
            public void UpdateProjectInfoStarted(Document objProject) { Events.Add("InfoStarted"); }
            public void UpdateProjectInfoFinished(Document objProject) { Events.Add("InfoFinished"); }
            public void UpdateProjectInfoFailed(Document objProject) { Events.Add("InfoFailed"); }
            public void MessageSendStarted(Document objProject) { Events.Add("SendStarted"); }
            public void MessageSendFinished(Message objMessage) { Events.Add("SendFinished"); Sent = objMessage; }
            public void MessageSendFailed(Document objProject) { Events.Add("SendFailed"); }
        }
    }
}
