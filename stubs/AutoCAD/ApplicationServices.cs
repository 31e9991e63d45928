// Stand-in for AutoCAD's API (Autodesk.AutoCAD.ApplicationServices): the document manager, documents, their events and command dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly DocumentCollection _objDocumentManager = new DocumentCollection();

        public static DocumentCollection DocumentManager
        {
            get { return _objDocumentManager; }
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollection : IEnumerable<Document>
    {
        private readonly List<Document> _lstDocuments = new List<Document>();
        private int _iNewDrawings;

        internal DocumentCollection() { }

        public event EventHandler<DocumentCollectionEventArgs> DocumentCreated;
        public event EventHandler<DocumentDestroyedEventArgs> DocumentDestroyed;
        public event EventHandler<DocumentLockModeChangedEventArgs> DocumentLockModeChanged;

        public Document MdiActiveDocument { get; set; }

        public int Count
        {
            get { return _lstDocuments.Count; }
        }

        /// <summary>
        /// New drawing ("DrawingN.dwg") from a template; it becomes the active document.
        /// </summary>
        public Document Add(string templateFileName)
        {
            // The template name is ignored here; AutoCAD builds the new drawing from that
            // template.
            _iNewDrawings++;
            return AddDocument(new Document(this, "Drawing" + _iNewDrawings + ".dwg"));
        }

        /// <summary>
        /// Opens a drawing: its database reads the file before the document exists, then the document becomes active.
        /// </summary>
        public Document Open(string fileName)
        {
            Document objDocument = new Document(this, fileName);
            objDocument.Database.ReadDwgFile(fileName);
            return AddDocument(objDocument);
        }

        private Document AddDocument(Document objDocument)
        {
            _lstDocuments.Add(objDocument);
            // The document becomes active without the DocumentToBeActivated and DocumentActivated
            // events that AutoCAD raises.
            MdiActiveDocument = objDocument;
            EventHandler<DocumentCollectionEventArgs> handler = DocumentCreated;
            if (handler != null)
            {
                handler(this, new DocumentCollectionEventArgs(objDocument));
            }
            return objDocument;
        }

        internal void Close(Document objDocument)
        {
            objDocument.RaiseBeginDocumentClose();
            _lstDocuments.Remove(objDocument);
            if (MdiActiveDocument == objDocument)
            {
                MdiActiveDocument = _lstDocuments.Count > 0 ? _lstDocuments[_lstDocuments.Count - 1] : null;
            }
            EventHandler<DocumentDestroyedEventArgs> handler = DocumentDestroyed;
            if (handler != null)
            {
                handler(this, new DocumentDestroyedEventArgs(objDocument.Name));
            }
        }

        internal void RaiseLockModeChanged(Document objDocument, string sGlobalCommandName)
        {
            EventHandler<DocumentLockModeChangedEventArgs> handler = DocumentLockModeChanged;
            if (handler != null)
            {
                handler(this, new DocumentLockModeChangedEventArgs(objDocument, sGlobalCommandName));
            }
        }

        public IEnumerator<Document> GetEnumerator()
        {
            return _lstDocuments.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class Document
    {
        private readonly DocumentCollection _objManager;
        private readonly List<string> _lstSentStrings = new List<string>();

        internal Document(DocumentCollection objManager, string sName)
        {
            _objManager = objManager;
            Name = sName;
            Database = new Database();
        }

        public event EventHandler<DocumentBeginCloseEventArgs> BeginDocumentClose;

        public string Name { get; private set; }

        public Database Database { get; private set; }

        /// <summary>
        /// Every string sent to the command line, in order.
        /// </summary>
        public IList<string> SentStrings
        {
            get { return _lstSentStrings.AsReadOnly(); }
        }

        /// <summary>
        /// Runs the commands in the string (a space or line break ends each). Each command locks the document
        /// (DocumentLockModeChanged with its name) and unlocks it when done (with "#" + its name), like AutoCAD; a
        /// command registered through Internal.Utils.AddCommand runs in between. Unlike AutoCAD, this runs at once.
        /// </summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            _lstSentStrings.Add(command);
            if (activate)
            {
                _objManager.MdiActiveDocument = this;
            }
            foreach (string sName in command.Split(new char[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string sGlobalName = sName.ToUpperInvariant();
                _objManager.RaiseLockModeChanged(this, sGlobalName);
                CommandCallback func = Autodesk.AutoCAD.Internal.Utils.GetCommand(sName);
                try
                {
                    // A name with no command registered through AddCommand runs nothing and
                    // reports nothing, so built-in commands such as QSAVE and SAVEAS only raise
                    // the lock events here; AutoCAD runs its own commands and reports unknown
                    // ones.
                    if (func != null)
                    {
                        func();
                    }
                }
                finally
                {
                    _objManager.RaiseLockModeChanged(this, "#" + sGlobalName);
                }
            }
        }

        /// <summary>
        /// Closes the document without saving: BeginDocumentClose, then DocumentDestroyed on the manager.
        /// </summary>
        public void CloseAndDiscard()
        {
            _objManager.Close(this);
        }

        internal void RaiseBeginDocumentClose()
        {
            EventHandler<DocumentBeginCloseEventArgs> handler = BeginDocumentClose;
            if (handler != null)
            {
                handler(this, new DocumentBeginCloseEventArgs());
            }
        }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document objDocument)
        {
            Document = objDocument;
        }

        public Document Document { get; private set; }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs(string sFileName)
        {
            FileName = sFileName;
        }

        public string FileName { get; private set; }
    }

    public class DocumentBeginCloseEventArgs : EventArgs
    {
    }

    public class DocumentLockModeChangedEventArgs : EventArgs
    {
        internal DocumentLockModeChangedEventArgs(Document objDocument, string sGlobalCommandName)
        {
            Document = objDocument;
            GlobalCommandName = sGlobalCommandName;
        }

        public Document Document { get; private set; }

        public string GlobalCommandName { get; private set; }
    }
}
