using System.Windows;
using OblaDex.Core.Model;

namespace OblaDex.Interface
{
    /// <summary>
    /// Asks whether to join the group of an invitation; ShowDialog is true only on Accept.
    /// </summary>
    public partial class WindowGroupRequest : Window
    {
        private bool _bAnyButtonClicked = false;

        public WindowGroupRequest(IGroupRequest objGroupRequest)
        {
            InitializeComponent();
            txtGroupName.Text = string.Format("You were invited to join the group \"{0}\".", objGroupRequest.Group.Name);
        }

        /// <summary>
        /// False when the window was closed without Accept or Decline, so the request stays unseen.
        /// </summary>
        public bool AnyButtonClicked()
        {
            return _bAnyButtonClicked;
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            _bAnyButtonClicked = true;
            this.DialogResult = true;
        }

        private void btnDecline_Click(object sender, RoutedEventArgs e)
        {
            _bAnyButtonClicked = true;
            this.DialogResult = false;
        }
    }
}
