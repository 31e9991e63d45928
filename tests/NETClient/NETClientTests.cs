/*
 * Runs the network client against a local user web service started for each test. The client's
 * registry key is wiped before and after each test, and one account is registered up front. Login,
 * registration, password recovery, remembered logins and the social sign-in are driven through
 * static controller methods. Login dialogs are handled by a WinForms timer that finds open forms,
 * then fills and clicks their controls by name. xUnit builds a new instance per test, so each test
 * gets its own host.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;
using JaldeFen.Windows.Proxy;
using Microsoft.Win32;
using PELRIMEX.Tests.Proxy;
using Xunit;

namespace PELRIMEX.Tests.NETClient
{
    /// <summary>
    /// Tests in one collection run one after another, so only one test at a time opens forms.
    /// </summary>
    [Collection("WinForms")]
    public class NETClientTests : IDisposable
    {
        const string Address = "http://127.0.0.1:8731/ClientNetwork.asmx";   // the client's NETServiceAddress setting
        /// <summary>
        /// The service object is kept so tests can read what it recorded, such as the mail sent by
        /// password recovery.
        /// </summary>
        readonly UserService.UserService _service = new UserService.UserService();
        /// <summary>
        /// Not readonly, because the unreachable-service test disposes the host early and sets it
        /// to null, which Dispose checks.
        /// </summary>
        IDisposable _host;

        public NETClientTests()
        {
            // With false, a missing key does not throw, so a first run also starts clean.
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\JaldeFen\NET", false);
            _host = UserService.UserServiceHost.Start(_service, Address);
            // Every test starts with this account registered, so logins have a known user and
            // password.
            NETClientController.SaveNewUser(new BRAVAFEN_USER { Name = "Ann", Email = "ann@example.com", Password = "secret1" });
        }

        public void Dispose()
        {
            if (_host != null) _host.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\JaldeFen\NET", false);
        }

        /// <summary>Runs the action on each form of type T that opens while dlgRun runs, once per form (posted, so a dialog it opens does not block the timer).</summary>
        internal static void WhileOpen<T>(Action dlgRun, Action<T> onForm) where T : Form
        {
            // A form stays in Application.OpenForms over many ticks, so seen keeps each form from
            // being handled twice.
            var seen = new ArrayList();
            // A WinForms timer ticks through the UI thread's message loop, which a modal dialog
            // keeps pumping, so the handler runs while dlgRun blocks.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // OpenForms is copied before the loop, because the posted handlers can open or close
            // forms.
            timer.Tick += (s, e) => { foreach (Form f in new ArrayList(Application.OpenForms)) if (f is T && !seen.Contains(f)) { seen.Add(f); var form = (T)f; f.BeginInvoke((Action)(() => onForm(form))); } };
            timer.Start();
            // The timer stops in finally, so a throwing dialog leaves no timer ticking into the
            // next test.
            try { dlgRun(); } finally { timer.Stop(); }
        }

        /// <summary>
        /// Find searches child controls recursively and the first match is taken; a name with no
        /// match makes the index throw.
        /// </summary>
        internal static void Click(Form f, string name) { ((Button)f.Controls.Find(name, true)[0]).PerformClick(); }
        internal static void Type(Form f, string name, string text) { f.Controls.Find(name, true)[0].Text = text; }

        [Fact]
        public void LoginFormSignsInWithTheRightPassword()
        {
            DialogResult result = DialogResult.None;
            // DoLogin with no owner shows the login form. The handler fills both fields and clicks
            // login, and the dialog returns OK.
            WhileOpen<Form>(() => result = NETInterfaceController.DoLogin(null), f => { Type(f, "txtEmail", "ann@example.com"); Type(f, "txtPassword", "secret1"); Click(f, "btnLogin"); });
            Assert.Equal(DialogResult.OK, result);
            Assert.Equal("Ann", NETClientController.Current.UserName);
        }

        [Fact]
        public void WrongPasswordIsRefusedWithTheServiceMessage()
        {
            // A failed login with remember-me set leaves nothing remembered. Record.Exception
            // captures the fault so the handler can map it to text.
            var ex = Record.Exception(() => NETClientController.Login("ann@example.com", "wrong", true));
            Assert.Equal("The password is incorrect.", NETClientErrorMessageHandler.GetUnknownErrorMessage(ex));
            Assert.False(NETClientController.ShouldUseRememberMeInfo());
            // Malformed input throws the controller's nested field exceptions: one type for a bad
            // e-mail, another for an empty password.
            Assert.Throws<NETClientController.NETClientLoginIncorrectlyFieldExcetion>(() => NETClientController.Login("not-an-email", "x", false));
            Assert.Throws<NETClientController.NETClientPasswordIncorrectlyFieldExcetion>(() => NETClientController.Login("ann@example.com", "", false));
        }

        [Fact]
        public void RegisteredUserCanLogInAndAnEmailRegistersOnce()
        {
            NETClientController.SaveNewUser(new BRAVAFEN_USER { Name = "Bob", Email = "bob@example.com", Password = "pass22" });
            NETClientController.Login("bob@example.com", "pass22", false);
            Assert.Equal("bob@example.com", NETClientController.Current.SessionInfo.User.Email);
            // A second registration with an existing e-mail fails, and the handler maps that fault
            // to the message shown.
            Assert.Equal("This e-mail address is already registered.", NETClientErrorMessageHandler.GetUnknownErrorMessage(Record.Exception(() => NETClientController.SaveNewUser(new BRAVAFEN_USER { Name = "Bob", Email = "bob@example.com", Password = "other1" }))));
        }

        [Fact]
        public void AnotherUserSigningInDoesNotGetTheFormerUsersAddresses()
        {
            NETClientController.SaveNewUser(new BRAVAFEN_USER { Name = "Bob", Email = "bob@example.com", Password = "pass22" });
            NETClientController.Login("ann@example.com", "secret1", false);
            // The address belongs to the first user. After the second login the list is empty, so
            // addresses do not carry over between users.
            NETClientController.Current.SaveAddress(new BRAVAFEN_USER_ADDRESS { CityName = "Recife" });
            Assert.Equal("Recife", Assert.Single(NETClientController.Current.GetUserAddresses()).CityName);
            NETClientController.Login("bob@example.com", "pass22", false);
            Assert.Empty(NETClientController.Current.GetUserAddresses());
        }

        [Fact]
        public void RememberedLoginIsReadBackFromTheRegistry()
        {
            NETClientController.Login("ann@example.com", "secret1", true);
            // The key is kept to show that the silent login below opens a new session.
            string firstKey = NETClientController.Current.SessionInfo.Key;
            // Only checks that the stored "pass" value does not hold the password as typed.
            using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\JaldeFen\NET"))
                Assert.DoesNotContain("secret1", (string)key.GetValue("pass"));

            Assert.Equal(DialogResult.OK, NETInterfaceController.DoLogin(null));   // silent: no form opens
            Assert.NotEqual(firstKey, NETClientController.Current.SessionInfo.Key);
            Assert.Equal("ann@example.com", NETClientController.GetDefaultLoginEmail());

            NETClientController.Current.Logout();
            // After Logout the remembered login is no longer used.
            Assert.False(NETClientController.ShouldUseRememberMeInfo());
        }

        [Fact]
        public void RecoverPasswordMailsTheUser()
        {
            NETClientController.RecoverPassword("ann@example.com");
            // SentMails pairs the recipient with the body, and the body holds the account's
            // password.
            Assert.Equal("ann@example.com", _service.SentMails[0].Key);
            Assert.Contains("secret1", _service.SentMails[0].Value);
            // A value without an e-mail shape throws the same field exception as the login checks.
            Assert.Throws<NETClientController.NETClientLoginIncorrectlyFieldExcetion>(() => NETClientController.RecoverPassword("ann"));
        }

        [Fact]
        public void FacebookSignInLogsInAndIsRemembered()
        {
            // SignedInUser sets which account the sign-in reports. Set to null, the sign-in
            // reports none, and the link call returns Cancel.
            Facebook.FacebookSignIn.SignedInUser = "ann@example.com";
            Assert.Equal(DialogResult.OK, NETInterfaceController.LoginWithOrLinkToFacebook(null, false, new[] { "publish_stream" }));
            Assert.Equal("Ann", NETClientController.Current.UserName);
            // The second DoLogin with the same permissions returns OK, because the social login
            // was remembered.
            Assert.Equal(DialogResult.OK, NETInterfaceController.DoLogin(null, new[] { "publish_stream" }));
            Facebook.FacebookSignIn.SignedInUser = null;
            Assert.Equal(DialogResult.Cancel, NETInterfaceController.LoginWithOrLinkToFacebook(null, true, null));
        }

        [Fact]
        public void ConnectionWizardOpensWhenTheServiceCannotBeReached()
        {
            // The host is disposed and set to null here, so Dispose does not dispose it a second
            // time.
            _host.Dispose();
            _host = null;
            using (new LocalSite())
            {
                // Points the client at an address where nothing listens, so connecting fails.
                LocalSite.PointTestAt(LocalSite.ClosedAddress());
                bool wizardOpened = false;
                DialogResult result = DialogResult.None;
                WhileOpen<Form>(() => result = NETInterfaceController.DoLogin(null), f =>
                {
                    // The handler runs once for each form: the wizard is flagged and closed, and
                    // any other form is filled, submitted and closed. The login finally returns
                    // Cancel.
                    if (f is ConnectionWizardScreen) { wizardOpened = true; f.Close(); return; }
                    Type(f, "txtEmail", "ann@example.com"); Type(f, "txtPassword", "secret1");
                    Click(f, "btnLogin");
                    f.Close();
                });
                Assert.True(wizardOpened);
                Assert.Equal(DialogResult.Cancel, result);
            }
        }
    }
}
