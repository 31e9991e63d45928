using PELRIMEX.Warehouse.Core;

namespace PELRIMEX.Warehouse.Client
{
    /// <summary>The Warehouse.NET server operations the client calls.</summary>
    public interface IWarehouseServer
    {
        int CoreVersion { get; }
        bool UserExists(string sEmail);
        Document CreateDocument(LoginSession objSession, DocumentType enumType, string sFileName);
        void UploadChunk(LoginSession objSession, string sDocumentID, byte[] arrChunk, int iCount);
        void UpdateDocumentInfo(LoginSession objSession, Document objDocument);
        Message SendMessage(LoginSession objSession, string sTo, string sTitle, string sBody, Document[] arrAttachments);
        Message[] ReceiveMessages(string sUser, string sPassword, bool bLeaveOnServer);
    }

    public interface IWarehouseClientListener
    {
        void InvalidRequester();
        void WarehouseServerNotAvailable(string sReason);
        void WarehouseWrongCoreVersion();
    }

    public interface ISendMessageListener
    {
        void InvalidDestination(string sDestinationEmail);
        void DocumentInitializationStarted();
        void DocumentInitializationFinished(Document objProject);
        void DocumentInitializationFailed();
        void UploadStarted(Document objProject);
        void UploadProgressChanged(Document objProject, int iPctUploaded);
        void UploadFinished(Document objProject);
        void UploadFailed(Document objProject);
        void UpdateProjectInfoStarted(Document objProject);
        void UpdateProjectInfoFinished(Document objProject);
        void UpdateProjectInfoFailed(Document objProject);
        void MessageSendStarted(Document objProject);
        void MessageSendFinished(Message objMessage);
        void MessageSendFailed(Document objProject);
    }

    public interface ILoginRequester
    {
        LoginSession RequestLogin();
    }
}
