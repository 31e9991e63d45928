using System;
using System.Collections.Generic;
using System.IO;
using JaldeFen.Utilities.Logger;
using PELRIMEX.Warehouse.Core;

namespace PELRIMEX.Warehouse.Client
{
    /// <summary>
    /// Sends a file to another user through Warehouse.NET: the file becomes a document, is
    /// uploaded in chunks and attached to a message; each phase is reported to the listeners.
    /// The host sets Server (none set: the warehouse is not available).
    /// </summary>
    public class WarehouseClient
    {
        public const int CoreVersion = 1;
        private const int CONST_I_CHUNK_SIZE = 64 * 1024;

        public static IWarehouseServer Server { get; set; }

        private readonly OFCILogger _objLogger;
        private readonly List<IWarehouseClientListener> _lstClientListeners = new List<IWarehouseClientListener>();
        private readonly List<ISendMessageListener> _lstSendListeners = new List<ISendMessageListener>();

        public WarehouseClient(OFCILogger objLogger)
        {
            _objLogger = objLogger;
        }

        public void AddListener(IWarehouseClientListener objListener) { _lstClientListeners.Add(objListener); }
        public void AddListener(ISendMessageListener objListener) { _lstSendListeners.Add(objListener); }
        public void RemoveListener(IWarehouseClientListener objListener) { _lstClientListeners.Remove(objListener); }
        public void RemoveListener(ISendMessageListener objListener) { _lstSendListeners.Remove(objListener); }

        public void SendToWarehouse(string sRequesterKey, ILoginRequester objRequester, string sDestinationEmail, string sTitle, string sMessage, string sFilePath, DocumentType enumType)
        {
            // Server is read once, so every call of this send goes to the same server even if the
            // host sets another one meanwhile.
            IWarehouseServer objServer = Server;
            try
            {
                // The throw lands in the catch below, so a missing server is reported to listeners
                // as "not available", like a server error.
                if (objServer == null)
                    throw new InvalidOperationException("No Warehouse.NET server is set.");
                // A version mismatch gets its own event, and nothing is sent.
                if (objServer.CoreVersion != CoreVersion)
                {
                    _lstClientListeners.ForEach(l => l.WarehouseWrongCoreVersion());
                    return;
                }
            }
            catch (Exception exc)
            {
                Log(exc);
                _lstClientListeners.ForEach(l => l.WarehouseServerNotAvailable(exc.Message));
                return;
            }

            // Exceptions from RequestLogin or UserExists are not caught here and reach the caller
            // without any listener event.
            LoginSession objSession = objRequester.RequestLogin();
            // The requester must be a known warehouse user before the destination is checked.
            if (objSession == null || objSession.User == null || !objServer.UserExists(objSession.User.Email))
            {
                _lstClientListeners.ForEach(l => l.InvalidRequester());
                return;
            }
            if (!objServer.UserExists(sDestinationEmail))
            {
                _lstSendListeners.ForEach(l => l.InvalidDestination(sDestinationEmail));
                return;
            }

            Document objDocument;
            _lstSendListeners.ForEach(l => l.DocumentInitializationStarted());
            try
            {
                objDocument = objServer.CreateDocument(objSession, enumType, Path.GetFileName(sFilePath));
            }
            catch (Exception exc)
            {
                Log(exc);
                _lstSendListeners.ForEach(l => l.DocumentInitializationFailed());
                return;
            }
            _lstSendListeners.ForEach(l => l.DocumentInitializationFinished(objDocument));

            // Each step stops the send when it fails, so the later steps never raise their Started
            // event.
            if (!Step(objDocument, l => l.UploadStarted(objDocument), () => Upload(objServer, objSession, objDocument, sFilePath), l => l.UploadFinished(objDocument), l => l.UploadFailed(objDocument)))
                return;
            if (!Step(objDocument, l => l.UpdateProjectInfoStarted(objDocument), () => objServer.UpdateDocumentInfo(objSession, objDocument), l => l.UpdateProjectInfoFinished(objDocument), l => l.UpdateProjectInfoFailed(objDocument)))
                return;

            Message objSent = null;
            // MessageSendFinished needs the sent message, so it is raised here rather than through
            // Step, whose finished action is empty.
            if (Step(objDocument, l => l.MessageSendStarted(objDocument), () => objSent = objServer.SendMessage(objSession, sDestinationEmail, sTitle, sMessage, new[] { objDocument }), l => { }, l => l.MessageSendFailed(objDocument)))
                _lstSendListeners.ForEach(l => l.MessageSendFinished(objSent));
        }

        /// <summary>
        /// Raises Started, runs the work, then raises either Failed or Finished, never both.
        /// Returns whether the send goes on.
        /// </summary>
        private bool Step(Document objDocument, Action<ISendMessageListener> actStarted, Action actWork, Action<ISendMessageListener> actFinished, Action<ISendMessageListener> actFailed)
        {
            _lstSendListeners.ForEach(actStarted);
            try
            {
                actWork();
            }
            catch (Exception exc)
            {
                Log(exc);
                _lstSendListeners.ForEach(actFailed);
                return false;
            }
            _lstSendListeners.ForEach(actFinished);
            return true;
        }

        private void Upload(IWarehouseServer objServer, LoginSession objSession, Document objDocument, string sFilePath)
        {
            using (FileStream objStream = File.OpenRead(sFilePath))
            {
                // Size is set before the first chunk because it is the percentage's divisor. For
                // an empty file the loop never runs, so there is no division by zero.
                objDocument.Size = objStream.Length;
                byte[] arrBuffer = new byte[CONST_I_CHUNK_SIZE];
                long lSent = 0;
                int iRead;
                // For a 150 KiB file, the chunks are 64, 64 and 22 KiB and the progress is 42, 85
                // and 100.
                while ((iRead = objStream.Read(arrBuffer, 0, arrBuffer.Length)) > 0)
                {
                    // The buffer is reused, and only its first iRead bytes belong to this chunk;
                    // the last chunk is usually shorter.
                    objServer.UploadChunk(objSession, objDocument.DocumentID, arrBuffer, iRead);
                    lSent += iRead;
                    int iPct = (int)(lSent * 100 / objDocument.Size);
                    _lstSendListeners.ForEach(l => l.UploadProgressChanged(objDocument, iPct));
                }
            }
        }

        private void Log(Exception exc)
        {
            // With no logger, errors are only reported to the listeners.
            if (_objLogger != null)
                _objLogger.LogError("WarehouseClient", exc);
        }
    }
}
