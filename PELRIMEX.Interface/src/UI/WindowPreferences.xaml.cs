/*
 * Backs a WPF preferences window: it reads current settings into its controls when built and
 * writes them back when it closes. The public constructor first reads the global permission flag,
 * then fills each common tab in its own try/catch, so one failing tab is logged and the rest still
 * load. After that it inserts and fills any caller-supplied extra tabs. Location edits go straight
 * to the location service and reload _lstLocations in place. That one list feeds the locations
 * grid, the shared-folder combo and, filtered to active items, the main-location combo. Warehouse
 * settings are saved both on some control events and again on close, with credentials checked by a
 * live login.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.DataSources.Listeners;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;
using PELRIMEX.Interface.Properties;

using JaldeFen.NET.Client;
using JaldeFen.NET.Client.Controllers;
using JaldeFen.NET.Client.NetWS;

using JaldeFen.Windows.Proxy;

using PELRIMEX.Interface.UI.WindowPreferencesData;
using PELRIMEX.SysUpdate;
using MessageBox = System.Windows.MessageBox;
using Cursors = System.Windows.Input.Cursors;
using ListBox = System.Windows.Controls.ListBox;
using ComboBox = System.Windows.Controls.ComboBox;
using TabItem = System.Windows.Controls.TabItem;
using TabControl = System.Windows.Controls.TabControl;
using Image = System.Drawing.Image;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Control = System.Windows.Controls.Control;
using CheckBox = System.Windows.Controls.CheckBox;
using PasswordBox = System.Windows.Controls.PasswordBox;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace PELRIMEX.Interface.UI
{
   public partial class WindowPreferences : INotifyPropertyChanged
   {
      #region Constants

      /// <summary>
      /// {0} receives the exception message caught in ChangeMainLocationToCurrent.
      /// </summary>
      private const string CONST_S_UNEXPECTED_ERROR_SETTING_MAIN_LOCATION = "The system was unable to set the main location. Please make sure you have read/write permission to this folder.\n\nError message: {0}";
      /// <summary>
      /// {0} receives the path of the location whose access change was refused.
      /// </summary>
      private const string CONST_S_ACCESS_ERROR_SETTING_MAIN_LOCATION = "The system was unable to set the main location. Please make sure you have read/write permission to the folder {0}";

      private const string CONST_S_UNEXPECTED_ERROR_SETTING_MAIN_LOCATION_TITLE = "Error setting main location";

      #endregion

      #region Private Variables

      /// <summary>
      /// Cleared and refilled in place rather than replaced, so the grid and the shared-folder
      /// combo, which hold this same instance, see every reload.
      /// </summary>
      private ObservableCollection<ILOCATION> _lstLocations = new ObservableCollection<ILOCATION>();
      /// <summary>
      /// Non-null only between ShowProgressbarDialog and CloseProgressbarDialog; while it is set, a
      /// second ShowProgressbarDialog call keeps the first dialog and ignores the new title.
      /// </summary>
      private MarqueeWindow _dlgProgress;	// To inform the user every time something happens

      /// <summary>
      /// Replaced with a fresh collection on every LoadDgSharedFolder call and then rebound to the
      /// grid.
      /// </summary>
      private ObservableCollection<ISharedFolder> _lstAllSharedFolder = new ObservableCollection<ISharedFolder>();	// Use to show which folders are visible and which one are not

      /// <summary>
      /// Set by any location add, edit, removal, main-location change or active toggle; SaveChanges
      /// checks it to reset ServiceCache when the window closes.
      /// </summary>
      private bool _bLocationsChanged;
		/// <summary>
		/// The public constructor overwrites this from the global settings; only the private
		/// constructor leaves it true.
		/// </summary>
		private bool _bPermittedToChange = true;

      /// <summary>
      /// Holds a deferred LINQ query over _lstLocations, so it yields the list's contents at the
      /// time it is enumerated, not when it was assigned.
      /// </summary>
      private IEnumerable<ILOCATION> _lstMainLocationComboItems;

      #endregion

      #region (Grid events)

      /// <summary>
      /// The auto checker is stopped before the fields are shown; SaveWarehouseChanges restarts it
      /// only when the saved interval is positive. A stored interval of zero or less is shown as
      /// blank fields with the panel disabled.
      /// </summary>
      private void FillWarehouseInfo()
      {
         ServiceWarehouse.StopWarehouseAutoChecker();
         if (ServiceMain.UserSettings.Warehouse_CheckMessagesInterval > 0)
         {
            chkWarehouseAutoCheck.IsChecked = true;
            pnlWarehouseCheckIntervalInfo.IsEnabled = true;
            txtWarehouseCheckInterval.Text = ServiceMain.UserSettings.Warehouse_CheckMessagesInterval.ToString();
            txtWarehouseUser.Text = ServiceMain.UserSettings.Warehouse_WarehouseUser;
            txtWarehousePassword.Password = ServiceMain.UserSettings.Warehouse_WarehousePassword;
         }
         else
         {
            pnlWarehouseCheckIntervalInfo.IsEnabled = false;
            txtWarehouseCheckInterval.Text = string.Empty;
            txtWarehouseUser.Text = string.Empty;
            txtWarehousePassword.Password = string.Empty;
         }
         // Shown whether or not auto check is on, because this option is saved independently.
         chkWarehouseLeaveMessagesOnServer.IsChecked = ServiceMain.UserSettings.Warehouse_LeaveMessageOnServer;
      }

      /// <summary>
      /// The interval is saved before the restart check, so a value entered in this session decides
      /// whether the checker restarts.
      /// </summary>
      private void SaveWarehouseChanges()
      {
         SaveWarehouseCheckInterval();
         SaveWarehouseLeaveMessagesOption();
         if (ServiceMain.UserSettings.Warehouse_CheckMessagesInterval > 0)
         {
            ServiceWarehouse.RestartWarehouseAutoChecker();
         }
      }

      /// <summary>
      /// When the box is checked, only a positive parsed interval that differs from the stored one
      /// replaces it. Credentials are tested with a live login only when the user or password
      /// differs from the stored pair. A failed test clears both stored fields instead of keeping
      /// the old ones. Example: stored 10 and text "abc" gives 0 from GetCheckInterval, so 10 is
      /// kept.
      /// </summary>
      private void SaveWarehouseCheckInterval()
      {
         if (chkWarehouseAutoCheck.IsChecked.Value)
         {
            var bWasAnyChanges = false;
            // Check the interval
            var iInterval = GetCheckInterval();
            // Zero, which is also what a parse failure returns, and negative values both leave the
            // stored interval alone.
            if (iInterval > 0 && ServiceMain.UserSettings.Warehouse_CheckMessagesInterval != iInterval)
            {
               bWasAnyChanges = true;
               ServiceMain.UserSettings.Warehouse_CheckMessagesInterval = iInterval;
            }

            // Check the user and passwords
            // First push the fields
            if (!txtWarehouseUser.Text.Equals(ServiceMain.UserSettings.Warehouse_WarehouseUser, StringComparison.InvariantCulture) ||
                !txtWarehousePassword.Password.Equals(ServiceMain.UserSettings.Warehouse_WarehousePassword, StringComparison.InvariantCulture))
            {
               bWasAnyChanges = true;
               // This login runs on the calling thread, so when reached from LostFocus or Closing
               // the UI waits for the server.
               if (TestWarehouseCredentials(txtWarehouseUser.Text, txtWarehousePassword.Password))
               {
                  ServiceMain.UserSettings.Warehouse_WarehouseUser = txtWarehouseUser.Text;
                  ServiceMain.UserSettings.Warehouse_WarehousePassword = txtWarehousePassword.Password;
               }
               else
               {
                  ServiceMain.UserSettings.Warehouse_WarehouseUser = string.Empty;
                  ServiceMain.UserSettings.Warehouse_WarehousePassword = string.Empty;
               }
            }
            // Writes only on a real change, since this runs each time the interval box loses
            // focus.
            if (bWasAnyChanges)
            {
               ServiceMain.UserSettings.Save();
            }
         }
         else if (ServiceMain.UserSettings.Warehouse_CheckMessagesInterval > 0)
         {
            // Check was removed
            ServiceMain.UserSettings.Warehouse_CheckMessagesInterval = 0;
            ServiceMain.UserSettings.Warehouse_WarehouseUser = string.Empty;
            ServiceMain.UserSettings.Warehouse_WarehousePassword = string.Empty;
            ServiceMain.UserSettings.Save();
         }
      }

      /// <summary>
      /// Returns true only when Login gives back a non-null session. Any exception is logged and
      /// reported as false, so callers see a network error and wrong credentials the same way.
      /// </summary>
      private bool TestWarehouseCredentials(string sUser, string sPassword)
      {
         try
         {
            var objNewSession = DefaultServiceConnector.GetDefaultClient().Login(ServiceMain.WebServiceKey, sUser, sPassword);
            return objNewSession != null;
         }
         catch (Exception e)
         {
            ServiceLogger.LogError(e);
         }
         return false;
      }

      /// <summary>
      /// Shared by the check and uncheck handlers. On check, the fields are prefilled from the
      /// current client session's user rather than from the stored warehouse settings, or blanked
      /// when there is no session.
      /// </summary>
      private void ChangeAutoCheckPanelState()
      {
         if (chkWarehouseAutoCheck.IsChecked.Value)
         {
            pnlWarehouseCheckIntervalInfo.IsEnabled = true;
            // A stored negative interval shows as 0.
            txtWarehouseCheckInterval.Text = Math.Max(0, ServiceMain.UserSettings.Warehouse_CheckMessagesInterval).ToString();
            if (NETClientController.Current != null)
            {
               txtWarehouseUser.Text = NETClientController.Current.SessionInfo.User.Email;
               txtWarehousePassword.Password = NETClientController.Current.SessionInfo.User.Password;
            }
            else
            {
               txtWarehouseUser.Text = string.Empty;
               txtWarehousePassword.Password = string.Empty;
            }
         }
         else
         {
            pnlWarehouseCheckIntervalInfo.IsEnabled = false;
            txtWarehouseCheckInterval.Text = string.Empty;
            txtWarehouseUser.Text = string.Empty;
            txtWarehousePassword.Password = string.Empty;
         }
      }

      /// <summary>
      /// Saves at once on each toggle; SaveWarehouseChanges calls it again on close, so the value
      /// is written twice.
      /// </summary>
      private void SaveWarehouseLeaveMessagesOption()
      {
         ServiceMain.UserSettings.Warehouse_LeaveMessageOnServer = chkWarehouseLeaveMessagesOnServer.IsChecked.Value;
         ServiceMain.UserSettings.Save();
      }

      /// <summary>
      /// Any non-integer text yields 0. Negative text such as "-5" parses to -5, and the &gt; 0
      /// check in SaveWarehouseCheckInterval rejects it as well.
      /// </summary>
      private int GetCheckInterval()
      {
         int iInterval;
         if (!int.TryParse(txtWarehouseCheckInterval.Text, out iInterval))
         {
            iInterval = 0;
         }
         return iInterval;
      }

      /// <summary>
      /// Reads the text and password on the UI thread and passes them as the worker argument, so
      /// the background thread never touches controls. The completion handler closes the progress
      /// dialog set up here.
      /// </summary>
      private void CheckWarehouseUser()
      {
         var objWarehouseUserChecker = new BackgroundWorker();
         objWarehouseUserChecker.DoWork += objWarehouseUserChecker_DoWork;
         objWarehouseUserChecker.RunWorkerCompleted += objWarehouseUserChecker_RunWorkerCompleted;
         objWarehouseUserChecker.RunWorkerAsync(new[] {txtWarehouseUser.Text, txtWarehousePassword.Password});
         ShowProgressbarDialog(WindowPreferencesResources.Warehouse_CheckingWarehouseCredentials);
      }

      /// <summary>
      /// Runs on the worker thread; index 0 is the user and index 1 the password, in the order
      /// CheckWarehouseUser builds the array.
      /// </summary>
      private void objWarehouseUserChecker_DoWork(object sender, DoWorkEventArgs e)
      {
         e.Result = false;
         var arParameters = (string[]) e.Argument;
         e.Result = TestWarehouseCredentials(arParameters[0], arParameters[1]);
      }
      
      /// <summary>
      /// Handles three outcomes: an exception, a successful login, or a rejected login. Each is
      /// routed through CheckAccessAndCall so the UI work runs on the dispatcher thread.
      /// </summary>
      private void objWarehouseUserChecker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
         // Error must be checked first, because reading e.Result when Error is set throws.
         if (e.Error != null)
         {
            // An error has occured
            CheckAccessAndCall(() =>
            {
               CloseProgressbarDialog();
               MessageBox.Show(this, WindowPreferencesResources.Warehouse_CheckingWarehouseCredentials_ErrorMessage, WindowPreferencesResources.Warehouse_CheckingWarehouseCredentials_ErrorTitle);
               // The password is blanked before saving, so the following save compares an empty
               // password with the stored one.
               txtWarehousePassword.Password = string.Empty;
               SaveWarehouseCheckInterval();
            });
         }
         else
         {
            // On success the fields are saved, which repeats the login synchronously if they
            // differ from what is stored. On a rejected login only the dialog is closed and
            // nothing is saved.
            if ((bool) e.Result)
            {
               // Is OK
               CheckAccessAndCall(() =>
               {
                  CloseProgressbarDialog();
                  SaveWarehouseCheckInterval();
               });
            }
            else
            {
               // Wrong user or password.
               CheckAccessAndCall(CloseProgressbarDialog);
            }
         }
      }

      private void chkWarehouseAutoCheck_Checked(object sender, RoutedEventArgs e)
      {
         ChangeAutoCheckPanelState();
      }

      private void chkWarehouseAutoCheck_Unchecked(object sender, RoutedEventArgs e)
      {
         ChangeAutoCheckPanelState();
      }

      /// <summary>
      /// Persists the interval, and any changed credentials, as soon as the user leaves the box.
      /// </summary>
      private void txtWarehouseCheckInterval_LostFocus(object sender, RoutedEventArgs e)
      {
         SaveWarehouseCheckInterval();
      }

      private void chkWarehouseLeaveMessagesOnServer_Checked(object sender, RoutedEventArgs e)
      {
         SaveWarehouseLeaveMessagesOption();
      }

      private void chkWarehouseLeaveMessagesOnServer_Unchecked(object sender, RoutedEventArgs e)
      {
         SaveWarehouseLeaveMessagesOption();
      }

      private void btnCheckWarehouseCredentials_Click(object sender, RoutedEventArgs e)
      {
         CheckWarehouseUser();
      }
      #endregion    
    
      #region Constructor

      /// <summary>
      /// Only builds the controls; it does not read the global permission or fill any tab.
      /// </summary>
      private WindowPreferences()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Extra tabs are added before they are filled, so each user control is already inside its
      /// tab when FillTabInfo runs.
      /// </summary>
      public WindowPreferences(IList<PreferenceTabForm> lstControls, PreferenceTabForm ucInitialTab)
      {
			// Read before InitializeComponent, so ChangePermitted already holds the global value
			// while the controls are created.
			var objGlobalSettings = ServiceCorporate.LoadGlobalSettings();
			_bPermittedToChange = objGlobalSettings.HasPermissionChangePreferences;
			InitializeComponent();
			FillCommonTabsInfo(); // Fill the common tabs

			// With a null list only the common tabs appear, and ucInitialTab is ignored.
			if (lstControls != null)
         {
            AddExtraTabs(lstControls, ucInitialTab);  // Add the extra tabs (if any)
            FillExtraTabsInfo(lstControls); // Fill the tabs
         }
      }

   	/// <summary>
   	/// The order matters: FillLocationInfo fills _lstLocations before FillSharedFolderInfo reads
   	/// it. If the location step throws, the shared-folder tab starts from whatever the list holds.
   	/// </summary>
   	private void FillCommonTabsInfo()
		{
			try
			{
				FillProxyInfo();
			}
			catch (Exception e)
			{
				ServiceLogger.LogMessage("*** ERROR trying to fill the extra tab PROXY for the preferences window. See details below");
				ServiceLogger.LogError(e);
			}
			try
			{
				FillGeneralInfo();
			}
			catch (Exception e)
			{
				ServiceLogger.LogMessage("*** ERROR trying to fill the extra tab GENERAL for the preferences window. See details below");
				ServiceLogger.LogError(e);
			}
			try
			{
				FillLocationInfo();
			}
			catch (Exception e)
			{
				ServiceLogger.LogMessage("*** ERROR trying to fill the extra tab LOCATION for the preferences window. See details below");
				ServiceLogger.LogError(e);
			}
         try
         {
            FillWarehouseInfo();
         }
         catch (Exception e)
         {
            ServiceLogger.LogMessage("*** ERROR trying to fill the extra tab WAREHOUSE for the preferences window. See details below");
            ServiceLogger.LogError(e);
         }		
			try
			{
				FillSharedFolderInfo();
			}
			catch (Exception e)
			{
				ServiceLogger.LogMessage("*** ERROR trying to fill the extra tab SHARED FOLDER for the preferences window. See details below");
				ServiceLogger.LogError(e);
			}
			try
			{
				FillDialogPreferencesInfo();
			}
			catch (Exception e)
			{
				ServiceLogger.LogMessage("*** ERROR trying to fill the extra tab FINISHES for the preferences window. See details below");
				ServiceLogger.LogError(e);
			}
		}
      
      /// <summary>
      /// Runs from Window_Closing, so it covers every way of closing the window. Location changes
      /// were already stored by the location service, so only the cache reset is deferred to this
      /// point. Shared-folder visibility is not saved here because each toggle applies it
      /// immediately.
      /// </summary>
      private void SaveChanges()
      {
         // If something changed in the locations, we need to reset the cache
         if (_bLocationsChanged)
         {
            // The reset comes before the other saves, so the cache is reset even if a later save
            // throws.
            ServiceCache.ResetCache();
         }

         SaveProxyChanges();
			SaveGeneralChanges();
         SaveDialogPreferencesChanges();
         SaveWarehouseChanges();
      }

      /// <summary>
      /// Only creates the dialog and sets its owner; while one already exists the call does
      /// nothing.
      /// </summary>
      protected void ShowProgressbarDialog(string sTitle)
      {
         if (_dlgProgress == null)
         {
            _dlgProgress = new MarqueeWindow(sTitle);
            _dlgProgress.Owner = this;
         }
      }

      /// <summary>
      /// Does nothing when no dialog exists, so every worker outcome can call it.
      /// </summary>
      protected void CloseProgressbarDialog()
      {
         if (_dlgProgress != null)
         {
            _dlgProgress.Close();
            _dlgProgress = null;
         }
      }

      /// <summary>
      /// Runs the delegate directly on the UI thread; from any other thread, Dispatcher.Invoke
      /// blocks the caller until the UI thread has run it.
      /// </summary>
      protected void CheckAccessAndCall(VoidDelegate evMethod)
      {
         if (Dispatcher.CheckAccess())
         {
            evMethod();
         }
         else
         {
            Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, evMethod);
         }
      }
      
      #endregion

      #region Extra preferences controls

      /// <summary>
      /// Tabs marked BeforeDefaultTabs go in front, in list order, through a running insert index;
      /// the rest are appended. Example: [A before, B after, C before] gives A, C, the default
      /// tabs, then B. Each tab copies its height and style from tabPaths, and a failing control is
      /// logged and skipped.
      /// </summary>
      private void AddExtraTabs(IList<PreferenceTabForm> lstControls, PreferenceTabForm ucInitialTab)
      {
         var iIndexForInsert = 0;
         for (var iIndex = 0; iIndex < lstControls.Count; iIndex++)
         {
            try
            {
               var objCurrentUC = lstControls[iIndex];
               var objTabItem = new TabItem();
               objTabItem.Header = objCurrentUC.GetTabName();
               objTabItem.Height = tabPaths.Height;
               objTabItem.Style = tabPaths.Style;

               var pnlForTabItem = new Grid();
               pnlForTabItem.VerticalAlignment = VerticalAlignment.Top;
               pnlForTabItem.HorizontalAlignment = HorizontalAlignment.Stretch;
               objCurrentUC.VerticalAlignment = VerticalAlignment.Top;
               objCurrentUC.HorizontalAlignment = HorizontalAlignment.Stretch;
               objTabItem.Content = pnlForTabItem;
               objTabItem.VerticalAlignment = VerticalAlignment.Top;
               pnlForTabItem.Children.Add(objCurrentUC);

               if (objCurrentUC.BeforeDefaultTabs)
               {
                  tabsPreferences.Items.Insert(iIndexForInsert, objTabItem);
                  iIndexForInsert++;
               }
               else
               {
                  tabsPreferences.Items.Add(objTabItem);
               }

               // We need to focus on a selected UC
               // This is needed in special cases where the Preferences objects is not directly called from the UI.
               if (objCurrentUC == ucInitialTab)
               {
                  // Compared by reference, so only the very instance passed as ucInitialTab is
                  // selected.
                  objTabItem.IsSelected = true;
               }
            }
            catch (Exception ex)
            {
               ServiceLogger.LogError(ex);
            }
         }
      }

      /// <summary>
      /// Each FillTabInfo failure is logged and the loop continues with the next control.
      /// </summary>
      private void FillExtraTabsInfo(IList<PreferenceTabForm> lstControls)
      {
         for (var iIndex = 0; iIndex < lstControls.Count; iIndex++)
         {
            try
            {
               lstControls[iIndex].FillTabInfo();
            }
            catch (Exception ex)
            {
               ServiceLogger.LogError(ex);
            }
         }
      }

      #endregion

      #region Shared folders

   	/// <summary>
   	/// Starts on the ReadWrite location, the one the locations code treats as main. When none
   	/// exists, the selection is null and LoadDgSharedFolder returns, leaving the grid empty.
   	/// </summary>
   	private void FillSharedFolderInfo()
   	{
			// The list contains the locations 
			var objFirstLocation = _lstLocations.FirstOrDefault(objItem => objItem.Access == LocationAccess.ReadWrite);
			cboSharedFolderLocation.ItemsSource = _lstLocations;
			// Setting SelectedItem raises cboSharedFolderLocation_SelectionChanged, which loads
			// the grid as well.
			cboSharedFolderLocation.SelectedItem = objFirstLocation;
			LoadDgSharedFolder(objFirstLocation);
		}

   	private void LoadDgSharedFolder(ILOCATION objSelectedLocation)
		{
			// Each early return leaves the grid showing whatever it held before.
			if (objSelectedLocation == null)
			{
				return;
			}

			if (cboSharedFolderLocation.SelectedItem == null || cboSharedFolderLocation.Items.Count == 0)
			{
				return;
			}

			// A null view model or Manager means the location cannot supply folders, so the grid
			// is left as it is.
			var objLocation = ServiceCache.GetLocationViewModel(objSelectedLocation.Number);
			if (objLocation == null || objLocation.Location.Manager == null)
			{
				return;
			}
			
			// A fresh collection is used so IsVisible flags from a previously selected location do
			// not carry over.
			_lstAllSharedFolder = new ObservableCollection<ISharedFolder>();
			objLocation.Location.Manager.SharedFolderServices.LoadRootFolders(_lstAllSharedFolder);
			VerifyVisibilitySharedFolder(objSelectedLocation);

			dgSharedFolder.ItemsSource = _lstAllSharedFolder;
		}

		/// <summary>
		/// Sets IsVisible to true on each root folder whose Number matches a visible folder's
		/// Number, ignoring case. It never sets false, so hidden folders keep the value they were
		/// loaded with.
		/// </summary>
		private void VerifyVisibilitySharedFolder(ILOCATION objSelectedLocation)
		{
			var objLocation = ServiceCache.GetLocationViewModel(objSelectedLocation.Number);
			var lstVisibleSharedFolders = new ObservableCollection<ISharedFolder>();
			objLocation.Location.Manager.SharedFolderServices.LoadVisibleRootFolders(lstVisibleSharedFolders);

			foreach (var objSharedFolder in _lstAllSharedFolder)
			{
				foreach (var objVisibleSharedFolder in lstVisibleSharedFolders)
				{
					if (objVisibleSharedFolder.Number.Equals(objSharedFolder.Number, StringComparison.InvariantCultureIgnoreCase))
					{
						objSharedFolder.IsVisible = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stores the new visibility through the selected location's manager. It then refreshes
		/// every root shared-folder view model under that location so they show the change.
		/// </summary>
		private void ChangeVisibilitySharedFolder(ISharedFolder objSharedFolder, bool bNewVisibility)
		{
			var objSelectedLocation = cboSharedFolderLocation.SelectedItem as ILOCATION;
			var objLocation = ServiceCache.GetLocationViewModel(objSelectedLocation.Number);
			objLocation.Location.Manager.SharedFolderServices.ChangeFolderVisibility(objSharedFolder, bNewVisibility);
			foreach (ViewModelRootSharedFolder objRootFolder in objLocation.Children.OfType<ViewModelRootSharedFolder>())
			{
				objRootFolder.Refresh();
			}
		}
   	
		#endregion

		#region Caches

		/// <summary>
		/// Always works on ServiceCache.MainLocation, whatever is selected in the combos. The
		/// finally block restores the arrow cursor even after an error.
		/// </summary>
		private void ClearThumbnailCache()
		{
			Cursor = Cursors.Wait;
			try
			{
            ServiceCache.MainLocation.Manager.ProductServices.ClearThumbnailCache();
				MessageBox.Show(Properties.Resources.msgPreferencesSuccessCleaningThumbnailCache, Properties.Resources.msgPreferencesSuccessCleaningThumbnailCacheTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			catch (Exception e)
			{
				// There was an error clearing the thumbnail cache
				ServiceLogger.LogMessage("***ERROR trying to clear the thumbnail cache. View details below.");
				ServiceLogger.LogError(e);
				MessageBox.Show(string.Format(Properties.Resources.msgPreferencesErrorCleaningThumbnailCache, e.Message), Properties.Resources.msgPreferencesErrorCleaningThumbnailCacheTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			finally
			{
				Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Same pattern as ClearThumbnailCache, applied to the render cache.
		/// </summary>
		private void ClearRenderCache()
		{
			Cursor = Cursors.Wait;
			try
			{
            ServiceCache.MainLocation.Manager.ProductServices.ClearRenderCache();
				MessageBox.Show(Properties.Resources.msgPreferencesSuccessCleaningRenderCache, Properties.Resources.msgPreferencesSuccessCleaningRenderCacheTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			catch (Exception e)
			{
				// There was an error clearing the render cache
				ServiceLogger.LogMessage("***ERROR trying to clear the render cache. View details below.");
				ServiceLogger.LogError(e);
				MessageBox.Show(string.Format(Properties.Resources.msgPreferencesErrorCleaningRenderCache, e.Message), Properties.Resources.msgPreferencesErrorCleaningRenderCacheTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}
			finally
			{
				Cursor = Cursors.Arrow;
			}
		}

		#endregion

      #region Locations tab

      /// <summary>
      /// The main-location combo offers only active locations and starts on the first active
      /// ReadWrite one.
      /// </summary>
      private void FillLocationInfo()
      {
         _lstLocations.Clear();
         ServiceManager.Current.LocationServices.LoadLocations(_lstLocations);
         MainLocationComboItems = _lstLocations.Where(objLocation => objLocation.IsActive);
         dgLocations.ItemsSource = _lstLocations;
         // During the constructor IsLoaded is false, so the selection-changed handler this raises
         // returns without changing anything.
         cboMainLocation.SelectedItem = MainLocationComboItems.FirstOrDefault(objItem => objItem.Access == LocationAccess.ReadWrite);
      }
     
      private void CreateNewLocation()
      {
         // Returns early until the window has loaded; the location edit and remove actions below
         // have the same guard.
         if (!IsLoaded)
            return;

         var objNewLocationForm = new WindowLocationForm();
         objNewLocationForm.Owner = this;
         var bLocationAdded = objNewLocationForm.ShowDialog();
         // ShowDialog returns bool?; both null and false mean nothing was added, so the list is
         // not reloaded.
         if (bLocationAdded.HasValue && bLocationAdded.Value)
         {
            LocationListChanged();
         }
      }

      private void EditCurrentLocation()
      {
         if (!IsLoaded)
            return;

         // If the currently select item is null then do nothing
         if (dgLocations.SelectedItem == null)
         {
            return;
         }

         var objEditLocation = (ILOCATION) dgLocations.SelectedItem;
         var objNewLocationForm = new WindowLocationForm(objEditLocation);
         objNewLocationForm.Owner = this;
         var bLocationChanged = objNewLocationForm.ShowDialog();
         if (bLocationChanged.HasValue && bLocationChanged.Value)
         {
            LocationListChanged();
         }
      }

      /// <summary>
      /// The main (ReadWrite) location can't be removed, and neither can the only row left. A
      /// removal updates the service and the local list without a full reload.
      /// </summary>
      private void RemoveCurrentLocation()
      {
         if (!IsLoaded)
            return;

         // If the currently select item is null then do nothing
         // If there is only one item in the list then do nothing
         if (dgLocations.SelectedItem == null || dgLocations.Items.Count == 1)
         {
            return;
         }

         // You can't remove the local locatoon
         var objRemovedLocation = (ILOCATION) dgLocations.SelectedItem;
         if (objRemovedLocation.Access != LocationAccess.ReadWrite)
         {
            ServiceManager.Current.LocationServices.RemoveLocation(objRemovedLocation.Number);
            _lstLocations.Remove(objRemovedLocation);
            _bLocationsChanged = true;
         }
      }

      /// <summary>
      /// Also fires for selections made in code, such as the one LocationListChanged makes. The
      /// number check below stops that from repeating: the combo then already shows the ReadWrite
      /// location, so the method returns.
      /// </summary>
      private void ChangeMainLocationToCurrent()
      {
         if (!IsLoaded)
            return;

         // Checks first
         if (cboMainLocation.SelectedItem == null || cboMainLocation.Items.Count == 0)
         {
            return;
         }

         // If the current location is the same, do nothing
         var objCurrentMainLocation = _lstLocations.FirstOrDefault(objItem => objItem.Access == LocationAccess.ReadWrite);
         var objNewMainLocation = (ILOCATION) cboMainLocation.SelectedItem;
         // Numbers are compared ignoring case.
         if (objCurrentMainLocation != null && objCurrentMainLocation.Number.Equals(objNewMainLocation.Number, StringComparison.InvariantCultureIgnoreCase))
         {
            return;
         }

         try
         {
            // A false result shows the access message, but the list is still reloaded, so the
            // combo moves back to whichever location really has ReadWrite.
            if (!ServiceManager.Current.LocationServices.ChangeAccess(objNewMainLocation.Number, LocationAccess.ReadWrite))
            {
               MessageBox.Show(string.Format(CONST_S_ACCESS_ERROR_SETTING_MAIN_LOCATION, objNewMainLocation.Path), CONST_S_UNEXPECTED_ERROR_SETTING_MAIN_LOCATION_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            LocationListChanged();
         }
         catch (Exception e)
         {
            MessageBox.Show(string.Format(CONST_S_UNEXPECTED_ERROR_SETTING_MAIN_LOCATION, e.Message), CONST_S_UNEXPECTED_ERROR_SETTING_MAIN_LOCATION_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            ServiceLogger.LogMessage("**** ERROR trying to set a new main location. See details below.");
            ServiceLogger.LogError(e);
         }
      }

      /// <summary>
      /// Reloads the list in place, marks locations as changed, rebuilds the active-only combo
      /// source, and reselects the ReadWrite location in both combos.
      /// </summary>
      private void LocationListChanged()
      {
         _lstLocations.Clear();
         ServiceManager.Current.LocationServices.LoadLocations(_lstLocations);
         _bLocationsChanged = true;
         MainLocationComboItems = _lstLocations.Where(objLocation => objLocation.IsActive);
         cboMainLocation.SelectedItem = MainLocationComboItems.FirstOrDefault(objItem => objItem.Access == LocationAccess.ReadWrite);
         cboSharedFolderLocation.SelectedItem = _lstLocations.FirstOrDefault(objItem => objItem.Access == LocationAccess.ReadWrite);
      }

      /// <summary>
      /// The setter raises PropertyChanged, so controls bound to this property pick up each new
      /// filtered query.
      /// </summary>
      public IEnumerable<ILOCATION> MainLocationComboItems
      {
         get { return _lstMainLocationComboItems; }
         set
         {
            _lstMainLocationComboItems = value;
            FirePropertyChanged("MainLocationComboItems");
         }
      }

		#endregion      

      #region Proxy settings

      /// <summary>
      /// A port of zero or less shows as an empty box.
      /// </summary>
      private void FillProxyInfo()
      {
         var objProxySettings = BRAVAFENInternetConnectionManager.GetCurrentConnectionSettings();
         txtProxyServer.Text = objProxySettings.Server;
         txtProxyPort.Text = objProxySettings.Port > 0 ? objProxySettings.Port.ToString() : string.Empty;
         txtProxyUser.Text = objProxySettings.User;
         txtProxyPassword.Password = objProxySettings.Password;
         chk100Continue.IsChecked = ServiceRegistryCommon.GetUse100Continue();
      }

      /// <summary>
      /// The wizard is a Windows Forms dialog; its owner is built from this WPF window's handle.
      /// This window never writes the proxy server fields; on OK it only re-reads them.
      /// </summary>
      private void ChangeProxyInfo()
      {
         var wdProxySettings = new ConnectionWizardScreen(null, ServiceLogger.Logger);
         var eResult = wdProxySettings.ShowDialog(new WindowOwner(new System.Windows.Interop.WindowInteropHelper(this).Handle));
         if (eResult == System.Windows.Forms.DialogResult.OK)
         {
            FillProxyInfo();
         }
      }

      /// <summary>
      /// The 100-continue flag is the only proxy-tab value this window writes.
      /// </summary>
      private void SaveProxyChanges()
      {
         ServiceRegistryCommon.SetUse100Continue(chk100Continue.IsChecked.Value);
      }
      
      #endregion

		#region General settings

		private void FillGeneralInfo()
		{
			FillDataSourceStrategy();
		}
		
		private void SaveGeneralChanges()
		{
			SaveDataSourceStrategyChanges();
		}

		/// <summary>
		/// Both checkboxes mirror one stored boolean, so exactly one of them ends up checked.
		/// </summary>
		private void FillDataSourceStrategy()
		{
			if (ServiceRegistryCommon.GetOnlineContentPalleteDataSource())
			{
				chkLocalPalleteDataSource.IsChecked = false;
				chkOnlinePalleteDataSource.IsChecked = true;
			}
			else
			{
				chkOnlinePalleteDataSource.IsChecked = false;
				chkLocalPalleteDataSource.IsChecked = true;
			}
		}

		/// <summary>
		/// Only the online checkbox decides the saved value. The listener is raised only when the
		/// value actually changes.
		/// </summary>
		private void SaveDataSourceStrategyChanges()
		{
		   if (chkOnlinePalleteDataSource.IsChecked != ServiceRegistryCommon.GetOnlineContentPalleteDataSource())
		   {
		      ServiceRegistryCommon.SetOnlineContentPalleteDataSource((bool) chkOnlinePalleteDataSource.IsChecked);
		      PreferencesListener.RaiseDataSourcePreferenceChanged();
		   }
		}

		#endregion

		#region Dialog preferences settings

		/// <summary>
		/// The stored interval is in milliseconds and shown in whole seconds by integer division:
		/// 2500 ms shows as 2.
		/// </summary>
		private void FillDialogPreferencesInfo()
		{
         chkAutoStartInsertDialog.IsChecked = ServiceRegistryCommon.GetAutoStartInsertPalette();
			chkAutoRenderOptions.IsChecked = ServiceRegistryCommon.GetAutoStartRender();
			var iInterval = ServiceRegistryCommon.GetAutoRenderInterval() / 1000;
			txtAutoRenderOptionsInterval.Text = iInterval.ToString();
     }

		/// <summary>
		/// Entered seconds are multiplied by 1000, so "5" is stored as 5000. Text that does not
		/// parse leaves the stored interval unchanged.
		/// </summary>
		private void SaveDialogPreferencesChanges()
		{
         ServiceRegistryCommon.SetAutoStartInsertPalette((bool) chkAutoStartInsertDialog.IsChecked);
			ServiceRegistryCommon.SetAutoStartRender(chkAutoRenderOptions.IsChecked.Value);
			var iInterval = 0;
			if (int.TryParse(txtAutoRenderOptionsInterval.Text, out iInterval))
			{
				ServiceRegistryCommon.SetAutoRenderInterval(iInterval * 1000);
			}
		} 

		#endregion

      #region (Grid events)

      #region Thumbnail cache and render cache
      
		private void btnClearThumbnailCache_Click(object sender, RoutedEventArgs e)
		{
			ClearThumbnailCache();
		}

		private void btnClearRenderCache_Click(object sender, RoutedEventArgs e)
		{
			ClearRenderCache();
		}
		#endregion

		#region Proxy
		private void btnChangeProxy_Click(object sender, RoutedEventArgs e)
		{
			ChangeProxyInfo();
		} 
		#endregion

		#region Locations
		private void btnAddLocation_Click(object sender, RoutedEventArgs e)
		{
			CreateNewLocation();
      }

      private void btnEditLocation_Click(object sender, RoutedEventArgs e)
      {
         EditCurrentLocation();
      }

      private void btRemoveLocation_Click(object sender, RoutedEventArgs e)
      {
         RemoveCurrentLocation();
      }

      /// <summary>
      /// Fires for selections made in code as well; ChangeMainLocationToCurrent's guards handle
      /// those.
      /// </summary>
      private void cboMainLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         ChangeMainLocationToCurrent();
      }

      /// <summary>
      /// Selects the row holding the checkbox first, so dgLocations.SelectedItem is the location
      /// that was toggled. The new active state is stored immediately. The combo source is then
      /// rebuilt so only active locations stay offered.
      /// </summary>
      private void cbLocationActive_Checked(object sender, RoutedEventArgs e)
      {
         // Check header
         var parentItem = ((CheckBox)sender).FindParent<System.Windows.Controls.ListViewItem>();
         if (parentItem != null)
         {
            parentItem.IsSelected = true;
         }

         // Active location check
         var objSelectedLocation = (ILOCATION) dgLocations.SelectedItem;
         var bNewValue = (sender as CheckBox).IsChecked.Value;
         ServiceManager.Current.LocationServices.ChangeActive(objSelectedLocation, bNewValue);
         _bLocationsChanged = true;
         MainLocationComboItems = _lstLocations.Where(objCurrentLocation => objCurrentLocation.IsActive);
      }

      /// <summary>
      /// Edit needs a selection and permission. Remove also needs a non-ReadWrite location, the
      /// same rule RemoveCurrentLocation applies.
      /// </summary>
      private void dgLocations_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         btnEditLocation.IsEnabled = dgLocations.SelectedItem != null && ChangePermitted;
         btnRemoveLocation.IsEnabled = dgLocations.SelectedItem != null && ((ILOCATION)dgLocations.SelectedItem).Access != LocationAccess.ReadWrite && ChangePermitted;
      }

      /// <summary>
      /// Double-clicks on a scrollbar or column header are ignored, so only a double-click on a row
      /// opens the editor.
      /// </summary>
      private void dgLocations_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         if (!ChangePermitted)
				return;

         var objScrollBarAncestor = ControlHelper.FindAncestor<System.Windows.Controls.Primitives.ScrollBar>(e.OriginalSource as System.Windows.DependencyObject);
         if (objScrollBarAncestor != null)
            return;

         var objHeaderAncestor = ControlHelper.FindAncestor<GridViewColumnHeader>(e.OriginalSource as System.Windows.DependencyObject);
         if (objHeaderAncestor != null)
            return;

         EditCurrentLocation();
      }
      #endregion

		#region Shared Folders
		/// <summary>
		/// The "as" cast gives null when nothing is selected, and LoadDgSharedFolder then returns.
		/// </summary>
		private void cboSharedFolderLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var objSelectedLocation = cboSharedFolderLocation.SelectedItem as ILOCATION;
			LoadDgSharedFolder(objSelectedLocation);
		}

		private void cbSharedFolderVisible_Checked(object sender, RoutedEventArgs e)
		{
			// The row is selected first so dgSharedFolder.SelectedItem is the folder whose
			// checkbox changed.
			var parentItem = ((CheckBox)sender).FindParent<System.Windows.Controls.ListViewItem>();
			if (parentItem != null)
			{
				parentItem.IsSelected = true;
			}

			var objSelectedSharedFolder = (ISharedFolder) dgSharedFolder.SelectedItem;
			var bNewValue = (sender as CheckBox).IsChecked.Value;
			ChangeVisibilitySharedFolder(objSelectedSharedFolder, bNewValue);

		}
		#endregion
     
      private void wdPreferences_Loaded(object sender, RoutedEventArgs e)
      {
			ucMelnoNia.Owner = new WindowOwner(this);
		}

		/// <summary>
		/// Closing runs Window_Closing, which saves. Closing any other way saves too, but
		/// DialogResult is not set to true here.
		/// </summary>
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}
		
		/// <summary>
		/// Saves on every close; e.Cancel is never set, so a failed save cannot keep the window
		/// open.
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			SaveChanges();
		}

      protected override void OnClosed(EventArgs e)
      {
         base.OnClosed(e);
      }

     
		#endregion

      #region INotifyPropertyChanged members

      public event PropertyChangedEventHandler PropertyChanged;

      protected void FirePropertyChanged(string sPropertyName)
      {
         // The handler is copied to a local first, so an unsubscribe between the null check and
         // the call cannot leave it null.
         var objPropChanged = PropertyChanged;
         if ( objPropChanged != null)
         {
            objPropChanged(this, new PropertyChangedEventArgs(sPropertyName));
         }
      }

		#endregion

      /// <summary>
      /// The auto-render interval box is enabled only while the auto-render checkbox is both
      /// enabled and checked.
      /// </summary>
      private void chkUseNewOptionsSystem_Checked(object sender, RoutedEventArgs e)
      {
         txtAutoRenderOptionsInterval.IsEnabled = chkAutoRenderOptions.IsEnabled && chkAutoRenderOptions.IsChecked.Value;
      }

      #region Public Properties

		/// <summary>
		/// Has no change notification; its value comes from the global settings read in the
		/// constructor.
		/// </summary>
		public bool ChangePermitted { get { return _bPermittedToChange; } }

		#endregion

   }
}
