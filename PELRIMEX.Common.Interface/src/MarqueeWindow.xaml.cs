/*
 * A WPF progress window used in two ways: through a shared static instance driven by the
 * ShowIndeterminate and HideIndeterminate methods, and through instances built directly by
 * callers. ShowIndeterminate first moves the call onto the dispatcher thread if needed. It then
 * reuses the shared window unless that window is missing or has closed. Instance methods switch
 * the bar between indeterminate and determinate modes and update the message and step text. After
 * changing text they call ControlHelper.DoEvents, so the change is drawn while the caller is still
 * busy on the UI thread. IsClosed is set when the window is closing, which tells the static path
 * to build a new window.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using PELRIMEX.Common.Interface.Classes.UIHelpers;
using PELRIMEX.Common.Interface.Properties;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Interaction logic for MarqueeWindow.xaml
    /// </summary>
    public partial class MarqueeWindow
    {
        /// <summary>
        /// Shared by every static call; it is replaced only when it is null or IsClosed is true.
        /// </summary>
        private static MarqueeWindow _objIndeterminate;
        private CloseButtonHider _objCloseButtonHider;

        private static void InitializeIndeterminate()
        {
            if (_objIndeterminate != null && _objIndeterminate.IsClosed == false)
            {
                return;
            }

            _objIndeterminate = new MarqueeWindow();
        }

        public static void ShowIndeterminate()
        {
            ShowIndeterminate(IntPtr.Zero, String.Empty);
        }

        public static void ShowIndeterminate(IntPtr iParentHwnd)
        {
            ShowIndeterminate(iParentHwnd, String.Empty);
        }

        public static void ShowIndeterminate(string sMessage)
        {
            ShowIndeterminate(IntPtr.Zero, sMessage);
        }

        /// <summary>
        /// When called from another thread, the call re-enters itself through ServiceMain.Invoke
        /// with the same arguments and returns. It does not build the window on the wrong thread.
        /// </summary>
        public static void ShowIndeterminate(IntPtr iParentHwnd, string sMessage)
        {
            VoidDelegate evShowIndeterminate = null;

            if (!ServiceMain.CheckDispatcherAccess())
            {
                // evShowIndeterminate is always null at this point, so the lambda is always built.
                if (evShowIndeterminate == null)
                {
                    evShowIndeterminate = new VoidDelegate(() => ShowIndeterminate(iParentHwnd, sMessage));
                }

                ServiceMain.Invoke(evShowIndeterminate);
                return;
            }

            InitializeIndeterminate();

            _objIndeterminate.Title = Properties.Resources.msgTitle;
            // The constructor hides the close button, so the shared window turns it back on here.
            // The bar goes back to indeterminate each time, even if a caller had switched it to
            // steps.
            _objIndeterminate.ShowClose();
            _objIndeterminate.SetAsIndeterminateProgressBar();

            // The helper is only used to set the native owner; IntPtr.Zero leaves the window
            // without one.
            var objInteropHelper = new WindowInteropHelper(_objIndeterminate) { Owner = iParentHwnd };

            // A window that is already visible only gets its message changed, so repeated calls do
            // not show it twice.
            if (!_objIndeterminate.IsVisible)
            {
                _objIndeterminate.Show(sMessage);
                
            }
            else
            {
                 _objIndeterminate.SetMessage(sMessage);
            }
        }

        /// <summary>
        /// The window is hidden, not closed, so IsClosed stays false and the next ShowIndeterminate
        /// reuses the same instance.
        /// </summary>
        public static void HideIndeterminate()
        {
            if (_objIndeterminate != null)
            {
                _objIndeterminate.Hide();
            }
        }

        public MarqueeWindow()
        {
            InitializeComponent();
            InitializeAttributes(IntPtr.Zero, string.Empty, string.Empty);
        }

        public MarqueeWindow(bool bShowCancelButton)
        {
            InitializeComponent();
            InitializeAttributes(IntPtr.Zero, string.Empty, string.Empty, bShowCancelButton);
        }

        public MarqueeWindow(string sMessage)
        {
            InitializeComponent();

            InitializeAttributes(IntPtr.Zero, string.Empty, sMessage);
        }

        public MarqueeWindow(IntPtr iWindowHandle, string sMessage)
        {
            InitializeComponent();

            InitializeAttributes(iWindowHandle, string.Empty, sMessage);
        }

        public MarqueeWindow(IntPtr iWindowHandle, string sMessage, bool bShowCancelButton)
        {
            InitializeComponent();

            InitializeAttributes(iWindowHandle, string.Empty, sMessage, bShowCancelButton);
        }

        public MarqueeWindow(string sWindowTitle, string sMessage)
        {
            InitializeComponent();

            InitializeAttributes(IntPtr.Zero, sWindowTitle, sMessage);
        }

        public MarqueeWindow(IntPtr iWindowHandle, string sWindowTitle, string sMessage)
        {
            InitializeComponent();

            InitializeAttributes(iWindowHandle, sWindowTitle, sMessage);
        }

        private void InitializeAttributes(IntPtr iWindowHandle, string sWindowTitle, string sMessage)
        {
            InitializeAttributes(iWindowHandle, sWindowTitle, sMessage, false);
        }

        /// <summary>
        /// Every constructor ends here. It hides the close button and starts the bar as
        /// indeterminate. An empty title or message keeps the XAML text, and the cancel button is
        /// shown only when asked for.
        /// </summary>
        private void InitializeAttributes(IntPtr iWindowHandle, string sWindowTitle, string sMessage, bool bShowCancelButton)
        {
            _objCloseButtonHider = new CloseButtonHider(this);
            _objCloseButtonHider.Hide();
            SetAsIndeterminateProgressBar();

             var objInteropHelper = new WindowInteropHelper(this) { Owner = iWindowHandle };

            if (!string.IsNullOrEmpty(sWindowTitle))
            {
                this.Title = sWindowTitle;
            }

            if (!string.IsNullOrEmpty(sMessage))
            {
                SetMessage(sMessage);
            }

            if (bShowCancelButton)
            {
                btnCancel.Visibility = Visibility.Visible;
            }
        }

        public void Show()
        {
            // Passing the current label text through SetMessage makes this version of Show pump
            // events like the other overloads.
            Show(lblLabel.Text);
        }

        public void Show(string sMessage)
        {
            SetMessage(sMessage);
            base.Show();
            ControlHelper.DoEvents();
        }

        public void Show(double dMaxStep, string sMessage)
        {
            Show(0, dMaxStep, sMessage);
        }

        /// <summary>
        /// Example: Show(3, 10, "Copying") makes the bar determinate over 0 to 10 at value 3. It
        /// fills the step label from msgProgressStep with 3 and 10.
        /// </summary>
        public void Show(double dStep, double dMaxStep, string sMessage)
        {
            SetAsProgressBar(dMaxStep);
            SetMessage(sMessage,dStep);

            base.Show();
            ControlHelper.DoEvents();
        }

        public void SetProgress(double dStep)
        {
            pbrProgress.Value = dStep;
        }

        public void SetMessage(string sMessage)
        {
            lblLabel.Text = sMessage;
            ControlHelper.DoEvents();
        }

        public void SetMessage(string sMessage, double dStep)
        {
            // Reuses the bar's current Maximum, so the step text is shown against whatever maximum
            // was set earlier.
            SetMessage(sMessage, dStep, pbrProgress.Maximum);
        }

        public void SetMessage(string sMessage, double dStep, double dMaxStep)
        {
            SetMessage(sMessage, dStep, dMaxStep, true);
        }

        public void SetMessage(string sMessage, double dStep, bool bShowStepNumber)
        {
            SetMessage(sMessage, dStep, pbrProgress.Maximum, bShowStepNumber);
        }

        /// <summary>
        /// With bShowStepNumber false, the step label is blanked but the bar still moves to dStep
        /// of dMaxStep.
        /// </summary>
        public void SetMessage(string sMessage, double dStep, double dMaxStep, bool bShowStepNumber)
        {
            if (bShowStepNumber)
            {
                lblStep.Text = String.Format(Properties.Resources.msgProgressStep, dStep, dMaxStep);
            }
            else
            {
                lblStep.Text = String.Empty;
            }
            pbrProgress.Maximum = dMaxStep;
            pbrProgress.Value = dStep;

            SetMessage(sMessage);
        }

        public void ShowClose()
        {
            _objCloseButtonHider.Show();
        }

        public void SetAsProgressBar(double dMaxStep)
        {
            // Minimum is fixed at 0 and the value is reset, so every determinate run starts empty.
            pbrProgress.IsIndeterminate = false;

            pbrProgress.Minimum = 0.0;

            pbrProgress.Value = 0.0;

            pbrProgress.Maximum = dMaxStep;
        }

        public void SetAsIndeterminateProgressBar()
        {
            pbrProgress.IsIndeterminate = true;

            pbrProgress.Value = 0.0;
        }

        private void OnDragMoveWindow(object sender, RoutedEventArgs e)
        {
            DragMove();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Only this flag lets InitializeIndeterminate know the shared instance can no longer be
        /// shown.
        /// </summary>
        private void wndClosing(object sender, EventArgs e)
        {
            IsClosed = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Disabling first means later clicks cannot raise the event again. Handlers run on the
            // UI thread before this method returns.
            btnCancel.IsEnabled = false;

            if (_evCancelClicked != null)
                _evCancelClicked();

        }

        public bool IsClosed { get; set; }

        /// <summary>
        /// Backing delegate for OnCancelClicked, invoked directly by btnCancel_Click; null when
        /// nothing is subscribed.
        /// </summary>
        private VoidDelegate _evCancelClicked;
        public event VoidDelegate OnCancelClicked
        {
            add
            {
                _evCancelClicked += value;
            }
            remove
            {
                _evCancelClicked -= value;
            }
        }
    }
}
