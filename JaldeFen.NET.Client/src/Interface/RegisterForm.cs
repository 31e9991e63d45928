/*
 * Collects the fields for a new account, checks them locally in a fixed order, and only then sends
 * one new user to the service. After OK, the caller reads the trimmed e-mail through Email.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using JaldeFen.NET.Client.NetWS;
using JaldeFen.NET.Client.Properties;
using JaldeFen.Utilities.Text;
using JaldeFen.Windows.Controls;

namespace JaldeFen.NET.Client.Interface {
    /// <summary>
    /// A new account: name, e-mail, password typed twice and country. Closes with OK once saved.
    /// </summary>
    internal class RegisterForm : NETDialogForm {
        private TextBox txtName, txtEmail, txtPassword, txtConfirm;
        private BRAVAFENComboBox cboCountry;

        public RegisterForm() : base("New account", 360) {
            txtName = AddRow("txtName", "Name:", new BRAVAFENTextBox());
            txtEmail = AddRow("txtEmail", "E-mail:", new BRAVAFENTextBox());
            txtPassword = AddRow("txtPassword", "Password:", new BRAVAFENTextBox { UseSystemPasswordChar = true });
            txtConfirm = AddRow("txtConfirm", "Confirm password:", new BRAVAFENTextBox { UseSystemPasswordChar = true });
            cboCountry = AddRow("cboCountry", "Country:", new BRAVAFENComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true });
            cboCountry.DisplayMember = "Name";
            cboCountry.DataSource = new ArrayList(NETClientController.GetCountries());
            // Starts with no country chosen, so the user must pick one before Validate passes.
            cboCountry.SelectedIndex = -1;

            // Save is the accept button, so pressing Enter runs the same validation.
            AcceptButton = AddButton("btnSave", "Save", 1, new EventHandler(btnSave_Click));
            CancelButton = AddButton("btnCancel", "Cancel", 0, delegate { DialogResult = DialogResult.Cancel; });
        }

        public string Email {
            // Trimmed on every read, so the value checked, saved and handed to the caller is the
            // same.
            get { return txtEmail.Text.Trim(); }
        }

        /// <summary>
        /// The first failed check is shown; nothing is sent until all pass.
        /// </summary>
        private string Validate() {
            if (txtName.Text.Trim().Length == 0) return Resources.msgNameInvalid;
            // A blank e-mail returns here, before the regular-expression check is reached.
            if (Email.Length == 0 || !BRAVAFENText.IsValidEmail(Email)) return Resources.msgEmailInvalid;
            if (txtPassword.Text.Length == 0) return Resources.msgPasswordInvalid;
            // The length counts the characters as typed, untrimmed. A five-character password
            // fails here with msgTextLength, before the confirm box is compared.
            if (txtPassword.Text.Length < 6) return Resources.msgTextLength;
            if (txtPassword.Text != txtConfirm.Text) return Resources.msgPasswordMatchError;
            if (cboCountry.SelectedItem == null) return Resources.msgContryInvalid;
            return null;
        }

        private void btnSave_Click(object sender, EventArgs e) {
            string sError = Validate();
            if (sError != null) {
                ShowWarning(sError);
                return;
            }
            try {
                // Only name, e-mail, password and country are filled; the new object's ID keeps
                // its default.
                BRAVAFEN_USER objUser = new BRAVAFEN_USER();
                objUser.Name = txtName.Text.Trim();
                objUser.Email = Email;
                objUser.Password = txtPassword.Text;
                objUser.Country = (BRAVAFEN_COUNTRY)cboCountry.SelectedItem;
                NETClientController.SaveNewUser(objUser);

                MessageBox.Show(this, Resources.msgNewUserSaved, Resources.msgInfoTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Reached only after the save call returns. On any exception the form stays open
                // with the warning, so the user can correct the fields and retry.
                DialogResult = DialogResult.OK;
            } catch (Exception ex) {
                ShowWarning(NETClientErrorMessageHandler.GetUnknownErrorMessage(ex));
            }
        }
    }
}
