/*
 * Builds the OblaDex ribbon tab in AutoCAD, registers the commands its buttons run, and drives a
 * one-second timer that updates the activity clock and pauses or resumes tracking.
 * StartupInterface is the entry point: it builds the ribbon now or once ComponentManager reports
 * one, then registers the active drawing with OblaDexService. Each button carries a command string
 * that AdskCommandHandler sends to the active document, so a click reaches the same CommandMethod
 * handler as a typed command. The timer callback and the Pause and Resume commands share
 * _bManualPause and the two button fields, which CreateRibbon assigns. The main window handle is
 * cached in _hWndAutoCAD and re-read before it is used as a dialog owner.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Ribbon;
using System.Threading;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.SysUpdate;
using PELRIMEX.Common.Interface;
using System.Windows;
using Autodesk.Windows;
using PELRIMEX.Interface.Localization;
using OblaDex.Core.Model;
using OblaDex.Core.Services;
using OblaDex.Interface;
using OblaDex.Interface.Services;
using PELRIMEX.Core.Utils;
using PELRIMEX.Interface.UI;
using PELRIMEX.Interface.Services;
using ServiceRegistry = OblaDex.Interface.Services.ServiceRegistry;

namespace OblaDex.Plugin.AutoCAD.Controller
{
    public static class InterfaceController
    {
        //Values
        const string CONST_S_TABNAME = "OblaDex";
        /// <summary>
        /// These ids name the tab and its four panels. The visible tab title comes from
        /// CONST_S_TABNAME, and the panel titles come from localized resources.
        /// </summary>
        const string CONST_S_TABID = "OblaDex_ID";
        const string CONST_S_CURRENT_PANELID = "Current_ID";
        const string CONST_S_MAIN_PANELID = "Main_ID";
        const string CONST_S_ONLINE_PANELID = "Online_ID";
        const string CONST_S_SETTINGS_PANELID = "Settings_ID";
        //Variables
        static bool _bManualPause = false;

        /// <summary>
        /// Wraps the AutoCAD main window handle. The static constructor sets it first, and
        /// RefreshAutoCADWindow replaces it later.
        /// </summary>
        private static WindowOwner _hWndAutoCAD = null;
        private static string _sAddInPath = typeof(InterfaceController).Assembly.Location;
        /// <summary>
        /// This is the folder of the plugin assembly plus Resources. For example, C:\X\OblaDex.dll
        /// gives C:\X\Resources\, so Path.Combine in SetToolTip appends file names directly.
        /// </summary>
        private static string _sIconsFolder = Path.GetDirectoryName(_sAddInPath) + "\\Resources\\";
        /// <summary>
        /// Keeping the timer in a static field holds a reference to it, so the timer is not
        /// collected while the callback should keep firing.
        /// </summary>
        private static System.Threading.Timer _objTimer;
        /// <summary>
        /// The timer callback rewrites this button's text as a clock.
        /// </summary>
        private static RibbonButton _objViewDocumentTimer;
        private static RibbonButton _objViewLevel;
        /// <summary>
        /// Exactly one of the pause and play buttons is enabled at a time, and it mirrors whether
        /// tracking is currently paused.
        /// </summary>
        private static RibbonButton _btnPause;
        private static RibbonButton _btnPlay;

        /// <summary>
        /// Used with GetWindowThreadProcessId to find which process owns the window that has focus.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Writes the owning process id into processId. The return value is the thread id, and the
        /// code ignores it.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);

        /// <summary>
        /// Captures the window handle on first use of the class, so AutoCADHandle and CADWindow
        /// have a value before any command refreshes it.
        /// </summary>
        static InterfaceController()
        {
            RefreshAutoCADWindow();
        }

        #region Interface
        /// <summary>
        /// Runs from plugin startup. The ribbon may not exist yet when the plugin loads, so ribbon
        /// creation is either done now or deferred until it does exist.
        /// </summary>
        public static void StartupInterface()
        {
            if (ComponentManager.Ribbon == null)
            {
                // Defers ribbon creation: ComponentManager_ItemInitialized runs on each ribbon
                // item initialization until the ribbon appears.
                ComponentManager.ItemInitialized += ComponentManager_ItemInitialized;
            }
            else
            {
                // The ribbon already exists, so the tab is built immediately, wrapped in
                // BRAVAFENCultureOverride.Use.
                BRAVAFENCultureOverride.Use(CreateRibbon);
            }
            //Open Current Active Document
            var parameter = new AutoCADActivityParameter();
            // With no drawing open at startup there is no active document to register.
            var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // Only an already-open drawing is reported here. OblaDexService receives its name
            // together with a new AutoCADActivityParameter.
            if (document != null)
                OblaDexService.ActivityOpened(document.Name, parameter);
        }

        /// <summary>
        /// Fires for every ribbon item initialized, and it checks ComponentManager.Ribbon each
        /// time.
        /// </summary>
        private static void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            if (ComponentManager.Ribbon != null)
            {
                BRAVAFENCultureOverride.Use(CreateRibbon);
                // Unsubscribing right after building keeps the tab from being added again on later
                // item initializations.
                ComponentManager.ItemInitialized -= ComponentManager_ItemInitialized;
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Command names here match the CommandParameter strings on the ribbon buttons; the
        /// trailing space in those strings acts as Enter.
        /// </summary>
        [CommandMethod("ShowReport")]
        public static void ShowReport()
        {
            OblaDexService.Report();
        }

        [CommandMethod("ShowFriends")]
        public static void ShowFriends()
        {
            OblaDexService.ListFriends();
        }


        /// <summary>
        /// The handle is re-read before each dialog so the dialog is owned by the current main
        /// window.
        /// </summary>
        [CommandMethod("ShowTicks")]
        public static void ShowTicks()
        {
            RefreshAutoCADWindow();
            OblaDexService.ShowLevel(_hWndAutoCAD.Handle);
        }

        /// <summary>
        /// The manual flag makes UpdateActivityTimer skip its focus and inactivity logic, so the
        /// period stays paused until ResumeTimer runs.
        /// </summary>
        [CommandMethod("PauseTimer")]
        public static void PauseTimer()
        {
            _bManualPause = true;
            OblaDexService.PausePeriod();
            _btnPause.IsEnabled = false;
            _btnPlay.IsEnabled = true;
        }

        /// <summary>
        /// Clearing the flag hands control back to the timer. From its next tick, the timer may
        /// pause again if AutoCAD loses focus or the user is inactive.
        /// </summary>
        [CommandMethod("ResumeTimer")]
        public static void ResumeTimer()
        {
            _bManualPause = false;
            OblaDexService.ResumePeriod();
            _btnPause.IsEnabled = true;
            _btnPlay.IsEnabled = false;
        }

        /// <summary>
        /// Only an up-to-date result or a failed check shows a message here. Any other status from
        /// CheckForAppUpdates produces no dialog in this method.
        /// </summary>
        [CommandMethod("CheckForUpdates")]
        public static void CheckForUpdates()
        {
            LiveUpdateStatus value = ServiceUpdater.CheckForAppUpdates();
            switch (value)
            {
                case LiveUpdateStatus.UpToDate:
                    {
                        System.Windows.MessageBox.Show(Core.Properties.Resources.msgUpToDate,
                            Core.Properties.Resources.msgUpToDateCaption,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        break;
                    }
                // Connection problems and errors share one message, which reuses the up-to-date
                // caption.
                case LiveUpdateStatus.ConnectionProblem:
                case LiveUpdateStatus.Error:
                    {
                        System.Windows.MessageBox.Show(Core.Properties.Resources.msgFailedToCheck,
                            Core.Properties.Resources.msgUpToDateCaption,
                            MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        break;
                    }
            }
        }

        [CommandMethod("ShowPreferences")]
        public static void ShowPreferences()
        {
            RefreshAutoCADWindow();
            OblaDexService.Preferences(_hWndAutoCAD.Handle);
        }

        [CommandMethod("ShowAbout")]
        public static void ShowAbout()
        {
            RefreshAutoCADWindow();
            IntPtr hWnd = _hWndAutoCAD.Handle;
            Assembly objAssembly = Assembly.GetExecutingAssembly();
            WindowController.RunAbout(hWnd, ActivationController.CONST_S_PRODUCT_NAME, objAssembly.GetAssemblyVersion(), ActivationController.CONST_S_PRODUCT_SEED, objAssembly.GetAssemblyCopyright(), string.Empty, Core.Properties.Resources.About);

        }
        #endregion

        #region Ribbon

        /// <summary>
        /// Gives a button a tooltip that uses sName as both command and title. Help is linked only
        /// when the help page exists.
        /// </summary>
        private static void SetToolTip(RibbonButton rbButton, string sName, string sDescription)
        {
            RibbonToolTip ribbonToolTip = new RibbonToolTip
            {
                Command = sName,
                Title = sName,
                Content = sDescription
            };

            // The help page is looked up in the same Resources folder; if the file is absent, the
            // tooltip has no help link.
            string sHelpFile = Path.Combine(_sIconsFolder, "OblaDex_Help.htm");
            if ((File.Exists(sHelpFile)))
            {
                ribbonToolTip.IsHelpEnabled = true;
                rbButton.HelpSource = new Uri(sHelpFile, UriKind.RelativeOrAbsolute);
            }
            //Floating tool tip
            rbButton.IsToolTipEnabled = true;
            rbButton.ToolTip = ribbonToolTip;
        }

        /// <summary>
        /// Builds the tab with four panels in this order: Current, Main, Online and Settings. It
        /// starts the activity timer last, after the button fields the timer writes have been
        /// assigned.
        /// </summary>
        private static void CreateRibbon()
        {
            RibbonControl rcRibbon = RibbonServices.RibbonPaletteSet.RibbonControl;
            RibbonTab rtOblaDex = new RibbonTab { Title = CONST_S_TABNAME, Id = CONST_S_TABID };
            rcRibbon.Tabs.Add(rtOblaDex);

            #region Current Panel

            RibbonPanelSource rsCurrentPanel = new RibbonPanelSource { Id = CONST_S_CURRENT_PANELID, Title = Core.Properties.Resources.panelCurrent };
            RibbonPanel rpCurrentPanel = new RibbonPanel { Source = rsCurrentPanel };
            rtOblaDex.Panels.Add(rpCurrentPanel);

            //Button
            _objViewDocumentTimer = new RibbonButton
            {
                Text = "Timer",
                CommandParameter = "ShowReport ",
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.logo_blue_32x32),
                CommandHandler = new AdskCommandHandler(),
                Size = RibbonItemSize.Large,
                Orientation = System.Windows.Controls.Orientation.Vertical,
                ShowText = true,
                ShowImage = true
            };
            // The timer button starts with the text Timer; the first tick, one second later,
            // replaces it with the elapsed time.
            SetToolTip(_objViewDocumentTimer, "Timer", Core.Properties.Resources.btnTimerTooltip);

            // Play is enabled only while the client is paused, and Pause gets the inverse, so the
            // initial state matches OblaDexService.
            _btnPlay = new RibbonButton
            {
                Text = Core.Properties.Resources.btnPlayText,
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.Play),
                Image = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.Play),
                CommandParameter = "ResumeTimer ",
                CommandHandler = new AdskCommandHandler(),
                IsEnabled = OblaDexService.IsClientPaused(),
                ShowImage = true,
                ShowText = true
            };
            SetToolTip(_btnPlay, Core.Properties.Resources.btnPlayText, Core.Properties.Resources.btnPlayTooltip);

            _btnPause = new RibbonButton
            {
                Text = Core.Properties.Resources.btnStopText,
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.Pause),
                Image = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.Pause),
                CommandParameter = "PauseTimer ",
                CommandHandler = new AdskCommandHandler(),
                IsEnabled = !OblaDexService.IsClientPaused(),
                ShowImage = true,
                ShowText = true
            };
            SetToolTip(_btnPause, Core.Properties.Resources.btnStopText, Core.Properties.Resources.btnStopTooltip);

            //Panel
            RibbonRowPanel rbTimerRow = new RibbonRowPanel();
            // The timer sits alone in one row. Play and Pause share a second row, where the row
            // breaks stack them vertically.
            rbTimerRow.Items.Add(_objViewDocumentTimer);
            rsCurrentPanel.Items.Add(rbTimerRow);

            RibbonRowPanel rbFunctionsRows = new RibbonRowPanel();
            rbFunctionsRows.Items.Add(new RibbonRowBreak());
            rbFunctionsRows.Items.Add(_btnPlay);
            rbFunctionsRows.Items.Add(new RibbonRowBreak());
            rbFunctionsRows.Items.Add(_btnPause);
            rsCurrentPanel.Items.Add(rbFunctionsRows);

            #endregion

            #region Main Panel

            RibbonPanelSource rsMainPanel = new RibbonPanelSource { Id = CONST_S_MAIN_PANELID, Title = Core.Properties.Resources.panelMain };
            RibbonPanel rpMainPanel = new RibbonPanel { Source = rsMainPanel };
            rtOblaDex.Panels.Add(rpMainPanel);

            // The tick count is drawn into an image with the colors given, and that image is used
            // for both the large and the small icon.
            int iTickNumber = ServiceRegistry.GetNumberTicks();
            System.Drawing.Image objImageAux = OblaDexService.DrawText(iTickNumber.ToString(), ColorTranslator.FromHtml("#358FEA"), System.Drawing.Color.White);
            _objViewLevel = new RibbonButton
            {
                Text = "Ticks",
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage((Bitmap)objImageAux),
                Image = OblaDexService.ConvertBitmapToBitmapImage((Bitmap)objImageAux),
                CommandParameter = "ShowTicks ",
                CommandHandler = new AdskCommandHandler(),
                Size = RibbonItemSize.Large,
                Orientation = System.Windows.Controls.Orientation.Vertical,
                ShowText = true,
                ShowImage = true
            };
            SetToolTip(_objViewLevel, "Ticks", "");

            RibbonRowPanel rbTicksRow = new RibbonRowPanel();
            rbTicksRow.Items.Add(_objViewLevel);
            rsMainPanel.Items.Add(rbTicksRow);

            #endregion

            #region Network Panel

            RibbonPanelSource rsNetworkPanel = new RibbonPanelSource { Id = CONST_S_ONLINE_PANELID, Title = Core.Properties.Resources.panelOnline };
            RibbonPanel rpNetworkPanel = new RibbonPanel { Source = rsNetworkPanel };
            rtOblaDex.Panels.Add(rpNetworkPanel);

            //Button
            RibbonButton rbProfile = new RibbonButton
            {
                Text = "Profile",
                CommandParameter = "ShowReport ",
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.profile_32x32),
                CommandHandler = new AdskCommandHandler(),
                Size = RibbonItemSize.Large,
                Orientation = System.Windows.Controls.Orientation.Vertical,
                ShowText = true,
                ShowImage = true
            };
            // The Profile button sends ShowReport, the same command as the Timer button.
            SetToolTip(rbProfile, "Profile", Core.Properties.Resources.btnProfileTooltip);

            //Friends Report
            RibbonButton rbFriends = new RibbonButton
            {
                Text = "Friends",
                CommandParameter = "ShowFriends ",
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.friends_32x32),
                CommandHandler = new AdskCommandHandler(),
                Size = RibbonItemSize.Large,
                Orientation = System.Windows.Controls.Orientation.Vertical,
                ShowText = true,
                ShowImage = true
            };
            SetToolTip(rbFriends, "Friends", Core.Properties.Resources.btnFriendsTooltip);

            //Panel
            RibbonRowPanel rbOnlineRow = new RibbonRowPanel();
            rbOnlineRow.Items.Add(rbProfile);
            rbOnlineRow.Items.Add(rbFriends);
            rsNetworkPanel.Items.Add(rbOnlineRow);

            #endregion

            #region Settings Panel

            RibbonPanelSource rsSettingsPanel = new RibbonPanelSource { Id = CONST_S_SETTINGS_PANELID, Title = Core.Properties.Resources.panelSettings };
            RibbonPanel rpSettingsPanel = new RibbonPanel { Source = rsSettingsPanel };
            rtOblaDex.Panels.Add(rpSettingsPanel);

            //Button Preferences
            RibbonButton rbPreferences = new RibbonButton
            {
                Text = Core.Properties.Resources.btnPreferencesText,
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.Preferences),
                Image = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.Preferences),
                CommandParameter = "ShowPreferences ",
                CommandHandler = new AdskCommandHandler(),
                ShowImage = true,
                ShowText = true
            };
            SetToolTip(rbPreferences, Core.Properties.Resources.btnPreferencesText, Core.Properties.Resources.btnPreferencesTooltip);

            //Button About
            RibbonButton rbVersionInfo = new RibbonButton
            {
                Text = Core.Properties.Resources.btnAboutText,
                LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.AboutIcon),
                Image = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.AboutIcon),
                CommandParameter = "ShowAbout ",
                CommandHandler = new AdskCommandHandler(),
                ShowImage = true,
                ShowText = true
            };
            SetToolTip(rbVersionInfo, Core.Properties.Resources.btnAboutText, Core.Properties.Resources.btnAboutTooltip);


            //Update: Only if not from Appstore
            RibbonRowPanel rbFunctionsRow = new RibbonRowPanel();
            // The update button is added only when OblaDexService reports that this install did
            // not come from the Autodesk App Store. Its row break keeps Preferences on the next
            // line.
            if (!OblaDexService.IsFromAutodeskAppStore())
            {
                RibbonButton rbCheckForUpdates = new RibbonButton
                {
                    Text = Core.Properties.Resources.btnUpdateText,
                    LargeImage = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.CheckForUpdates),
                    Image = OblaDexService.ConvertBitmapToBitmapImage(Core.Properties.Resources.CheckForUpdates),
                    CommandParameter = "CheckForUpdates ",
                    CommandHandler = new AdskCommandHandler(),
                    ShowImage = true,
                    ShowText = true
                };
                SetToolTip(rbCheckForUpdates, Core.Properties.Resources.btnUpdateText, Core.Properties.Resources.btnUpdateToolTip);
                rbFunctionsRow.Items.Add(rbCheckForUpdates);
                rbFunctionsRow.Items.Add(new RibbonRowBreak());
            }
            // Preferences and About always appear, stacked below each other.
            rbFunctionsRow.Items.Add(rbPreferences);
            rbFunctionsRow.Items.Add(new RibbonRowBreak());
            rbFunctionsRow.Items.Add(rbVersionInfo);
            rsSettingsPanel.Items.Add(rbFunctionsRow);


            #endregion

            // The first tick comes after one second and then every second. Each tick runs
            // UpdateActivityTimer with a null state.
            _objTimer = new System.Threading.Timer(UpdateActivityTimer, null, new TimeSpan(0, 0, 0, 1, 0), new TimeSpan(0, 0, 0, 1, 0));
        }

        /// <summary>
        /// Each tick refreshes the clock text. When no manual pause is set, it pauses the period if
        /// another process owns the foreground window or the user is inactive, and resumes it
        /// otherwise.
        /// </summary>
        private static void UpdateActivityTimer(Object o)
        {
            TimeSpan objDuration = OblaDexService.GetActivityPeriodDuration();
            // Hours, Minutes and Seconds are the components of the TimeSpan. For example, 1 h 5
            // min 9 s shows as 01:05:09, and 1 day 2 h 3 min 4 s shows as 02:03:04.
            _objViewDocumentTimer.Text = objDuration.Hours.ToString("00") + ":" + objDuration.Minutes.ToString("00") + ":" + objDuration.Seconds.ToString("00");

            // A manual pause leaves the period and buttons as PauseTimer set them; only the clock
            // text above still updates.
            if (!_bManualPause)
            {
                //Get the current Process Id
                int processId = System.Diagnostics.Process.GetCurrentProcess().Id;

                //Get the current Active ProcessId
                int activeProcessId;
                // The owner of the foreground window is compared with this process. If the ids
                // match, this AutoCAD instance has focus.
                GetWindowThreadProcessId(GetForegroundWindow(), out activeProcessId);

                //If processId == activeProcessId, then this the instance that is in focus
                if (activeProcessId == processId)
                {
                    // Focus alone does not keep tracking running: inactivity reported by
                    // OblaDexService also pauses the period.
                    if (OblaDexService.UserIsInactive())
                    {
                        OblaDexService.PausePeriod();
                        _btnPause.IsEnabled = false;
                        _btnPlay.IsEnabled = true;
                    }
                    else
                    {
                        OblaDexService.ResumePeriod();
                        _btnPause.IsEnabled = true;
                        _btnPlay.IsEnabled = false;
                    }
                }
                else
                {
                    // Another application has focus, so the period is paused and Play is offered.
                    OblaDexService.PausePeriod();
                    _btnPause.IsEnabled = false;
                    _btnPlay.IsEnabled = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// This is the command handler attached to every ribbon button. It turns a click into the
        /// button's command string on the command line.
        /// </summary>
        public class AdskCommandHandler : System.Windows.Input.ICommand
        {
            public event EventHandler CanExecuteChanged;


            /// <summary>
            /// Every item can always run, so the ribbon never disables buttons through this
            /// handler.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                return true;
            }


            /// <summary>
            /// The parameter is treated as the clicked ribbon item. A button's CommandParameter is
            /// sent to the active drawing, and a text box's value is shown in a message box.
            /// </summary>
            public void Execute(object parameter)
            {
                var ribbonButton = parameter as RibbonButton;
                var activeDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (ribbonButton != null && activeDocument != null)
                    activeDocument.SendStringToExecute((string)ribbonButton.CommandParameter, true, false, true);

                var ribbonTextBox = parameter as RibbonTextBox;
                if (ribbonTextBox != null)
                    System.Windows.Forms.MessageBox.Show(ribbonTextBox.TextValue);
            }
        }

        /// <summary>
        /// Reads the main window handle from a fresh Process object each time, so the cached owner
        /// follows the current main window.
        /// </summary>
        public static void RefreshAutoCADWindow()
        {
            Process currentProcess = Process.GetCurrentProcess();
            IntPtr iWndHandle = currentProcess.MainWindowHandle;
            _hWndAutoCAD = new WindowOwner(iWndHandle);
        }

        /// <summary>
        /// Refreshes the handle first, so the window brought to the front is the current main
        /// window.
        /// </summary>
        public static void ActivateAutoCADWindow()
        {
            RefreshAutoCADWindow();
            PInvokeHelper.SetForegroundWindow(_hWndAutoCAD.Handle);
        }

        /// <summary>
        /// Returns the handle captured by the most recent RefreshAutoCADWindow call, without
        /// refreshing it.
        /// </summary>
        public static IntPtr AutoCADHandle
        {
            get
            {
                return _hWndAutoCAD.Handle;
            }
        }

        /// <summary>
        /// Exposes the same cached handle as an IWin32Window, for Windows Forms dialogs that need
        /// an owner.
        /// </summary>
        public static IWin32Window CADWindow
        {
            get
            {
                return _hWndAutoCAD;
            }
        }
    }
}
