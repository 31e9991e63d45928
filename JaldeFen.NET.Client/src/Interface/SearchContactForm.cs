/*
 * Sends a search text with the current session key to NETClientSearchEngine, turns each result
 * item into a DXCommResult row and binds the rows to the grid. View profile passes the selected
 * row's user ID to NETInterfaceController.ViewProfile.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JaldeFen.NET.Client.NetWS;
using JaldeFen.NET.Client.Properties;
using JaldeFen.Windows.Controls;

namespace JaldeFen.NET.Client.Interface {
    /// <summary>
    /// Searches other users by a text and opens the profile of the one selected.
    /// </summary>
    internal class SearchContactForm : NETDialogForm {
        private TextBox txtSearch;
        private BRAVAFENLabel lblStatus;
        private BRAVAFENDataGridView dgResults;

        public SearchContactForm() : base("Search contacts", 520) {
            txtSearch = AddRow("txtSearch", "Search:", new BRAVAFENTextBox());
            lblStatus = AddRow("lblStatus", null, new BRAVAFENLabel());
            dgResults = AddRow("dgResults", null, new BRAVAFENDataGridView { Height = 160, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false, Sortable = true, SelectionMode = DataGridViewSelectionMode.FullRowSelect });
            // Each column shows the DXCommResult property whose name matches its DataPropertyName
            // exactly.
            foreach (string sProperty in new string[] { "Name", "Email", "CoutryName", "StateName", "CityName" }) {
                dgResults.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = sProperty, HeaderText = sProperty });
            }

            // Buttons count from the right: Close at 0, View at 1, Search at 2. Search is the
            // accept button.
            AcceptButton = AddButton("btnSearch", "Search", 2, new EventHandler(btnSearch_Click));
            AddButton("btnView", "View profile", 1, new EventHandler(btnView_Click));
            CancelButton = AddButton("btnClose", "Close", 0, delegate { DialogResult = DialogResult.Cancel; });
        }

        private void btnSearch_Click(object sender, EventArgs e) {
            // A blank or whitespace-only text warns without making any service call.
            if (txtSearch.Text.Trim().Length == 0) {
                ShowWarning(Resources.msgSearchEmpty);
                return;
            }
            try {
                // Needs a signed-in session, since the engine is built from SessionInfo.Key.
                NETClientSearchEngine objEngine = new NETClientSearchEngine(NETClientController.Current.SessionInfo.Key, txtSearch.Text.Trim());
                objEngine.startSearch();

                List<DXCommResult> lstResults = new List<DXCommResult>();
                foreach (BRAVAFENUserSearchResultItem objItem in objEngine.GetResultSearchNow()) {
                    // A missing address becomes an empty one, so every row has an address to read.
                    lstResults.Add(new DXCommResult(objItem.User, objItem.Address ?? new BRAVAFEN_USER_ADDRESS()));
                }
                dgResults.DataSource = lstResults;
                // With 3 results, the status is msgStatusResult formatted with 3; with none, it is
                // msgStatusNoResult.
                lblStatus.Text = lstResults.Count == 0 ? Resources.msgStatusNoResult : String.Format(Resources.msgStatusResult, lstResults.Count);
            } catch (Exception ex) {
                ShowWarning(NETClientErrorMessageHandler.GetUnknownErrorMessage(ex));
            }
        }

        private void btnView_Click(object sender, EventArgs e) {
            // Without a selected row there is no user to open, so the user is asked to pick one.
            if (dgResults.SelectedRows.Count == 0) {
                ShowWarning(Resources.msgSelectContact);
                return;
            }
            NETInterfaceController.ViewProfile(this, ((DXCommResult)dgResults.SelectedRows[0].Tag).IDUser);
        }
    }
}
