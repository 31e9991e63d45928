/*
 * Runs a small dialog that opens a page given by its creator, can be dragged by its grid and opens
 * the invite-friends dialog. The invite window is owned by this one through its window handle. Any
 * exception while opening the invite dialog is logged and shown in a topmost message box instead
 * of escaping the click handler.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Interop;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Services;
using OblaDex.Core.Model;
using OblaDex.Interface.Services;

namespace OblaDex.Interface
{
    /// <summary>
    /// Interaction logic for WindowWhatTicks.xaml
    /// </summary>
    public partial class WindowWhatTicks
    {
        /// <summary>
        /// Page opened by the profile button; it is set once, in the constructor.
        /// </summary>
        string _sMoreUrl = string.Empty;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="sMoreUrl"></param>
        public WindowWhatTicks(string sMoreUrl)
        {
            InitializeComponent();

            _sMoreUrl = sMoreUrl;
        }

        #region Handlers

        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        void btnProfile_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(_sMoreUrl);
        }

        void btnAddFriends_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The try block also covers creating the window, so a failure there is reported
                // through HandleUnexpectedError as well.
                WindowInviteFriends formInvite = new WindowInviteFriends();
                WindowInteropHelper objInteropHelper = new WindowInteropHelper(formInvite);
                // Setting the owner through the native handle ties the invite window to this one,
                // so it stays above it while shown modally.
                objInteropHelper.Owner = (new WindowInteropHelper(this)).Handle;

                formInvite.ShowDialog();
            }
            catch (Exception excUnexpected)
            {
                // The caller text appears only in the log entry, not in the message box.
                HandleUnexpectedError("WindowWhatTicks.btnAddFriends_Click()", excUnexpected);
            }
        }

        #region Control drag window

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button held, which is true inside this MouseLeftButtonDown
            // handler.
            DragMove();
        }

        #endregion

        #endregion

        #region Helper methods

        /// <summary>
        /// {0} receives the exception's Message.
        /// </summary>
        const string CONST_S_UNEXPECTED_ERROR = "WARNING: an unexpected error has occurred. The system was able to detect it but you may need to repeat your last action. If the problem continues, please contact the vendor support team at support@vendor.example.\n\nMessage: {0}";

        /// <summary>
        /// Logs the caller and the full exception first, then shows only the message text to the
        /// user in a topmost box.
        /// </summary>
        private static void HandleUnexpectedError(string sMethodCaller, Exception excUnexpected)
        {
            ServiceLogger.LogMessage(string.Format("*** UNEXPECTED ERROR while calling the method {0}. See details below", sMethodCaller));
            ServiceLogger.LogError(excUnexpected);

            TopMostMessageBox.Show(string.Format(CONST_S_UNEXPECTED_ERROR, excUnexpected.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion
    }
}
