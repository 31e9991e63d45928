/*
 * Appends timestamped lines to one log file per process and lets the user send the collected logs.
 * Initialize builds the single instance. The static LogMessage and LogError, the
 * ServiceLoggerAncestor overrides and the OFCILogger members all end in Write, which appends under
 * a lock shared by the whole process. GetLogFile, CleanLogFile and DeleteLogFile take the same
 * lock, so an append never interleaves with opening, emptying or deleting the file. SendLog and
 * SendLogManually gather this log and any extra loggers through GetLogs, then either mail their
 * text or show it in a dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JaldeFen.Utilities.Logger;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The application log: one file per process name under the user's local application data,
    /// written by the static calls, by core through ServiceLoggerAncestor and by anyone handed
    /// Logger. Before Initialize the calls are dropped.
    /// </summary>
    public class ServiceLogger : ServiceLoggerAncestor, OFCILogger
    {
        /// <summary>
        /// Prefix of every written line, with a 24-hour clock; it is followed by ": " and the text.
        /// </summary>
        private const string CONST_S_DATE_FORMAT = "yyyy/MM/dd HH:mm:ss";
        private static ServiceLogger _objCurrent;
        /// <summary>
        /// Static, so every write, truncation, deletion and open in the process is serialized, not
        /// just those on one instance.
        /// </summary>
        private static readonly object _objLock = new object();
        private readonly string _sFile;

        /// <summary>
        /// Private: the only instance comes from Initialize. The folder is created here so the
        /// first AppendAllText does not fail on a missing directory. CreateDirectory does nothing
        /// when the folder already exists.
        /// </summary>
        private ServiceLogger(string sFile)
        {
            _sFile = sFile;
            Directory.CreateDirectory(Path.GetDirectoryName(sFile));
        }

        public static OFCILogger Logger { get { return _objCurrent; } }

        public static void Initialize()
        {
            // A second call keeps the first instance and its file.
            if (_objCurrent != null)
                return;
            string sFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaldeFen", "Logs");
            // The file is named after the executable's process name, so every instance of the same
            // executable appends to the same file.
            _objCurrent = new ServiceLogger(Path.Combine(sFolder, System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".log"));
        }

        public static void LogMessage(string sMessage)
        {
            if (_objCurrent != null)
                _objCurrent.AppendMessage(sMessage);
        }

        public static void LogError(Exception excError)
        {
            if (_objCurrent != null)
                _objCurrent.AppendError(excError);
        }

        /// <summary>
        /// Mails this log and the extra ones to support; false when the mail could not be sent.
        /// </summary>
        public static bool SendLog(string sProductName, string sVersion, string sSerialNumber, Dictionary<string, OFCILogger> mapExtraLogFiles)
        {
            try
            {
                StringBuilder sbBody = new StringBuilder();
                // The body is a header with product, version and serial number, followed by each
                // log between START and END markers.
                sbBody.AppendFormat("Application Platform: {0}\nApplication Version: {1}\nApplication Serial Number: {2}\n", sProductName, sVersion, sSerialNumber);
                foreach (KeyValuePair<string, OFCILogger> kvp in GetLogs(mapExtraLogFiles))
                {
                    // GetLogFile opens with FileShare.ReadWrite, so the file can be read while
                    // appends continue. Disposing the reader closes the stream the logger handed
                    // out.
                    using (StreamReader objReader = new StreamReader(kvp.Value.GetLogFile()))
                    {
                        sbBody.AppendFormat("\n\n********LOG START*******\nLog name: {0}\n{1}\n\n********LOG END*******\n", kvp.Key, objReader.ReadToEnd());
                    }
                }
                // The result of the mail call is returned as is.
                return ServiceWeb.SendEmail("support@helpdesk.example", string.Format("Log {0} {1}", sProductName, sVersion), sbBody.ToString());
            }
            catch (Exception exc)
            {
                // Any failure while reading or sending is written to this same log, and the caller
                // gets false.
                LogError(exc);
                return false;
            }
        }

        /// <summary>
        /// Shows the logs so the user can copy them or mail them himself.
        /// </summary>
        public static void SendLogManually(string sProductName, string sVersion, string sSerialNumber, Dictionary<string, OFCILogger> mapExtraLogFiles)
        {
            // ShowDialog blocks until the user closes the viewer, and the form is disposed
            // afterwards.
            using (LogViewerForm objForm = new LogViewerForm(sProductName, sVersion, sSerialNumber, GetLogs(mapExtraLogFiles)))
            {
                objForm.ShowDialog();
            }
        }

        private static Dictionary<string, OFCILogger> GetLogs(Dictionary<string, OFCILogger> mapExtraLogFiles)
        {
            Dictionary<string, OFCILogger> mapLogs = new Dictionary<string, OFCILogger>();
            // The main log is keyed by its file name, e.g. the process name plus ".log". An extra
            // logger under the same key replaces it, because the loop assigns by indexer instead
            // of Add.
            if (_objCurrent != null)
                mapLogs.Add(Path.GetFileName(_objCurrent._sFile), _objCurrent);
            if (mapExtraLogFiles != null)
                foreach (KeyValuePair<string, OFCILogger> kvp in mapExtraLogFiles)
                    mapLogs[kvp.Key] = kvp.Value;
            return mapLogs;
        }

        private void Write(string sText)
        {
            lock (_objLock)
            {
                File.AppendAllText(_sFile, string.Format("{0}: {1}{2}", DateTime.Now.ToString(CONST_S_DATE_FORMAT), sText, Environment.NewLine));
            }
        }

        #region ServiceLoggerAncestor
        public override void AppendMessage(string sMessage)
        {
            Write(sMessage);
        }

        /// <summary>
        /// Goes through the full LogError with a null ID, so the header line reads "Error ID - "
        /// with nothing after it.
        /// </summary>
        public override void AppendError(Exception excError)
        {
            ((OFCILogger)this).LogError(null, excError);
        }
        #endregion

        #region OFCILogger
        void OFCILogger.LogMessage(string sMessage)
        {
            Write(sMessage);
        }

        void OFCILogger.LogError(string sErrorUniqueID, Exception excError, string sExtraErrorDetails)
        {
            // The whole block, from ERROR LOG START to ERROR LOG END, goes out in one Write, so it
            // carries a single timestamp and no other line can land inside it.
            StringBuilder sbText = new StringBuilder(string.Format("Error ID - {0}{1}ERROR LOG START", sErrorUniqueID, Environment.NewLine));
            if (!string.IsNullOrEmpty(sExtraErrorDetails))
                sbText.Append(Environment.NewLine).Append(sExtraErrorDetails);
            // Walks the InnerException chain from outer to inner. Each level adds tab-indented
            // Type, Message, Source and Stack lines; a null exception adds none.
            for (Exception excCurrent = excError; excCurrent != null; excCurrent = excCurrent.InnerException)
            {
                sbText.AppendFormat("{0}\tType: {1}{0}\tMessage: {2}{0}\tSource: {3}{0}\tStack: {4}", Environment.NewLine,
                    excCurrent.GetType().FullName, excCurrent.Message, excCurrent.Source, excCurrent.StackTrace);
            }
            Write(sbText.Append(Environment.NewLine).Append("ERROR LOG END").ToString());
        }

        void OFCILogger.LogError(string sErrorUniqueID, Exception excError)
        {
            ((OFCILogger)this).LogError(sErrorUniqueID, excError, null);
        }

        void OFCILogger.LogStep(OFCILogStep objStep)
        {
            // The step is written through its ToString.
            Write("STEP - " + objStep);
        }

        void OFCILogger.LogDump(OFCILogStep[] arrSteps)
        {
            StringBuilder sbText = new StringBuilder("STEP DUMP");
            // Steps are numbered from 1, one per line under the "STEP DUMP" header.
            for (int i = 0; i < arrSteps.Length; i++)
                sbText.AppendFormat("{0}\t#{1}: {2}", Environment.NewLine, i + 1, arrSteps[i]);
            Write(sbText.ToString());
        }

        Stream OFCILogger.GetLogFile()
        {
            lock (_objLock)
            {
                // The lock covers only the opening. OpenOrCreate means a deleted log comes back as
                // an empty file instead of throwing. The caller owns the returned stream and must
                // dispose it.
                return new FileStream(_sFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
            }
        }

        void OFCILogger.CleanLogFile()
        {
            lock (_objLock)
            {
                // Empties the file but keeps it in place.
                File.WriteAllText(_sFile, string.Empty);
            }
        }

        void OFCILogger.DeleteLogFile()
        {
            lock (_objLock)
            {
                // The next Write recreates the file, since AppendAllText creates a missing file
                // and the folder is left in place.
                File.Delete(_sFile);
            }
        }
        #endregion
    }
}
