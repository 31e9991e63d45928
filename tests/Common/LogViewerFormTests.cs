/*
 * Opens LogViewerForm over a single in-memory logger and checks the text it shows. MemoryLog
 * implements OFCILogger by appending to a string, and GetLogFile hands that string back as a UTF-8
 * stream for the form to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using JaldeFen.Utilities.Logger;
using PELRIMEX.Common.Interface;
using Xunit;

namespace PELRIMEX.Tests.Common
{
    public class LogViewerFormTests
    {
        private class MemoryLog : OFCILogger
        {
            public string Text = "";
            public void LogMessage(string sMessage) { Text += sMessage + "\n"; }
            /// <summary>
            /// Only the exception's message is kept; the id and the details are dropped.
            /// </summary>
            public void LogError(string sId, Exception exc, string sDetails) { Text += exc.Message + "\n"; }
            public void LogError(string sId, Exception exc) { LogError(sId, exc, null); }
            public void LogStep(OFCILogStep objStep) { }
            public void LogDump(OFCILogStep[] arrSteps) { }
            public Stream GetLogFile() { return new MemoryStream(Encoding.UTF8.GetBytes(Text)); }
            public void CleanLogFile() { Text = ""; }
            public void DeleteLogFile() { Text = ""; }
        }

        [Fact]
        public void ShowsHeaderAndEveryLog()
        {
            var objLog = new MemoryLog();
            objLog.LogMessage("first line of the log");
            using (var objForm = new LogViewerForm("Revit", "5.0", "123-45678901", new Dictionary<string, OFCILogger> { { "Main", objLog } }))
            {
                objForm.Show();
                // DoEvents processes the messages pending after Show before the viewer's text is
                // read.
                Application.DoEvents();
                // Passing true to Find makes it search all nested child controls for the one named
                // memLogViewer.
                string sText = objForm.Controls.Find("memLogViewer", true)[0].Text;
                Assert.Contains("Application Serial Number: 123-45678901", sText);
                Assert.Contains("Log name: Main", sText);
                Assert.Contains("first line of the log", sText);
                objForm.Close();
            }
        }
    }
}
