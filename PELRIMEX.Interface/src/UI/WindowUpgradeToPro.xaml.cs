using System;
using System.Windows;
using System.Windows.Interop;
using PELRIMEX.Common.Interface;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Tells the user that a feature is not in the Basic edition; the Trial button (shown only when
    /// the caller gives a handler) hands this window's handle and the feature to that handler.
    /// </summary>
    public partial class WindowUpgradeToPro : Window
    {
        private String _sFeature;
        private Action<IntPtr, String> _evOnTrialClick;

        public WindowUpgradeToPro(String sProductName, String sFeature, Action<IntPtr, String> evOnTrialClick)
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);
            InitializeComponent();
            _sFeature = sFeature;
            _evOnTrialClick = evOnTrialClick;
            txtMessage.Text = String.Format("This feature ({0}) is not available in the Basic edition. Upgrade to {1} to use it.", sFeature, sProductName);
            btnTrial.Visibility = evOnTrialClick != null ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnTrial_Click(object sender, RoutedEventArgs e)
        {
            _evOnTrialClick(new WindowInteropHelper(this).Handle, _sFeature);
            Close();
        }
    }
}
