using System.Drawing;
using System.Windows.Forms;

namespace JaldeFen.NET.Client.Interface {
    /// <summary>
    /// Borderless box with the wait screen, shown while data comes from the Internet.
    /// </summary>
    public class LoadingForm : Form {
        public LoadingForm() {
            WaitScreen ctlWait = new WaitScreen();
            ctlWait.Dock = DockStyle.Fill;
            Controls.Add(ctlWait);
            ClientSize = ctlWait.Size;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
        }

        public LoadingForm(string sText) : this() {
            ((WaitScreen)Controls[0]).ProgressBarText = sText;
        }
    }
}
