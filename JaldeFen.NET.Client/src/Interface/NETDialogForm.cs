using System.Drawing;
using System.Windows.Forms;
using JaldeFen.Windows.Controls;

namespace JaldeFen.NET.Client.Interface {
    /// <summary>
    /// Fixed dialog of the NET client forms: rows of a caption and a field, buttons at the bottom.
    /// </summary>
    internal class NETDialogForm : Form {
        private int _iNextTop = 12;

        protected NETDialogForm(string sTitle, int iWidth) {
            Text = sTitle;
            Font = JaldeFenStandard.DefaultFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(iWidth, 40);
        }

        /// <summary>
        /// Adds a caption and the given field on the next row and returns the field.
        /// </summary>
        protected T AddRow<T>(string sName, string sCaption, T ctlField) where T : Control {
            if (sCaption != null) {
                Controls.Add(new BRAVAFENLabel { Text = sCaption, Location = new Point(12, _iNextTop + 3), Size = new Size(110, 16) });
            }
            ctlField.Name = sName;
            ctlField.Location = new Point(sCaption != null ? 125 : 12, _iNextTop);
            ctlField.Width = ClientSize.Width - ctlField.Left - 12;
            ctlField.TabIndex = Controls.Count;
            Controls.Add(ctlField);
            _iNextTop += ctlField.Height + 8;
            ClientSize = new Size(ClientSize.Width, _iNextTop + 40);
            return ctlField;
        }

        /// <summary>
        /// Adds a button at the bottom, counted from the right.
        /// </summary>
        protected Button AddButton(string sName, string sText, int iFromRight, System.EventHandler evClick) {
            BRAVAFENButton btnNew = new BRAVAFENButton { Name = sName, Text = sText, Size = new Size(85, 23) };
            btnNew.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnNew.Location = new Point(ClientSize.Width - 12 - (iFromRight + 1) * 91 + 6, ClientSize.Height - 32);
            btnNew.Click += evClick;
            Controls.Add(btnNew);
            return btnNew;
        }

        protected void ShowWarning(string sMessage) {
            MessageBox.Show(this, sMessage, Properties.Resources.msgWarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
