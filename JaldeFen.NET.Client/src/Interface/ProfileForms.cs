/*
 * Builds two profile dialogs from NETDialogForm rows. One only displays a user and the addresses
 * the service returns for that user's ID; the other edits the signed-in user. The edit form loads
 * the first address, or a new one, and fills the controls in its constructor. On Save it
 * validates, writes the control values back into the same user and address objects, and saves the
 * user before the address.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JaldeFen.NET.Client.NetWS;
using JaldeFen.NET.Client.Properties;
using JaldeFen.Windows.Controls;

namespace JaldeFen.NET.Client.Interface {
    /// <summary>
    /// Read-only profile of a user: name, e-mail, country and the user's addresses.
    /// </summary>
    internal class ProfileViewForm : NETDialogForm {
        public ProfileViewForm(BRAVAFEN_USER objUser) : base(objUser.Name, 420) {
            AddRow("lblName", "Name:", new BRAVAFENLabel { Text = objUser.Name });
            AddRow("lblEmail", "E-mail:", new BRAVAFENLabel { Text = objUser.Email });
            // A user with no country shows an empty label instead of failing on Country.Name.
            AddRow("lblCountry", "Country:", new BRAVAFENLabel { Text = objUser.Country != null ? objUser.Country.Name : String.Empty });

            // Columns are added by hand because AutoGenerateColumns is off, so only these four
            // properties appear, each bound by its name.
            BRAVAFENDataGridView dgAddresses = AddRow("dgAddresses", "Addresses:", new BRAVAFENDataGridView { Height = 100, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false });
            foreach (string sProperty in new string[] { "Title", "StreetName", "CityName", "StateName" }) {
                dgAddresses.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = sProperty, HeaderText = sProperty });
            }
            // Runs in the constructor with no catch, so a failing service call propagates to
            // whoever creates the form.
            dgAddresses.DataSource = NETClientController.Current.GetUserAddresses(objUser.ID);

            CancelButton = AddButton("btnClose", "Close", 0, delegate { DialogResult = DialogResult.Cancel; });
        }
    }

    /// <summary>
    /// Edits the signed-in user's name and country and the first address; Save stores both.
    /// </summary>
    internal class ProfileEditForm : NETDialogForm {
        private BRAVAFEN_USER _objUser;
        private BRAVAFEN_USER_ADDRESS _objAddress;
        private TextBox txtName, txtStreet, txtCity, txtState;
        private BRAVAFENComboBox cboCountry;

        public ProfileEditForm(BRAVAFEN_USER objUser) : base("Profile", 380) {
            _objUser = objUser;
            BRAVAFEN_USER_ADDRESS[] arrAddresses = NETClientController.Current.GetUserAddresses();
            // Only the first address is edited. A null or empty array gives a new address object
            // instead.
            _objAddress = arrAddresses != null && arrAddresses.Length > 0 ? arrAddresses[0] : new BRAVAFEN_USER_ADDRESS();

            txtName = AddRow("txtName", "Name:", new BRAVAFENTextBox { Text = objUser.Name });
            cboCountry = AddRow("cboCountry", "Country:", new BRAVAFENComboBox { DropDownStyle = ComboBoxStyle.DropDownList, FormattingEnabled = true });
            cboCountry.DisplayMember = "Name";
            List<BRAVAFEN_COUNTRY> lstCountries = new List<BRAVAFEN_COUNTRY>(NETClientController.GetCountries());
            cboCountry.DataSource = lstCountries;
            // The country is matched by ID rather than by reference. When none matches, Find
            // returns null and nothing is selected, so Save then asks for a country.
            cboCountry.SelectedItem = objUser.Country == null ? null : lstCountries.Find(delegate(BRAVAFEN_COUNTRY c) { return c.ID == objUser.Country.ID; });
            txtStreet = AddRow("txtStreet", "Street:", new BRAVAFENTextBox { Text = _objAddress.StreetName });
            txtCity = AddRow("txtCity", "City:", new BRAVAFENTextBox { Text = _objAddress.CityName });
            txtState = AddRow("txtState", "State:", new BRAVAFENTextBox { Text = _objAddress.StateName });

            AcceptButton = AddButton("btnSave", "Save", 1, new EventHandler(btnSave_Click));
            CancelButton = AddButton("btnCancel", "Cancel", 0, delegate { DialogResult = DialogResult.Cancel; });
        }

        private void btnSave_Click(object sender, EventArgs e) {
            // The first failing check wins: a blank name with no country shows msgNameInvalid. The
            // street is not checked and may be empty.
            string sError = txtName.Text.Trim().Length == 0 ? Resources.msgNameInvalid
                : cboCountry.SelectedItem == null ? Resources.msgContryInvalid
                : txtCity.Text.Trim().Length == 0 ? Resources.msgCityInvalid
                : txtState.Text.Trim().Length == 0 ? Resources.msgStateInvalid : null;
            if (sError != null) {
                ShowWarning(sError);
                return;
            }
            try {
                // _objUser is the caller's object, so its name and country change even if a save
                // below throws.
                _objUser.Name = txtName.Text.Trim();
                _objUser.Country = (BRAVAFEN_COUNTRY)cboCountry.SelectedItem;
                NETClientController.Current.SaveUser(_objUser);

                _objAddress.StreetName = txtStreet.Text.Trim();
                _objAddress.CityName = txtCity.Text.Trim();
                _objAddress.StateName = txtState.Text.Trim();
                // The address takes the user's newly chosen country.
                _objAddress.Country = _objUser.Country;
                // The user save has already been sent by this point. If this call throws, the form
                // stays open with a warning.
                NETClientController.Current.SaveAddress(_objAddress);
                DialogResult = DialogResult.OK;
            } catch (Exception ex) {
                ShowWarning(NETClientErrorMessageHandler.GetUnknownErrorMessage(ex));
            }
        }
    }
}
