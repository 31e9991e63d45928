/*
 * Builds a read-only text report of the application's platform, version and serial number,
 * followed by the contents of every logger in the supplied map, and lets the user pass it on. The
 * report is built in the Load handler from fields that only the four-argument constructor sets.
 * Copy to Clipboard copies the whole text. Holding left Shift while clicking it also cleans every
 * logger's file afterwards. The support link saves the text to a temp file and asks the shell to
 * open a mailto command that names that file as an attachment.
 */
using System;
using System.Windows.Forms;

using JaldeFen.Utilities.Logger;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface
{
    public partial class LogViewerForm : Form
    {
        private string _sAppPlatform;
        private string _sAppVersionNumber;
        private string _sAppSerialNumber;
        /// <summary>
        /// Keyed by the log name printed in each section; BuildLogString and the Shift-copy cleanup
        /// both walk every entry.
        /// </summary>
        Dictionary<string, OFCILogger> _mapExtraLogs;

        public LogViewerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only stores the values; nothing is read from the loggers until the form's Load event
        /// runs BuildLogString.
        /// </summary>
        public LogViewerForm(string sAppPlatform, string sAppVersionNumber, string sAppSerialNumber, Dictionary<string, OFCILogger> mapExtraLogs)
        {
            InitializeComponent();

            _sAppPlatform = sAppPlatform;
            _sAppVersionNumber = sAppVersionNumber;
            _sAppSerialNumber = sAppSerialNumber;

            _mapExtraLogs = mapExtraLogs;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnCopyToClipboard_Click(object sender, EventArgs e)
        {
            // Shift is sampled when the click is handled, using the WPF Keyboard class; right
            // Shift is ignored.
            bool delete = false;
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                delete = true;
            }


            // Selecting all before Copy puts the entire report on the clipboard, not just the
            // user's current selection.
            memLogViewer.SelectAll();
            memLogViewer.Copy();

            MessageBox.Show("All data was copied into the clipboard.", "Copy content", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            // Cleanup runs only after the copy, so the clipboard keeps the old text, and the text
            // box is not rebuilt and still shows it.
            if(delete)
            {
                foreach (OFCILogger l in _mapExtraLogs.Values)
                {
                    l.CleanLogFile();
                }

                MessageBox.Show("All logs were deleted.", "Delete log", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void lnkMailToSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // GetTempFileName creates an empty file to reserve a unique name; that file is removed
            // and SaveFile writes the report at the same path.
            String sPath = Path.GetTempFileName();

            if (File.Exists(sPath))
            {
                File.Delete(sPath);
            }

            memLogViewer.SelectAll();
            // The clipboard copy backs up the attachment: the mail body tells the user to paste if
            // no file is attached.
            memLogViewer.Copy();
            memLogViewer.SaveFile(sPath);

            String sMailToCommand;
            if (PELRIMEXUtilities.IsWindowsInPortuguese())
            {
                sMailToCommand =
                        String.Format(
                                "mailto:support@helpdesk.example?subject=Envio de Log&body=\"ATENCAO! Por favor verifique se ha um arquivo anexado neste email e clique Enviar. Caso não exista um arquivo anexado por favor COLE (ou tecle CTRL+V) as informações do log aqui e clique em Enviar.\"&Attachment=\"{0}\"",
                                sPath);
            }
            else
            {
                sMailToCommand =
                        String.Format(
                                "mailto:support@helpdesk.example?subject=Sending Log&body=\"WARNING! Please check if there is an attachment to this email and hit Send. If this email does not have an attachment, please PASTE (or hit CTRL+V) the data in the body.\"&Attachment=\"{0}\"",
                                sPath);
            }

            // UseShellExecute hands the mailto string to the shell's registered handler; if Start
            // throws, the user is told to send the text by hand, and the temp file stays on disk.
            System.Diagnostics.Process oMailProcess = new System.Diagnostics.Process();
            oMailProcess.StartInfo.FileName = sMailToCommand;
            oMailProcess.StartInfo.UseShellExecute = true;

            try
            {
                oMailProcess.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    String.Format(
                        "An error occurred while trying to create an e-mail. Please, copy the content manually and send us by e-mail.\nError Message: {0}",
                        ex.Message),
                    "Send Log", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        private void LogViewerForm_Load(object sender, EventArgs e)
        {
            BuildLogString();
        }

        /// <summary>
        /// Output shape: three header lines, then for each logger "LOG START", "Log name:
        /// &lt;key&gt;", the log text and "LOG END". Clearing first means a rebuild never
        /// duplicates earlier text.
        /// </summary>
        private void BuildLogString()
        {
            memLogViewer.Clear();
            memLogViewer.AppendText(String.Format("Application Platform: {0}\n", _sAppPlatform));
            memLogViewer.AppendText(string.Format("Application Version: {0}\n", _sAppVersionNumber));
            memLogViewer.AppendText(string.Format("Application Serial Number: {0}\n", _sAppSerialNumber));

            foreach(KeyValuePair<string, OFCILogger> kvp in _mapExtraLogs)
            {
                OFCILogger logger = kvp.Value;

                memLogViewer.AppendText("\n\n********LOG START*******\n");
                memLogViewer.AppendText(string.Format("Log name: {0}\n", kvp.Key));
                // The logger's stream is read from its current position to the end in a single
                // string.
                Stream objLogStream = logger.GetLogFile();
                StreamReader sr = new StreamReader(objLogStream);
                memLogViewer.AppendText(sr.ReadToEnd());
                memLogViewer.AppendText("\n\n********LOG END*******\n");
            }
        }
    }
}
