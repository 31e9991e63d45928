using System;
using System.Collections.Generic;
using System.Windows;
using PELRIMEX.Common.Interface;
using PELRIMEX.Interface.UserControls;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Input;
using PELRIMEX.Common.Interface.Services;
using JaldeFen.Utilities.Logger;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using PELRIMEX.SysUpdate;
using PELRIMEX.SysUpdate.Interface;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowAbout.xaml
    /// </summary>
    public partial class WindowAbout : Window
    {
        private const String CONST_S_SENDLOG_GENERAL_ERROR = "The system was unable to send the log by e-mail. Would you like to see log contents and send them to jaldefen Support Team?";
        /// <summary>
        /// Takes the full exception text in its {0} slot; StartSendLog shows it when either send
        /// path throws.
        /// </summary>
        private const String CONST_S_SENDLOG_SEND_ERROR = "There was an error trying to send your log. Please contact jaldefen as soon as possible at support@support-desk.example.\n\nDetails: {0}";
        private const String CONST_S_SENDLOG_SENT = "Log file successfully sent to jaldefen support team.";

        private const String CONST_S_VIEW_HISTORY_ERROR = "Error on loading version history. Please try again later.";

        private const String CONST_S_COPYRIGHT_FORMAT = "{0}";
        private const String CONST_S_VERSION_FORMAT = "Version: {0}";
        private const String CONST_S_LICENSE_STATUS_FORMAT = "License Status: {0}";

        #region Private Members

        private String _sProductName;
        private String _sProductVersion;
        private String _sProductCopyright;
        /// <summary>
        /// Identifies the product to the update manager for the status, trial days and serial
        /// number lookups.
        /// </summary>
        private String _sProductSeed;
        /// <summary>
        /// Replaced after activation, so a later log send reports the serial number read back then.
        /// </summary>
        private String _sUserSerialNumber;
        private System.Drawing.Image _imgSide;
        /// <summary>
        /// Handed as is to both the automatic and the manual log send.
        /// </summary>
        private Dictionary<String, OFCILogger> _mapExtraLogFiles;
        /// <summary>
        /// Maps each version to its merged change log text; it stays null until the history worker
        /// succeeds, then becomes the combo box source.
        /// </summary>
        private Dictionary<String, String> _mapChangeLog;

        #endregion

        #region Constructor

        public WindowAbout( String sProductName,
                            String sProductVersion,
                            String sProductCopyright,
                            String sProductSeed,
                            String sUserSerialNumber,
                            System.Drawing.Image imgSide,
                            Dictionary<String, OFCILogger> mapExtraLogFiles )
        {
            InitializeComponent();

            // The fields are set before BuildAboutData runs, because it and LoadLicenseStatus read
            // them.
            _sProductName = sProductName;
            _sProductVersion = sProductVersion;
            _sProductCopyright = sProductCopyright;
            _sProductSeed = sProductSeed;
            _sUserSerialNumber = sUserSerialNumber;
            _imgSide = imgSide;
            _mapExtraLogFiles = mapExtraLogFiles;

            // Build Design Data
            BuildAboutData();
        }

        #endregion

        #region Design

        // On top draggable
        private void Title_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs on a worker thread, so it touches no controls and only builds the dictionary passed
        /// back through e.Result.
        /// </summary>
        private void objTabHistoryLoaderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var objHistory = PELRIMEXUtilities.GetProductHistory(_sProductVersion);
            var objChangeLogs = new Dictionary<String, String>();

            if (objHistory != null)
            {
                foreach (var change in objHistory)
                {
                    // Several history entries can share a version, and their logs are joined with
                    // CRLF: two entries for one version with texts A and B give "A\r\nB".
                    if (objChangeLogs.ContainsKey(change.Version))
                    {
                        objChangeLogs[change.Version] = objChangeLogs[change.Version] + "\r\n" + change.ChangeLog;
                    }
                    else
                    {
                        objChangeLogs.Add(change.Version, change.ChangeLog);
                    }
                }
            }
 
            // The result is a dictionary in every non-throwing run, possibly empty; the completion
            // handler shows the same message for empty as for an error.
            e.Result = objChangeLogs;
        }

        /// <summary>
        /// Runs after the worker ends, either showing the error text or binding the history; both
        /// branches swap the loading background for the default brush.
        /// </summary>
        private void objTabHistoryLoaderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Error 
                ServiceLogger.LogMessage("*** ERROR trying to load a tab version history in About. See details below.");
                ServiceLogger.LogError(e.Error);

                // Control updates go through ServiceMain.Invoke here, as in the success branch.
                ServiceMain.Invoke(new VoidDelegate(() =>
                    {
                        icChangeLogs.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                        lblMessage.Visibility = System.Windows.Visibility.Visible;
                        lblMessage.Content = CONST_S_VIEW_HISTORY_ERROR;
                    })
                );
            }
            else if (e.Result != null)
            {
                // Success
                _mapChangeLog = e.Result as Dictionary<String, String>;

                ServiceMain.Invoke(new VoidDelegate(() =>
                    {
                        if (_mapChangeLog.Count > 0)
                        {
                            // cbVersion_SelectionChanged reads the selection's SelectedValue as a
                            // string and hands it to ShowChangeLogs.
                            cbVersion.ItemsSource = _mapChangeLog;

                            // Selecting the first version raises cbVersion_SelectionChanged, so
                            // its log appears without user action.
                            if (cbVersion.Items.Count > 0) cbVersion.SelectedIndex = 0;

                            icChangeLogs.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                            lblMessage.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            lblMessage.Visibility = System.Windows.Visibility.Visible;
                            icChangeLogs.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                            lblMessage.Content = CONST_S_VIEW_HISTORY_ERROR;
                        }
                    })
                );
            }

            // Handlers are detached from the finished worker; LoadVersionHistory creates a new
            // worker for each load.
            BackgroundWorker objWorker = (sender as BackgroundWorker);

            if (objWorker != null)
            {
                objWorker.DoWork -= objTabHistoryLoaderWorker_DoWork;
                objWorker.RunWorkerCompleted -= objTabHistoryLoaderWorker_RunWorkerCompleted;
            }
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void tcAbout_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loading starts only when the version tab is chosen and nothing is bound yet. After a
            // success the bound source blocks a reload, while an error or an empty result leaves
            // ItemsSource null, so reselecting the tab tries again.
            if ((sender as TabControl).SelectedItem.Equals(tiVersion) && cbVersion.ItemsSource == null)
            {
                LoadVersionHistory();
            }
        }

        private void cbVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ShowChangeLogs((sender as ComboBox).SelectedValue as String);
        }

        #endregion

        #region Actions

        private void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            StartActivateLicense();
        }

        private void btnSendLog_Click(object sender, RoutedEventArgs e)
        {
            StartSendLog();
        }

        /// <summary>
        /// Activation runs first; then the serial number is read back, and the status label and
        /// Activate button are refreshed.
        /// </summary>
        private void StartActivateLicense()
        {
            PELRIMEXUpdateManager.ActivateLicense(new WindowOwner(this), ServiceMain.WebServiceKey, _sProductSeed);

            // Reload Serial Number
            _sUserSerialNumber = PELRIMEXUpdateManager.GetCurrentSerialNumber(_sProductSeed);

            LoadLicenseStatus();
        }

        private void StartSendLog()
        {
            try
            {
                // Holding left Shift skips the automatic send and goes straight to the manual
                // path.
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    ServiceLogger.SendLogManually(_sProductName, _sProductVersion, _sUserSerialNumber, _mapExtraLogFiles);
                }
                else
                {
                    // Send Log
                    this.Cursor = Cursors.Wait;

                    // A false return means the automatic send failed, and the user can then choose
                    // the manual path.
                    if (!ServiceLogger.SendLog(_sProductName, _sProductVersion, _sUserSerialNumber, _mapExtraLogFiles))
                    {
                        if (MessageBox.Show(this, CONST_S_SENDLOG_GENERAL_ERROR, _sProductName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            ServiceLogger.SendLogManually(_sProductName, _sProductVersion, _sUserSerialNumber, _mapExtraLogFiles);
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, CONST_S_SENDLOG_SENT, _sProductName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                }
            }
            catch (Exception objException)
            {
                // Any exception from either path is logged, and its full text is shown.
                ServiceLogger.LogError(objException);

                MessageBox.Show(this, string.Format(CONST_S_SENDLOG_SEND_ERROR, objException.ToString()), _sProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            finally
            {
                // The finally block restores the cursor and closes the window whatever the
                // outcome, including after a manual send or an error.
                this.Cursor = Cursors.Arrow;
                Close();
            }
        }

        #endregion

        #region About Data

        /// <summary>
        /// Fills the fixed text first and sets the status to unknown as a placeholder;
        /// LoadLicenseStatus then overwrites it from the update manager.
        /// </summary>
        private void BuildAboutData()
        {
            // Title
            tiProduct.Header = _sProductName;
            lblProductName.Content = _sProductName;
            imgAbout.Source = GetImageAbout();
            txtWarning.Text = Properties.Resources.DialogAbout_WarningCopyright;
            txtLogInfo.Text = Properties.Resources.DialogAbout_LogInfoMessage;

            // No dynamic data
            lblCopyright.Text = string.Format(CONST_S_COPYRIGHT_FORMAT, _sProductCopyright);

            // Dynamic
            lblStatus.Content = string.Format(CONST_S_LICENSE_STATUS_FORMAT, Properties.Resources.DialogAbout_ProductStatusUnknown);

            lblVersion.Content = string.Format(CONST_S_VERSION_FORMAT, _sProductVersion);

            LoadLicenseStatus();
        }

        private void LoadLicenseStatus()
        {
            // Trial days are read once and used by the trial and default branches: 5 days left in
            // trial shows the trial text with 5, while 0 or less falls back to the lite text.
            int iDaysLeft = PELRIMEXUpdateManager.GetTrialDaysLeft(_sProductSeed);

            switch (PELRIMEXUpdateManager.GetCurrentActivationStatus(_sProductSeed)) // Always From the Main Manager, no product.
            {
                case PELRIMEXActivatorResult.PRO_ACTIVATED:
                    lblStatus.Content = string.Format(CONST_S_LICENSE_STATUS_FORMAT, Properties.Resources.DialogAbout_ProductStatusRegistered);
                    btnActivate.IsEnabled = false;
                    break;
                case PELRIMEXActivatorResult.TRIAL_ACTIVATED:
                    if (iDaysLeft > 0) lblStatus.Content = string.Format(CONST_S_LICENSE_STATUS_FORMAT, string.Format(Properties.Resources.DialogAbout_ProductStatusTrial, iDaysLeft));
                    else lblStatus.Content = string.Format(CONST_S_LICENSE_STATUS_FORMAT, Properties.Resources.DialogAbout_ProductStatusLite); // Maybe expired 

                    btnActivate.IsEnabled = true;
                    break;

                case PELRIMEXActivatorResult.NOT_ACTIVATED: // Deafult Code Version

                    lblStatus.Content = string.Format(CONST_S_LICENSE_STATUS_FORMAT, Properties.Resources.DialogAbout_ProductStatusLite); // Maybe expired 
                    btnActivate.IsEnabled = true;

                    break;
                // Neither the label nor the button changes here, so the label keeps the unknown
                // placeholder on first load, or its previous text after activation.
                case PELRIMEXActivatorResult.LICENSED_NOT_ACTIVATED:
                    break;
                // Any other result shows unknown, adding the day count when it is positive.
                default:
                    if (iDaysLeft > 0) lblStatus.Content = string.Format(CONST_S_LICENSE_STATUS_FORMAT, string.Format(Properties.Resources.DialogAbout_ProductStatusUnknownWithDays, iDaysLeft));
                    else lblStatus.Content = string.Format(CONST_S_LICENSE_STATUS_FORMAT, Properties.Resources.DialogAbout_ProductStatusUnknown);

                    btnActivate.IsEnabled = true;
                    break;
            }
        }

        private void LoadVersionHistory()
        {
            // The loading brush stays until the completion handler swaps in the default brush.
            icChangeLogs.Background = FindResource("bgLoadingVersionHistory") as VisualBrush;

            var objTabHistoryLoaderWorker = new BackgroundWorker();

            objTabHistoryLoaderWorker.DoWork += objTabHistoryLoaderWorker_DoWork;
            objTabHistoryLoaderWorker.RunWorkerCompleted += objTabHistoryLoaderWorker_RunWorkerCompleted;
            objTabHistoryLoaderWorker.RunWorkerAsync();
        }

        private DoubleAnimation BuildLoadingAnimation(double dTo)
        {
            return new DoubleAnimation()
            {
                From = 1,
                To = dTo,
                Duration = new Duration(TimeSpan.FromMilliseconds(500)),
                AutoReverse = true,
                RepeatBehavior = RepeatBehavior.Forever,
            };
        }

        private void ShowChangeLogs(String sChangeLogs)
        {
            // Splitting on both CR and LF with empty entries removed gives one item per non-empty
            // line, so "A\r\n\r\nB" becomes ["A", "B"].
            String[] arrItems = sChangeLogs.Split(new String[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

            icChangeLogs.ItemsSource = arrItems;
        }

        /// <summary>
        /// The drawing image is saved into a memory stream in its own raw format, and a copy of
        /// those bytes backs the BitmapImage, so the first stream can be closed in finally. The
        /// built-in resource image is used when no side image was given.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapImage GetImageAbout()
        {
            var objMemStream = new System.IO.MemoryStream();

            try
            {
                if (_imgSide != null) _imgSide.Save(objMemStream, _imgSide.RawFormat);
                else Properties.Resources.imgAbout.Save(objMemStream, Properties.Resources.imgAbout.RawFormat);

                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = new System.IO.MemoryStream(objMemStream.ToArray());
                bitmapImage.EndInit();

                return bitmapImage;
            }
            finally
            {
                objMemStream.Close();
            }
        }

        #endregion
    }
}
