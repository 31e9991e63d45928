using System.Windows.Forms;

namespace PELRIMEX.Common.Interface.Classes
{
    /// <summary>
    /// A message box kept above every other window, for messages raised where no owner window is
    /// at hand.
    /// </summary>
    public static class TopMostMessageBox
    {
        public static DialogResult Show(string sText, string sCaption, MessageBoxButtons enumButtons, MessageBoxIcon enumIcon)
        {
            using (Form objOwner = new Form { TopMost = true, ShowInTaskbar = false, FormBorderStyle = FormBorderStyle.None, Size = new System.Drawing.Size(1, 1), StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(-32000, -32000) })
            {
                objOwner.Show();
                return MessageBox.Show(objOwner, sText, sCaption, enumButtons, enumIcon);
            }
        }
    }
}
