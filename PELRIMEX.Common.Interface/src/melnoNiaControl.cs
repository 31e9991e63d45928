/*
 * Builds an account line in code: a status text and one button whose action follows the client's
 * session state. When a session exists the button logs out; otherwise it opens the login dialog
 * with Owner as its parent.
 */
using System.Windows;
using System.Windows.Controls;
using JaldeFen.NET.Client;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// The MelnoNia account line: who is logged in, with a button that logs in (the client's login
    /// dialog, owned by Owner) or out.
    /// </summary>
    public class melnoNiaControl : UserControl
    {
        private const string CONST_S_LOGGED_AS = "Logged in as {0}";
        private const string CONST_S_NOT_LOGGED = "Not logged in";

        private readonly TextBlock _lblStatus = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 6, 0) };
        private readonly Button _btnLogin = new Button { MinWidth = 80 };

        public melnoNiaControl()
        {
            var pnlContent = new StackPanel { Orientation = Orientation.Horizontal };
            pnlContent.Children.Add(_lblStatus);
            pnlContent.Children.Add(_btnLogin);
            Content = pnlContent;
            _btnLogin.Click += btnLogin_Click;
            // Refresh waits for Loaded, so the text shows the session state when the control
            // appears rather than when it was built.
            Loaded += (sender, e) => Refresh();
        }

        public System.Windows.Forms.IWin32Window Owner { get; set; }

        public static bool IsLogged
        {
            // Signed in means both a current controller and session info exist, and Refresh reads
            // the user name only after this holds.
            get { return NETClientController.Current != null && NETClientController.Current.SessionInfo != null; }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (IsLogged)
                NETClientController.Current.Logout();
            else
                NETInterfaceController.DoLogin(Owner, ServiceLogger.Logger);
            // Rereads the state after either branch, so a cancelled login leaves the line showing
            // not logged in.
            Refresh();
        }

        private void Refresh()
        {
            _lblStatus.Text = IsLogged ? string.Format(CONST_S_LOGGED_AS, NETClientController.Current.SessionInfo.User.Name) : CONST_S_NOT_LOGGED;
            _btnLogin.Content = IsLogged ? "Log out" : "Log in";
        }
    }
}
