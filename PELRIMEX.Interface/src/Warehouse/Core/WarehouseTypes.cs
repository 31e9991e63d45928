namespace PELRIMEX.Warehouse.Core
{
    /// <summary>What a warehouse document holds: a typical (project bytes) or a .pelrimex file.</summary>
    public enum DocumentType
    {
        PELRIMEX,
        PELRIMEX_FILE
    }

    /// <summary>
    /// DocumentID is the key chunks are uploaded under. Size is filled from the file length before
    /// the upload.
    /// </summary>
    public class Document
    {
        public string DocumentID { get; set; }
        public DocumentType Type { get; set; }
        public string FileName { get; set; }
        public long Size { get; set; }
    }

    public class WarehouseUser
    {
        public WarehouseUser(int iID, string sEmail, string sName)
        {
            ID = iID;
            Email = sEmail;
            Name = sName;
        }

        public int ID { get; private set; }
        public string Email { get; private set; }
        public string Name { get; private set; }
    }

    /// <summary>
    /// Passed to every server call. A session without a User is treated as an invalid requester.
    /// </summary>
    public class LoginSession
    {
        public LoginSession(string sKey, WarehouseUser objUser)
        {
            Key = sKey;
            User = objUser;
        }

        public string Key { get; private set; }
        public WarehouseUser User { get; private set; }
    }

    /// <summary>
    /// Returned by SendMessage and handed to MessageSendFinished; the attachments are the documents
    /// sent with it.
    /// </summary>
    public class Message
    {
        public string MessageID { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public Document[] Attachments { get; set; }
    }
}
