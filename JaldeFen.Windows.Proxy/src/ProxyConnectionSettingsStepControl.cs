/*
 * A wizard step that edits the proxy server, port, user and password. Every text change reruns
 * UpdateButtons, so Next stays enabled only for a usable server and port. CheckBeforeMovingToNext
 * then merges the fields into the stored settings and tests them without saving. Next hands out
 * one confirmation step, created on first use.
 */
using System;
using System.Windows.Forms;

namespace JaldeFen.Windows.Proxy
{
    /// <summary>
    /// Proxy server, port and optional credentials. Next tests them and goes to the confirmation.
    /// </summary>
    public class ProxyConnectionSettingsStepControl : ConnectionWizardStepControl
    {
        private ConnectionWizardStepControl _objPreviousStep;
        private ConnectionWizardStepControl _objNextStep;
        private Label lblServer, lblPort, lblUser, lblPassword;
        private TextBox txtServer, txtPort, txtUser, txtPassword;

        public ProxyConnectionSettingsStepControl(ConnectionWizardStepControl objPreviousStep)
        {
            InitializeComponent();
            _objPreviousStep = objPreviousStep;
        }

        /// <summary>
        /// For example, server "proxy" with port "8080" enables Next, while a blank or all-space
        /// server, or a port of "0", "-1" or "abc", disables it. ParentForm must be the wizard
        /// screen, so FillCurrentValues and any text change must happen after the step is placed on
        /// it.
        /// </summary>
        private void UpdateButtons()
        {
            int iPort;
            ((ConnectionWizardScreen)(ParentForm)).NextButtonEnabled = txtServer.Text.Trim().Length > 0 && Int32.TryParse(txtPort.Text, out iPort) && iPort > 0;
        }

        internal override void StartUI()
        {
            base.StartUI();
            UpdateButtons();
        }

        internal override void FillCurrentValues(BRAVAFENInternetConnectionSettings objCurrentSettings)
        {
            txtServer.Text = objCurrentSettings.Server;
            // A port of 0, meaning none is stored, shows as an empty box, which keeps Next
            // disabled until a port is typed.
            txtPort.Text = objCurrentSettings.Port > 0 ? objCurrentSettings.Port.ToString() : String.Empty;
            txtUser.Text = objCurrentSettings.User;
            txtPassword.Text = objCurrentSettings.Password;
            UpdateButtons();
        }

        /// <summary>
        /// A proxy that cannot reach the internet throws, which keeps the wizard on this step.
        /// </summary>
        internal override void CheckBeforeMovingToNext()
        {
            // Starting from the stored settings keeps TestAddress, which this step has no field
            // for.
            BRAVAFENInternetConnectionSettings objSettings = BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings();
            LoadNewValues(objSettings);
            BRAVAFENInternetConnectionManager.TestSettings(objSettings, ((ConnectionWizardScreen)(ParentForm)).Logger);
        }

        internal override void LoadNewValues(BRAVAFENInternetConnectionSettings objCurrentSettings)
        {
            objCurrentSettings.UseProxy = true;
            objCurrentSettings.Server = txtServer.Text.Trim();
            // Parse relies on UpdateButtons having enabled Next only for a parseable port. The
            // server is trimmed, while the user and password are kept as typed.
            objCurrentSettings.Port = Int32.Parse(txtPort.Text);
            objCurrentSettings.User = txtUser.Text;
            objCurrentSettings.Password = txtPassword.Text;
        }

        internal override ConnectionWizardStepControl Previous
        {
            get { return _objPreviousStep; }
        }

        internal override ConnectionWizardStepControl Next
        {
            get
            {
                if (_objNextStep == null)
                {
                    _objNextStep = new ProxyConnectionConfirmationStepControl(this);
                }
                return _objNextStep;
            }
        }

        private void txtValue_TextChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private TextBox AddField(string sName, string sLabel, int iTop, out Label lblField)
        {
            lblField = new Label();
            lblField.Location = new System.Drawing.Point(3, iTop + 3);
            lblField.Name = "lbl" + sName;
            lblField.Size = new System.Drawing.Size(90, 13);
            lblField.Text = sLabel;

            TextBox txtField = new TextBox();
            txtField.Location = new System.Drawing.Point(96, iTop);
            txtField.Name = "txt" + sName;
            txtField.Size = new System.Drawing.Size(195, 20);
            // The tab index is the control count before this pair is added, so the boxes get 0, 2,
            // 4 and 6 in the order InitializeComponent adds them.
            txtField.TabIndex = Controls.Count;
            txtField.TextChanged += new EventHandler(this.txtValue_TextChanged);

            this.Controls.Add(lblField);
            this.Controls.Add(txtField);
            return txtField;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.txtServer = AddField("Server", "Proxy server:", 9, out lblServer);
            this.txtPort = AddField("Port", "Port:", 35, out lblPort);
            this.txtUser = AddField("User", "User (optional):", 61, out lblUser);
            this.txtPassword = AddField("Password", "Password:", 87, out lblPassword);
            this.txtPassword.UseSystemPasswordChar = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "ProxyConnectionSettingsStepControl";
            this.Size = new System.Drawing.Size(297, 150);
            this.ResumeLayout(false);
        }
    }
}
