/*
 * Shows a sign-in dialog in which each sign-in path, password or Facebook, is wrapped in a
 * delegate and run through RunLogin. RunLogin sets the wait cursor and runs the delegate, then
 * closes the form with OK only when the delegate returns without throwing. Each failure type maps
 * to its own warning, and a CommunicationException hands control to the connection check, which
 * can call DoLogin again. The register and recover links run their own dialog or service call and
 * leave this form open.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using JaldeFen.NET.Client.Properties;
using JaldeFen.Utilities.Logger;
using JaldeFen.Windows.Controls;

namespace JaldeFen.NET.Client.Interface {
    /// <summary>
    /// Sign-in with e-mail and password (or Facebook when permissions are given), with remember-me,
    /// register and recover password; LoginOptions flags take options away. Closes with OK once
    /// signed in. When the service cannot be reached, the connection wizard is offered.
    /// </summary>
    internal class LoginForm : NETDialogForm, ICallLoginController {
        /// <summary>
        /// May be null, in which case Log writes nothing. It is also passed on to the connection
        /// check.
        /// </summary>
        private OFCILogger _objLogger;
        /// <summary>
        /// Null means no Facebook button is added; otherwise these permissions go to the Facebook
        /// sign-in.
        /// </summary>
        private string[] _arrFacebookPermissions;
        private TextBox txtEmail;
        private TextBox txtPassword;
        private CheckBox chkRememberMe;

        public LoginForm(OFCILogger objLogger, int iLoginOption) : this(objLogger, iLoginOption, null) { }

        public LoginForm(OFCILogger objLogger, int iLoginOption, string[] arrFacebookPermissions) : base("Login", 360) {
            _objLogger = objLogger;
            _arrFacebookPermissions = arrFacebookPermissions;

            txtEmail = AddRow("txtEmail", "E-mail:", new BRAVAFENTextBox());
            txtEmail.Text = NETClientController.GetDefaultLoginEmail();
            txtPassword = AddRow("txtPassword", "Password:", new BRAVAFENTextBox { UseSystemPasswordChar = true });
            chkRememberMe = AddRow("chkRememberMe", null, new BRAVAFENCheckBox { Text = "Remember me", Checked = NETClientController.ShouldUseRememberMeInfo() });
            // Each LoginOptions flag hides one item when its bit is set in iLoginOption. With 0,
            // every test gives 0 and all items show.
            chkRememberMe.Visible = (iLoginOption & LoginOptions.DisableRememberMe) == 0;
            LinkLabel lnkRegister = AddRow("lnkRegister", null, new LinkLabel { Text = "Create a new account" });
            lnkRegister.Visible = (iLoginOption & LoginOptions.DisableRegister) == 0;
            lnkRegister.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkRegister_LinkClicked);
            LinkLabel lnkRecover = AddRow("lnkRecover", null, new LinkLabel { Text = "Forgot your password?" });
            lnkRecover.Visible = (iLoginOption & LoginOptions.DisableRecover) == 0;
            lnkRecover.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkRecover_LinkClicked);

            // Login is the accept button, so pressing Enter in either box runs DoLogin.
            AcceptButton = AddButton("btnLogin", "Login", 1, delegate { DoLogin(); });
            // ForceLogin leaves no way out but signing in.
            AddButton("btnCancel", "Cancel", 0, delegate { DialogResult = DialogResult.Cancel; }).Enabled = (iLoginOption & LoginOptions.ForceLogin) == 0;
            if (arrFacebookPermissions != null) {
                AddButton("btnFacebook", "Facebook", 3, delegate { DoFacebookLogin(); });
            }
        }

        public void DoLogin() {
            // The e-mail is trimmed, but the password is sent exactly as typed.
            RunLogin(delegate { NETClientController.Login(txtEmail.Text.Trim(), txtPassword.Text, chkRememberMe.Checked); });
        }

        private void DoFacebookLogin() {
            RunLogin(delegate {
                // A result other than OK becomes an OperationCanceledException, which RunLogin
                // swallows, so the form stays open with no warning.
                if (NETInterfaceController.LoginWithOrLinkToFacebook(this, false, _arrFacebookPermissions) != DialogResult.OK) {
                    throw new OperationCanceledException();
                }
            });
        }

        private void RunLogin(MethodInvoker dlgLogin) {
            try {
                Cursor = Cursors.WaitCursor;
                // If the delegate throws, this assignment is skipped and the form stays open.
                // Setting OK closes the modal dialog.
                dlgLogin();
                DialogResult = DialogResult.OK;
            } catch (OperationCanceledException) {
            } catch (NETClientController.NETClientLoginIncorrectlyFieldExcetion) {
                ShowWarning(Resources.msgEmailInvalid);
            } catch (NETClientController.NETClientPasswordIncorrectlyFieldExcetion) {
                ShowWarning(Resources.msgPasswordInvalid);
            } catch (FaultException ex) {
                ShowWarning(NETClientErrorMessageHandler.GetErrorMessage(ex));
            } catch (CommunicationException ex) {
                Log(ex);
                // Settings that reach the internet again retry the login; if the internet is
                // reached and only the service is not, the user is told.
                if (NETInterfaceController.CheckConnection(this, _objLogger, delegate { DoLogin(); }) == DialogResult.OK && DialogResult != DialogResult.OK) {
                    ShowWarning(Resources.msgNoConnectionAvailable);
                }
            } catch (Exception ex) {
                Log(ex);
                ShowWarning(NETClientErrorMessageHandler.GetUnknownErrorMessage(ex));
            } finally {
                // Runs after success and after every caught failure alike, restoring the cursor
                // set above.
                Cursor = Cursors.Default;
            }
        }

        private void Log(Exception ex) {
            if (_objLogger != null) {
                // Each logged error gets a fresh GUID string as its key.
                _objLogger.LogError(Guid.NewGuid().ToString(), ex);
            }
        }

        private void lnkRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            // The using block disposes the register dialog. Only an OK result copies its trimmed
            // e-mail here and moves focus to the password.
            using (RegisterForm frmRegister = new RegisterForm()) {
                if (frmRegister.ShowDialog(this) == DialogResult.OK) {
                    txtEmail.Text = frmRegister.Email;
                    txtPassword.Focus();
                }
            }
        }

        private void lnkRecover_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // Sends the trimmed e-mail box content. An empty box is passed on as it is, and
                // any rejection lands in the catches below.
                NETClientController.RecoverPassword(txtEmail.Text.Trim());
                MessageBox.Show(this, Resources.msgRecoverPasswordSuccessfullySent, Resources.msgInfoTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            } catch (NETClientController.NETClientLoginIncorrectlyFieldExcetion) {
                // This uses msgEmailNotValid, a different resource from the msgEmailInvalid shown
                // on a failed login.
                ShowWarning(Resources.msgEmailNotValid);
            } catch (Exception ex) {
                Log(ex);
                ShowWarning(NETClientErrorMessageHandler.GetUnknownErrorMessage(ex));
            }
        }
    }
}
