// Stand-in for the Warehouse.NET server (PELRIMEX.Warehouse.Client.IWarehouseServer): users are folders
// under <root>/users/<email>, documents are files under <root>/documents (<id> content, <id>.info name,
// type, size, owner), and a sent message is <root>/users/<to>/inbox/<id>.txt naming its attachments.
using System;
using System.IO;
using System.Linq;
using PELRIMEX.Warehouse.Client;
using PELRIMEX.Warehouse.Core;

namespace Warehouse
{
    public class LocalFolderWarehouse : IWarehouseServer
    {
        private readonly string _sRoot;

        public LocalFolderWarehouse(string sRoot, int iCoreVersion = WarehouseClient.CoreVersion)
        {
            _sRoot = sRoot;
            CoreVersion = iCoreVersion;
            Directory.CreateDirectory(DocumentsFolder);
        }

        public int CoreVersion { get; private set; }

        private string DocumentsFolder { get { return Path.Combine(_sRoot, "documents"); } }

        private string UserFolder(string sEmail) { return Path.Combine(_sRoot, "users", sEmail.Trim().ToLowerInvariant()); }

        public void AddUser(string sEmail)
        {
            Directory.CreateDirectory(Path.Combine(UserFolder(sEmail), "inbox"));
        }

        public bool UserExists(string sEmail)
        {
            return !String.IsNullOrWhiteSpace(sEmail) && sEmail.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && Directory.Exists(UserFolder(sEmail));
        }

        public Document CreateDocument(LoginSession objSession, DocumentType enumType, string sFileName)
        {
            CheckSession(objSession);
            var objDocument = new Document { DocumentID = Guid.NewGuid().ToString("N"), Type = enumType, FileName = sFileName };
            File.WriteAllBytes(DocumentPath(objDocument.DocumentID), new byte[0]);
            WriteInfo(objSession, objDocument);
            return objDocument;
        }

        public void UploadChunk(LoginSession objSession, string sDocumentID, byte[] arrChunk, int iCount)
        {
            CheckSession(objSession);
            using (var objStream = new FileStream(DocumentPath(sDocumentID), FileMode.Append, FileAccess.Write))
                objStream.Write(arrChunk, 0, iCount);
        }

        public void UpdateDocumentInfo(LoginSession objSession, Document objDocument)
        {
            CheckSession(objSession);
            if (new FileInfo(DocumentPath(objDocument.DocumentID)).Length != objDocument.Size)
                throw new InvalidDataException("Uploaded size differs from the document size.");
            WriteInfo(objSession, objDocument);
        }

        public Message SendMessage(LoginSession objSession, string sTo, string sTitle, string sBody, Document[] arrAttachments)
        {
            CheckSession(objSession);
            if (!UserExists(sTo))
                throw new ArgumentException("Unknown destination " + sTo);
            var objMessage = new Message { MessageID = Guid.NewGuid().ToString("N"), From = objSession.User.Email, To = sTo, Title = sTitle, Body = sBody, Attachments = arrAttachments };
            File.WriteAllLines(Path.Combine(UserFolder(sTo), "inbox", objMessage.MessageID + ".txt"),
                new[] { objMessage.From, sTitle, String.Join(",", arrAttachments.Select(d => d.DocumentID)), sBody });
            return objMessage;
        }

        /// <summary>The content of a stored document.</summary>
        public byte[] ReadDocument(string sDocumentID)
        {
            return File.ReadAllBytes(DocumentPath(sDocumentID));
        }

        private string DocumentPath(string sDocumentID)
        {
            if (String.IsNullOrEmpty(sDocumentID) || sDocumentID.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                throw new ArgumentException("Invalid document id");
            return Path.Combine(DocumentsFolder, sDocumentID);
        }

        private void CheckSession(LoginSession objSession)
        {
            if (objSession == null || String.IsNullOrEmpty(objSession.Key) || !UserExists(objSession.User.Email))
                throw new UnauthorizedAccessException("No valid warehouse session.");
        }

        private void WriteInfo(LoginSession objSession, Document objDocument)
        {
            File.WriteAllLines(DocumentPath(objDocument.DocumentID) + ".info", new[] { objDocument.FileName, objDocument.Type.ToString(), objDocument.Size.ToString(), objSession.User.Email });
        }
    }
}
