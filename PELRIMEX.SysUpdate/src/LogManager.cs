/*
 * Keeps one shared OFCILogger that appends every entry as a timestamped line to a single text file
 * in the temp folder. Messages, errors, steps and step dumps all pass through Write. The same
 * object can also read, empty or delete that file.
 */
using System;
using System.IO;
using JaldeFen.Utilities.Logger;

namespace PELRIMEX.SysUpdate
{
    /// <summary>
    /// The logs of the activation: the connection checks go to PELRIMEXProxyConnection.log in TEMP.
    /// </summary>
    internal static class LogManager
    {
        /// <summary>
        /// One instance serves the whole process; the file is not created here but on the first
        /// append or the first GetLogFile.
        /// </summary>
        private static readonly OFCILogger _objProxyLogger = new TextFileLogger(Path.Combine(Path.GetTempPath(), "PELRIMEXProxyConnection.log"));

        internal static OFCILogger GetProxyConnectionLogger()
        {
            return _objProxyLogger;
        }

        private class TextFileLogger : OFCILogger
        {
            private readonly string _sFile;

            public TextFileLogger(string sFile) { _sFile = sFile; }

            private void Write(string sText)
            {
                // The lock serializes writers that share this instance; each call opens, appends
                // to and closes the file. The prefix is local time, e.g. "2015/03/07 14:05:09:
                // text".
                lock (this) File.AppendAllText(_sFile, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + ": " + sText + Environment.NewLine);
            }

            public void LogMessage(string sMessage) { Write(sMessage); }
            /// <summary>
            /// The entry is "Error ID - " plus the ID, then the details on their own line only when
            /// they are not null, then the exception's ToString.
            /// </summary>
            public void LogError(string sErrorUniqueID, Exception excError, string sExtraErrorDetails) { Write("Error ID - " + sErrorUniqueID + Environment.NewLine + (sExtraErrorDetails != null ? sExtraErrorDetails + Environment.NewLine : "") + excError); }
            public void LogError(string sErrorUniqueID, Exception excError) { LogError(sErrorUniqueID, excError, null); }
            public void LogStep(OFCILogStep objStep) { Write("STEP - " + objStep); }
            public void LogDump(OFCILogStep[] arrSteps) { Write("STEP DUMP" + Environment.NewLine + String.Join(Environment.NewLine, Array.ConvertAll(arrSteps, s => "\t" + s))); }
            /// <summary>
            /// OpenOrCreate gives an empty stream when nothing has been logged yet, and
            /// FileShare.ReadWrite lets appends go on while the caller, who must dispose the
            /// stream, holds it open.
            /// </summary>
            public Stream GetLogFile() { return new FileStream(_sFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite); }
            public void CleanLogFile() { File.WriteAllText(_sFile, String.Empty); }
            public void DeleteLogFile() { File.Delete(_sFile); }
        }
    }
}
