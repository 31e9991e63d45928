using System.Windows.Forms;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Folder picker that opens on SelectedPath and hands the chosen folder back through it.
    /// </summary>
    public class FolderBrowserDialogEx
    {
        public string Description { get; set; }
        public string SelectedPath { get; set; }

        public DialogResult ShowDialog()
        {
            using (var dlgBrowser = new FolderBrowserDialog { Description = Description, SelectedPath = SelectedPath ?? string.Empty, ShowNewFolderButton = true })
            {
                DialogResult objResult = dlgBrowser.ShowDialog();
                if (objResult == DialogResult.OK)
                    SelectedPath = dlgBrowser.SelectedPath;
                return objResult;
            }
        }
    }
}
