#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PELRIMEX.Core.Utils;
using System.Collections.ObjectModel;
using System.ComponentModel;
using PELRIMEX.Interface.Properties;
using PELRIMEX.Core.Entities;
using System.Collections;
using PELRIMEX.Common.Interface.Classes.UIHelpers;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface;

#endregion

namespace PELRIMEX.Interface.UI
{
	public partial class WindowFavorites : Window
	{
		#region Constants
		private const string CONST_S_TYPICAL = "Typical";
		#endregion

		#region Variables
		private ObservableCollection<FavoriteGroupProxy> _lstGroups = new ObservableCollection<FavoriteGroupProxy>();
		private DialogAutoPositioner _objDialogPosition;		
		private BackgroundWorker _objFavoritesLoaderWorker;
		private FavoriteProxy _objSelectedFavorite;
		private double _dOldHeight;
		private double _dOldWidth;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="WindowFavorites"/> class.
		/// </summary>
		internal WindowFavorites()
		{
			// The positioner must exist before InitializeComponent, because OnInitialized runs
			// InitializeLastUIState, which reads its CurrentPosition.
			_objDialogPosition = DialogAutoPositioner.AttachPositionerToWindow(this, ServiceMain.UserSettings);
			// ServiceFavorite raises these events outside this window, so every handler added here
			// is removed again in Window_Closed.
			SignFavoritesEvents();
			// _lstGroups is filled before the list is bound, so the first binding already shows
			// every group.
			Initialize();
			InitializeComponent();

			// lstGroupFavorites only exists after InitializeComponent, so the binding has to come
			// after it.
			lstGroupFavorites.ItemsSource = _lstGroups;
			// The "Favorite" data format must match the key that lstGroupFavorites_DragEnter and
			// lstGroupFavorites_Drop read.
			DragDropHandler.AddDragDrop(lstFavorites, "Favorite");
			// SelectDefault needs the bound groups, and setting SelectedIndex raises
			// SelectionChanged, which starts loading that group's favorites.
			SelectDefault();
		}

		/// <summary>
		/// Constructor used when the selected favorite passed is used in the selected group
		/// </summary>
		/// <param name="objFavorite"></param>
		internal WindowFavorites(IIDSFavorite objFavorite)
		{
			_objDialogPosition = DialogAutoPositioner.AttachPositionerToWindow(this, ServiceMain.UserSettings);
			SignFavoritesEvents();
			Initialize();
			InitializeComponent();

			lstGroupFavorites.ItemsSource = _lstGroups;
			DragDropHandler.AddDragDrop(lstFavorites, "Favorite");
			// objFavorite must not be null; its Group picks the starting group instead of the last
			// group saved in user settings.
			SelectDefaultGroup(objFavorite.Group);
		}
		#endregion
		
		#region Properties		
		/// <summary>
		/// Gets the selected favorite.
		/// </summary>
		/// <value>The selected favorite.</value>
		public IIDSFavorite SelectedFavorite
		{
			get
			{
				if (lstFavorites.SelectedItem == null)
				{
					return null;
				}

				// Items in lstFavorites are always FavoriteProxy instances, so the cast holds; the
				// caller receives the underlying favorite.
				return ((FavoriteProxy)lstFavorites.SelectedItem).GetSourceFavorite();
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Windows the closed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Window_Closed(object sender, EventArgs e)
		{
			// The subscriptions on ServiceFavorite outlive the window, so they are dropped here to
			// stop handlers firing against a closed dialog.
			UnsignFavoritesEvents();
		}

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		private void Initialize()
		{
			List<PELRIMEXFavoriteGroup> lstGroups = new List<PELRIMEXFavoriteGroup>();
			// This uses the LoadGroups overload without a cache flag, unlike
			// ReloadFavoritesSources.
			ServiceFavorite.LoadGroups(lstGroups);

			_lstGroups.Clear();

			foreach (PELRIMEXFavoriteGroup objGroup in lstGroups)
			{
				_lstGroups.Add(new FavoriteGroupProxy(objGroup));
			}
		}

		/// <summary>
		/// Unsigns the favorites events.
		/// </summary>
		private void UnsignFavoritesEvents()
		{
			ServiceFavorite.OnFavoritesSourceChangedOutsideSystem -= FavoritesLibrary_OnFavoritesSourceChangedOutsideSystem;
			ServiceFavorite.OnInitializingError -= ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnListingFavoritesError -= ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnListingGroupsError -= ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnRemovingFavoritesError -= ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnRemovingGroupsError -= ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnSavingFavoritesError -= ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnSavingGroupsError -= ShowFavoritesLibraryErrorMessage;
		}

		/// <summary>
		/// Signs the favorites events.
		/// </summary>
		private void SignFavoritesEvents()
		{
			ServiceFavorite.OnFavoritesSourceChangedOutsideSystem += FavoritesLibrary_OnFavoritesSourceChangedOutsideSystem;
			ServiceFavorite.OnInitializingError += ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnListingFavoritesError += ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnListingGroupsError += ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnRemovingFavoritesError += ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnRemovingGroupsError += ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnSavingFavoritesError += ShowFavoritesLibraryErrorMessage;
			ServiceFavorite.OnSavingGroupsError += ShowFavoritesLibraryErrorMessage;
		}

		/// <summary>
		/// Shows the favorites library error message.
		/// </summary>
		/// <param name="excError">The exc error.</param>
		private void ShowFavoritesLibraryErrorMessage(Exception excError)
		{
			ServiceLogger.LogError(excError);

			// The resource string must contain a {0} placeholder, which receives the exception
			// message.
			string sMessage = string.Format(Properties.Resources.DialogFavorites_FavoritesLibraryError_Message, excError.Message);

			MessageBox.Show(this,
				sMessage,
				Properties.Resources.DialogFavorites_FavoritesLibraryError_Title,
				MessageBoxButton.OK,
				MessageBoxImage.Warning
			);
		}

		/// <summary>
		/// Selects the default group.
		/// </summary>
		/// <param name="objSelectedGroup">The selected group.</param>
		private void SelectDefaultGroup(PELRIMEXFavoriteGroup objSelectedGroup)
		{
			for (int I = 0; I < _lstGroups.Count; I++)
			{
				FavoriteGroupProxy objProxy = _lstGroups[I];
				PELRIMEXFavoriteGroup objGroup = objProxy.GetGroup();

				// Groups are matched with Equals on the group object, so a group rebuilt during a
				// reload can still be found again.
				if (objGroup.Equals(objSelectedGroup))
				{
					lstGroupFavorites.SelectedIndex = I;
					break;
				}
			}
		}

		/// <summary>
		/// Selects the default.
		/// </summary>
		private void SelectDefault()
		{
			// The setting holds the group Number written by SaveDefaultSelection.
			string sDefaultGroup = ServiceMain.UserSettings.FavoritesWindow_LastGroupSelected;

			if (string.IsNullOrEmpty(sDefaultGroup))
			{
				// With no saved group, the first group is selected.
				lstGroupFavorites.SelectedIndex = 0;
				return;
			}

			for (int I = 0; I < _lstGroups.Count; I++)
			{
				FavoriteGroupProxy objProxy = _lstGroups[I];
				PELRIMEXFavoriteGroup objGroup = objProxy.GetGroup();

				// If no group matches, for example because it was deleted, nothing is selected.
				if (objGroup.IsEqual(sDefaultGroup))
				{
					lstGroupFavorites.SelectedIndex = I;
					break;
				}
			}
		}

		/// <summary>
		/// Reloads the favorites sources.
		/// </summary>
		private void ReloadFavoritesSources()
		{
			ReloadFavoritesSources(true);
		}
	
		/// <summary>
		/// Reloads the favorites sources.
		/// </summary>
		private void ReloadFavoritesSources(bool bUseCache)
		{
			// Any running load is cancelled first, because its completion would assign ItemsSource
			// to a group proxy that is about to be replaced.
			CancelGroupFavoritesLoader();

			//Save the current selection
			FavoriteProxy objCurrentSelectedFavorite = null;

			if (lstFavorites.SelectedItem != null)
			{
				objCurrentSelectedFavorite = (FavoriteProxy) lstFavorites.SelectedItem;
			}

			FavoriteGroupProxy objCurrentSelectedGroup = null;

			if (lstGroupFavorites.SelectedItem != null)
			{
				objCurrentSelectedGroup = (FavoriteGroupProxy) lstGroupFavorites.SelectedItem;
			}
			
			//Remove source for data binding
			lstFavorites.ItemsSource = null;
			// Both lists are unbound before _lstGroups is cleared, so the controls do not react to
			// each removal or fire selection changes mid-rebuild.
			lstGroupFavorites.ItemsSource = null;

			//Update
			_lstGroups.Clear();
			
			List<PELRIMEXFavoriteGroup> lstGroups = new List<PELRIMEXFavoriteGroup>();
			// bUseCache is false only from the Refresh button, which forces the groups to be read
			// again.
			ServiceFavorite.LoadGroups(lstGroups, bUseCache);

			foreach (PELRIMEXFavoriteGroup objGroup in lstGroups)
			{
				_lstGroups.Add(new FavoriteGroupProxy(objGroup));
			}

			lstGroupFavorites.ItemsSource = _lstGroups;

			//Try to restore the previous position
			if (objCurrentSelectedGroup != null)
			{
				//Again we need to check before obtain the item, because it's possible that
				//the item has been deleted and is not a valid anymore
				SelectDefaultGroup(objCurrentSelectedGroup.GetGroup());

				// A null selection here means the previous group no longer exists after the
				// reload.
				if (lstGroupFavorites.SelectedItem != null)
				{
					FavoriteGroupProxy objProxy = (FavoriteGroupProxy)lstGroupFavorites.SelectedItem;

					// The new proxy's favorites load later through the worker; until then there is
					// nothing to reselect.
					if (objProxy.Favorites == null)
					{
						return;
					}

					if (objCurrentSelectedFavorite != null)
					{
						//Get the index
						for (int I = 0; I < objProxy.Favorites.Count; I++)
						{
							FavoriteProxy objFavProxy = objProxy.Favorites[I];
							IIDSFavorite objFavorite = objFavProxy.GetSourceFavorite();

							// The proxies are all new after a reload, so the favorite is found by
							// Number, ignoring case, and not by reference.
							if (objFavorite.Number.Equals(objCurrentSelectedFavorite.Number, StringComparison.InvariantCultureIgnoreCase))
							{
								lstFavorites.SelectedIndex = I;
								break;
							}
						}
					}
					else
					{
						//Select the first item if any
						if (objProxy.Favorites.Count > 0)
						{
							// With no earlier favorite selection, the first favorite is selected
							// when the group has any.
							lstFavorites.SelectedIndex = 0;
						}
					}
				}
				else
				{
					//Select the first item available
					lstGroupFavorites.SelectedIndex = 0;
				}
			}
		}
		#endregion
		
		#region Interface Members
		
		/// <summary>
		/// Raises the Initialized event and restores the last UI state.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			InitializeLastUIState();
		}

		/// <summary>
		/// Closings the specified e.
		/// </summary>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// The orientation is written to settings on every close, including a close after an
			// insertion.
			base.OnClosing(e);

			SaveCurrentUIState();
		}

		/// <summary>
		/// Handles the MouseDown event of the PageControlHeader control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void OnDragMoveWindow(object sender, MouseButtonEventArgs e)
		{
			DragMove();
		}

		/// <summary>
		/// Handles the Click event of the Close_Click control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Initializes the last UI state.
		/// </summary>
		private void InitializeLastUIState()
		{
			//Avoid changing the orientation if we don't have a previous width or height saved
			if (_objDialogPosition.CurrentPosition.Height <= 0 || 
				_objDialogPosition.CurrentPosition.Width <= 0)
			{
				// A zero or negative saved size means no earlier session stored a position, so the
				// XAML default orientation stays.
				return;
			}

			if (ServiceMain.UserSettings.FavoritesWindow_VerticalOrientation)
			{
				if (pnlVertical.Visibility != Visibility.Visible)
				{
					// The panels are swapped without resizing the window, because the positioner
					// already restores the saved size.
					ChangeOrientationPanelsVisibility(pnlHorizontal, pnlVertical);
				}
			}
			else
			{
				if (pnlHorizontal.Visibility != Visibility.Visible)
				{
					ChangeOrientationPanelsVisibility(pnlVertical, pnlHorizontal);
				}
			}
		}

		/// <summary>
		/// Saves the current UI state.
		/// </summary>
		private void SaveCurrentUIState()
		{
			// Only the orientation is stored here; the last group is saved whenever the group
			// selection changes.
			ServiceMain.UserSettings.FavoritesWindow_VerticalOrientation = pnlVertical.Visibility == Visibility.Visible;
		}

		/// <summary>
		/// Changes the orientation.
		/// </summary>
		/// <param name="pnlCurrentVisible">The PNL current visible.</param>
		/// <param name="pnlCurrentInvisible">The PNL current invisible.</param>
		private void ChangeOrientation(Grid pnlCurrentVisible, Grid pnlCurrentInvisible)
		{
			//Swap the current width and height for the new orientation
			double dOriginalNewHeight = ActualWidth;
			// Width and height trade places. For example, a 600 wide by 400 high window becomes
			// 400 wide by 600 high.
			double dOriginalNewWidth = ActualHeight;

			//To get a proper full size we calculate thanks to the old value from the other orientation
			//But if no valid height match, we could revert back to the newWidth
			double dNewHeight = dOriginalNewHeight;
			double dNewWidth = dOriginalNewWidth;

			// If the other orientation was used before, its size is restored. For example, after
			// going from 600x400 to 400x600, switching back gives Height = 400 and Width = 600
			// again, even if the window was resized to 500x700 in between.
			if (_dOldHeight > 0 && _dOldHeight != (dNewHeight))
			{
				Height = _dOldHeight;
			}
			else
			{
				Height = dNewHeight;
			}

			if (_dOldWidth > 0 && _dOldWidth != dNewWidth)
			{
				Width = _dOldWidth;
			}
			else
			{
				Width = dNewWidth;
			}

			//Save the original orientation
			_dOldHeight = dOriginalNewWidth;
			// The size just left is stored crosswise, so the next toggle compares it with the
			// swapped values of that moment.
			_dOldWidth = dOriginalNewHeight;

			// The size is changed before the panels move.
			ChangeOrientationPanelsVisibility(pnlCurrentVisible, pnlCurrentInvisible);
		}

		private void ChangeOrientationPanelsVisibility(Grid pnlCurrentVisible, Grid pnlCurrentInvisible)
		{
			//Step 1: Swap the controls 
			pnlCurrentVisible.Children.Remove(pnlGroups);
			// An element can have only one logical parent, so both panels must leave the old grid
			// before being inserted into the new one.
			pnlCurrentVisible.Children.Remove(pnlFavorites);
			pnlCurrentVisible.Visibility = Visibility.Collapsed;

			// Index 0 goes before the GridSplitter each grid already holds. pnlGroups keeps
			// Grid.Row 0 and Grid.Column 0, so it fills the first cell in either layout.
			pnlCurrentInvisible.Children.Insert(0, pnlGroups);
			// Once pnlGroups and the splitter are in place, the grid has two children, so index 2
			// is valid. pnlFavorites carries Grid.Row 2 and Grid.Column 2, which match the third
			// row or column of either grid.
			pnlCurrentInvisible.Children.Insert(2, pnlFavorites);
			pnlCurrentInvisible.Visibility = Visibility.Visible;

			//Step 2: Finally change the favorite control
			if (pnlCurrentInvisible == pnlHorizontal)
			{
				// The horizontal layout wraps favorites left to right; the vertical one stacks
				// them.
				lstFavorites.ItemsPanel = (ItemsPanelTemplate)FindResource("HorizontalList");
			}
			else
			{
				lstFavorites.ItemsPanel = (ItemsPanelTemplate)FindResource("VerticalList");
			}
		}

		/// <summary>
		/// Saves the current editable changes.
		/// </summary>
		private void CommitCurrentEditingChanges(IEditable objEditable, string sNewValue)
		{
			// The name is written only when IsEditable allows it, and editing mode is left only in
			// that case.
			if (!objEditable.IsEditable())
			{
				return ;
			}

			// The TextBox binding is OneWay, so the typed text reaches Name only through this
			// assignment.
			objEditable.Name = sNewValue;
			objEditable.IsEditing = false;
		}

		/// <summary>
		/// Restores the current editing changes.
		/// </summary>
		/// <param name="objEditable">The obj editable.</param>
		/// <returns>The previous value of the name</returns>
		private string CancelCurrentEditingChanges(IEditable objEditable)
		{
			// The name is read back unchanged, so the TextBox can be reset to the stored value.
			string sOldName = objEditable.Name;
			objEditable.IsEditing = false;
			return sOldName;
		}

		/// <summary>
		/// Changes the group.
		/// </summary>
		/// <param name="objSelected">The obj selected.</param>
		private void ChangeSelectedGroup(FavoriteGroupProxy objSelected)
		{
			FavoriteGroupProxy objCurrentSelected = (FavoriteGroupProxy)lstGroupFavorites.SelectedItem;

			// The group named "Typical" can always be removed, whatever its lock; any other group
			// can be removed only when IsLocked is false.
			if (objSelected.Name.Equals(CONST_S_TYPICAL, StringComparison.InvariantCultureIgnoreCase))
			{
				btnRemoveGroup.IsEnabled = true;
			}
			else
			{
				btnRemoveGroup.IsEnabled = objSelected.IsLocked == false;
			}

			// objCurrentSelected is read from the list's current SelectedItem, which is the group the
			// selection handler passed in.
			btnRemoveFavorite.IsEnabled = ((objCurrentSelected.Favorites != null) && (objCurrentSelected.Favorites.Count > 0));
			ChangeGroupChildren(objCurrentSelected);
			SaveDefaultSelection(objCurrentSelected);
		}

		/// <summary>
		/// Saves the default selection of the group
		/// </summary>
		/// <param name="objGroup"></param>
		private void SaveDefaultSelection(FavoriteGroupProxy objGroup)
		{
			// The selection is saved at once, on every group change, so it survives even if the
			// window does not close normally.
			ServiceMain.UserSettings.FavoritesWindow_LastGroupSelected = objGroup.Number;
			ServiceMain.UserSettings.Save();
		}

		/// <summary>
		/// Changes the group children.
		/// </summary>
		/// <param name="objSelected">The obj selected.</param>
		private void ChangeGroupChildren(FavoriteGroupProxy objSelected)
		{
			//Cancel current worker if any first
			CancelGroupFavoritesLoader();

			//Fast UI feedback
			Cursor = Cursors.Wait;
			lstFavorites.ItemsSource = null;	//This is a remarkable hack and important.
			//We need to force a UI update, without that the first time we click onto a non-cached items
			//the cursor won't change to HourGlass nor the UI will be cleared. This help to boost UI feedback
			lstFavorites.Background = (Brush)FindResource("bgLoadingFavorites");

			//Create new worker
			_objFavoritesLoaderWorker = new BackgroundWorker();
			// Cancellation is only requested with CancelAsync. DoWork never checks
			// CancellationPending, so an earlier run still completes; its completion is dropped
			// once this newer worker has replaced it.
			_objFavoritesLoaderWorker.WorkerSupportsCancellation = true;
			_objFavoritesLoaderWorker.DoWork += new DoWorkEventHandler(_objFavoritesLoaderWorker_DoWork);
			_objFavoritesLoaderWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_objFavoritesLoaderWorker_RunWorkerCompleted);
			// The group proxy is the worker argument and comes back as e.Result.
			_objFavoritesLoaderWorker.RunWorkerAsync(objSelected);
		}

		/// <summary>
		/// Cancels the group children loader.
		/// </summary>
		private void CancelGroupFavoritesLoader()
		{
			if (_objFavoritesLoaderWorker != null)
			{
				try
				{
					// CancelAsync only sets a flag. Any exception it raises is ignored, so that a
					// new load can always start.
					_objFavoritesLoaderWorker.CancelAsync();
				}
				catch
				{
				}
			}
		}
		
		/// <summary>
		/// Loads the group children.
		/// </summary>
		/// <param name="objSelected">The obj selected.</param>
		private void LoadGroupChildren(FavoriteGroupProxy objSelected)
		{
			// A null Favorites means the group has not been loaded yet, so loaded groups are not
			// read again.
			if (objSelected.Favorites == null)
			{
				objSelected.LoadFavorites();
			}
		}

		/// <summary>
		/// Actually process the group children change
		/// </summary>
		/// <param name="objSelected"></param>
		private void DoChangeGroupChildren(FavoriteGroupProxy objSelected)
		{
			//Fast UI feedback
			_objFavoritesLoaderWorker = null;
			lstFavorites.Background = (Brush)FindResource("bgFavorites");
			Cursor = Cursors.Arrow;

			if (objSelected != null)
			{
				// A null group leaves the favorites list empty.
				lstFavorites.ItemsSource = objSelected.Favorites;
			}
			else
			{
				lstFavorites.ItemsSource = null;
			}
		}

		/// <summary>
		/// Starts the editing current group.
		/// </summary>
		private void StartEditingCurrentGroup()
		{
			if (lstGroupFavorites.SelectedIndex > -1)
			{
				FavoriteGroupProxy objSelected = (FavoriteGroupProxy)lstGroupFavorites.SelectedItem;

				// Locked groups cannot be renamed.
				if (objSelected.IsLocked)
				{
					return;
				}
				
				objSelected.IsEditing = true;
			}
		}

		/// <summary>
		/// Creates the new group.
		/// </summary>
		private void CreateNewGroup()
		{
			//Create the group on the fly
			PELRIMEXFavoriteGroup objGroup = ServiceFavorite.SaveNewGroup(Guid.NewGuid().ToString(), Properties.Resources.FavoriteGroup_NewProjectItem_DefaultName, false);

			//Hook it to the UI
			FavoriteGroupProxy objGroupProxy = new FavoriteGroupProxy(objGroup);
			_lstGroups.Add(objGroupProxy);
		}

		/// <summary>
		/// Removes the selected group.
		/// </summary>
		private void RemoveSelectedGroup()
		{
			int iNewIdx = -1;

			//Obtain the selected item
			FavoriteGroupProxy objGroupProxy = (FavoriteGroupProxy)lstGroupFavorites.SelectedItem;

			if (objGroupProxy == null)
			{
				return;
			}

			// The confirmation defaults to No, so pressing Enter does not delete.
			MessageBoxResult result = MessageBox.Show(this, string.Format(Properties.Resources.DialogFavorites_RemoveGroup_GroupNotEmpty_Message, objGroupProxy.Name),
					Properties.Resources.DialogFavorites_RemoveGroup_GroupNotEmpty_Title,
					MessageBoxButton.YesNo,
					MessageBoxImage.Question, MessageBoxResult.No);

			if (result != MessageBoxResult.Yes)
			{
				return;
			}

			//Start the removal
			PELRIMEXFavoriteGroup objGroup = objGroupProxy.GetGroup();

			//Remove first each favorite linked to this group
			//Note that we dont remove only the link, we remove the target favorite as well.
			List<IIDSFavorite> lstFavorites = new List<IIDSFavorite>(objGroup.Favorites);

			foreach (IIDSFavorite objFavorite in lstFavorites)
			{
				ServiceFavorite.Remove(objFavorite);
			}

			//Remove the group now
			ServiceFavorite.Remove(objGroup);

			//Finally update the UI
			iNewIdx = _lstGroups.IndexOf(objGroupProxy);
			_lstGroups.RemoveAt(iNewIdx);

			//Select the correct index
			if (iNewIdx > _lstGroups.Count - 1)
			{
				// The selection stays at the same position, or moves to the new last group. For
				// example, removing index 2 out of 3 groups selects index 1.
				iNewIdx = _lstGroups.Count - 1;
			}

			if (_lstGroups.Count > 0)
			{
				// With no groups left, nothing is selected.
				lstGroupFavorites.SelectedIndex = iNewIdx;
			}
		}

		/// <summary>
		/// Changes the selected favorite.
		/// </summary>
		/// <param name="objNewSelectedFavorite">The new selected favorite.</param>
		private void ChangeSelectedFavorite(FavoriteProxy objNewSelectedFavorite)
		{
			FavoriteProxy objCurrentValue = _objSelectedFavorite;
			_objSelectedFavorite = objNewSelectedFavorite;
			
			btnRemoveFavorite.IsEnabled = _objSelectedFavorite != null;

			if (objCurrentValue != null)
			{
				// Editing is cancelled on both the previous and the new favorite, so changing
				// selection never keeps a rename open.
				CancelCurrentEditingChanges(objCurrentValue);
			}

			if (_objSelectedFavorite != null)
			{
				CancelCurrentEditingChanges(_objSelectedFavorite);
			}
		}

		/// <summary>
		/// Starts the editing current favorite.
		/// </summary>
		private void StartEditingCurrentFavorite()
		{
			if (_objSelectedFavorite.IsEditable())
			{
				_objSelectedFavorite.IsEditing = true;
			}
		}

		/// <summary>
		/// Favorites insertion requested
		/// </summary>
		private void FavoriteInsertionRequested()
		{
			if (lstFavorites.SelectedIndex > -1)
			{
				// Setting DialogResult closes a modal dialog; the caller then reads
				// SelectedFavorite.
				DialogResult = true;
			}
		}

		/// <summary>
		/// Removes the selected favorites.
		/// </summary>
		private void RemoveSelectedFavorites()
		{
			//Confirm with user first
			if (MessageBox.Show(Properties.Resources.msgFavoritesConfirmRemoval, Properties.Resources.msgFavoritesConfirmRemovalTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.No)
			{
				return;
			}

			int iNewIndex = -1;

			//Process now
			//Get the data source first
			IList<FavoriteProxy> lstFavorites = (IList<FavoriteProxy>)this.lstFavorites.ItemsSource;

			// SelectedItems is copied first, because removing items from the source changes the
			// live selection during the loop.
			ArrayList lstSelected = new ArrayList(this.lstFavorites.SelectedItems);

			foreach (FavoriteProxy objFavoriteProxy in lstSelected)
			{
				IIDSFavorite objFav = objFavoriteProxy.GetSourceFavorite();

				//Remove the favorite entry from the data layer
				ServiceFavorite.Remove(objFav);

				//Then from the UI
				iNewIndex = lstFavorites.IndexOf(objFavoriteProxy);
				lstFavorites.RemoveAt(iNewIndex);
			}

			//Select the new favorite
			if (iNewIndex > lstFavorites.Count - 1)
			{
				iNewIndex = lstFavorites.Count - 1;
			}

			//Select the correct value now
			if (lstFavorites.Count > 0)
			{
				// The selection moves to the same position, or to the new last favorite. For
				// example, removing the last of 4 favorites selects index 2.
				this.lstFavorites.SelectedIndex = iNewIndex;
			}

			btnRemoveFavorite.IsEnabled = lstFavorites.Count > 0;
		}

		/// <summary>
		/// Copies the selected favorite to the target group.
		/// </summary>
		/// <param name="objGroupProxy">The obj group proxy.</param>
		private void CopyFavoriteToGroup(FavoriteGroupProxy objGroupProxy, FavoriteProxy objFavProxy)
		{
			// A favorite already linked to the target group is not copied again, but the target
			// group is still selected.
			if (ServiceFavorite.IsLinkedToGroup(objFavProxy.ObjectNumber, objGroupProxy.Number) == false)
			{
				//Copy from group to group
				IIDSFavorite objNewLink = objFavProxy.GetSourceFavorite().Copy(objGroupProxy.GetGroup());
				
				//Save new entry
				ServiceFavorite.SaveFavorite(objNewLink);

				//Update UI
				if (objGroupProxy.Favorites == null)
				{
					// An unloaded group gets the new link when it loads from the store, so it is
					// not added to its list here.
					objGroupProxy.LoadFavorites();
				}
				else
				{
					objGroupProxy.AddFavorite(objNewLink);
				}
			}
			
			lstGroupFavorites.SelectedIndex = _lstGroups.IndexOf(objGroupProxy);
		}

		/// <summary>
		/// Moves the selected favorite to the target group.
		/// </summary>
		/// <param name="objGroupProxy">The obj group proxy.</param>
		/// <param name="objFavProxy">The obj fav proxy.</param>
		private void MoveFavoriteToGroup(FavoriteGroupProxy objGroupProxy, FavoriteProxy objFavProxy)
		{
			// If the favorite is already linked to the target, nothing is removed from the source
			// group.
			if (ServiceFavorite.IsLinkedToGroup(objFavProxy.ObjectNumber, objGroupProxy.Number) == false)
			{
				//Copy from group to group
				IIDSFavorite objNewLink = objFavProxy.GetSourceFavorite().Copy(objGroupProxy.GetGroup());
				
				//Save new entry
				ServiceFavorite.SaveFavorite(objNewLink);

				//Update UI
				if (objGroupProxy.Favorites != null)
				{
					objGroupProxy.AddFavorite(objNewLink);
				}

				//Remove current group favorite
				IList<FavoriteProxy> lstFavorites = (IList<FavoriteProxy>)this.lstFavorites.ItemsSource;

				//Remove the favorite entry from the data layer
				ServiceFavorite.Remove(objFavProxy.GetSourceFavorite());

				//Then from the UI
				lstFavorites.Remove(objFavProxy);

				//Select the new favorite group
				lstGroupFavorites.SelectedIndex = _lstGroups.IndexOf(objGroupProxy);
				
				//Select the correct value now
				this.lstFavorites.SelectedIndex = this.lstFavorites.Items.Count - 1;
			}
			
			//Again, because we have well an optimize array we need to load
			//the proxy information since it was removed already
			if (objGroupProxy.Favorites == null)
			{
				objGroupProxy.LoadFavorites();
			}
		}
		#endregion
		
		#region Event Handlers
		/// <summary>
		/// Handles the Click event of the ChangeOrientation_Click control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void ChangeOrientation_Click(object sender, RoutedEventArgs e)
		{
			Grid pnlCurrentVisible = pnlVertical;
			Grid pnlCurrentInvisible = pnlHorizontal;

			// A collapsed vertical panel means the horizontal layout is showing, which is the XAML
			// default.
			if (pnlVertical.Visibility == Visibility.Collapsed)
			{
				pnlCurrentVisible = pnlHorizontal;
				pnlCurrentInvisible = pnlVertical;
			}

			ChangeOrientation(pnlCurrentVisible, pnlCurrentInvisible);
		}
		#endregion

		#region List Groups
		/// <summary>
		/// Handles the SelectionChanged event of the lstGroupFavorites control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void lstGroupFavorites_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Changes that leave no group selected, such as during a reload, do not start a load.
			if (lstGroupFavorites.SelectedIndex > -1)
			{
				ChangeSelectedGroup((FavoriteGroupProxy)lstGroupFavorites.SelectedItem);
			}
		}

		/// <summary>
		/// Handles the MouseDoubleClick event of the lstGroupFavorites control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void lstGroupFavorites_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{	
			StartEditingCurrentGroup();
		}

		/// <summary>
		/// Process the control key presses to save/cancel changes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lstGroupFavorites_EditableText_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				TextBox objTxt = (TextBox)sender;
				// Return writes the typed text into Name.
				CommitCurrentEditingChanges((FavoriteGroupProxy)objTxt.DataContext, objTxt.Text);
			}
			else if (e.Key == Key.Escape)
			{
				TextBox objTxt = (TextBox)sender;
				// Escape puts the stored name back in the TextBox.
				objTxt.Text = CancelCurrentEditingChanges((FavoriteGroupProxy)objTxt.DataContext);
			}
		}

		/// <summary>
		/// Editable changed of visibility
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lstGroupFavorites_EditableText_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			TextBox objTxt = (TextBox)sender;

			// The TextBox collapses when IsEditing turns false, and the TextBox is reset so a
			// later edit starts from the stored name. When it appears, the text is selected for
			// immediate typing.
			if (objTxt.Visibility == Visibility.Collapsed)
			{
				objTxt.Text = CancelCurrentEditingChanges((FavoriteGroupProxy)objTxt.DataContext);
			}
			else
			{
				objTxt.Focus();
				objTxt.SelectAll();
			}
		}

		/// <summary>
		/// Handles the DoWork event of the _objFavoritesLoaderWorker control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
		private void _objFavoritesLoaderWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			FavoriteGroupProxy objSelected = (FavoriteGroupProxy)e.Argument;
			if (objSelected != null)
			{
				// Loading runs on the UI thread through the dispatcher, since the proxy's
				// collections are bound to controls. The worker thread only makes the switch and
				// waits for it.
				if (Dispatcher.CheckAccess())
				{
					LoadGroupChildren(objSelected);
				}
				else
				{
					Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new VoidDelegate(delegate()
					{
						LoadGroupChildren(objSelected);
					}));
				}
			}
			// The proxy is returned even when it is null, so completion always restores the cursor
			// and background.
			e.Result = objSelected;
		}

		/// <summary>
		/// Handles the RunWorkerCompleted event of the _objFavoritesLoaderWorker control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
		private void _objFavoritesLoaderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// A worker replaced by a later group's worker leaves the list to that worker.
			if (sender != _objFavoritesLoaderWorker)
			{
				return;
			}
			// RunWorkerCompleted is normally raised on the UI thread that started the worker; the
			// check covers any other case.
			if (Dispatcher.CheckAccess())
			{
				DoChangeGroupChildren((FavoriteGroupProxy)e.Result);
			}
			else
			{
				Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new VoidDelegate(delegate()
				{
					DoChangeGroupChildren((FavoriteGroupProxy)e.Result);
				}));
			}
		}
    	
		/// <summary>
		/// Handles the Click event of the btnAddGroup control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void AddGroup_Click(object sender, RoutedEventArgs e)
		{
			CreateNewGroup();
		}

		/// <summary>
		/// Handles the Click event of the btnRemoveGroup control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void RemoveGroup_Click(object sender, RoutedEventArgs e)
		{
			RemoveSelectedGroup();
		}

		/// <summary>
		/// Handles the Click event of the btnRefreshGroup control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void RefreshGroup_Click(object sender, RoutedEventArgs e)
		{
			ReloadFavoritesSources(false);
		}

		private void lstGroupFavorites_DragEnter(object sender, DragEventArgs e)
		{
			// Holding Ctrl copies the favorite; otherwise it is moved.
			if ((e.KeyStates & DragDropKeyStates.ControlKey) > 0)
			{
				e.Effects = DragDropEffects.Copy;
			}
			else
			{
				e.Effects = DragDropEffects.Move;
			}

			ListBoxItem objItem = ControlHelper.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);

			// A drop is refused unless the pointer is over a group item and the data carries the
			// "Favorite" format.
			if (objItem == null || e.Data.GetDataPresent("Favorite") == false)
			{
				e.Effects = DragDropEffects.None;
			}
		}

		private void lstGroupFavorites_Drop(object sender, DragEventArgs e)
		{
			// The effect is worked out again from the keys at drop time, so releasing or pressing
			// Ctrl mid-drag decides the operation.
			if ((e.KeyStates & DragDropKeyStates.ControlKey) > 0)
			{
				e.Effects = DragDropEffects.Copy;
			}
			else
			{
				e.Effects = DragDropEffects.Move;
			}

			ListBoxItem objItem = ControlHelper.FindAncestor<ListBoxItem>(e.OriginalSource as DependencyObject);
			object objData = e.Data.GetData("Favorite");

			if (objItem != null && (objData is FavoriteProxy))
			{
				//Verify it's a move or a copy operation
				FavoriteProxy objFavProxy = (FavoriteProxy)objData;
				// The ListBoxItem under the pointer is turned back into its group proxy.
				FavoriteGroupProxy objGroupProxy = (FavoriteGroupProxy)lstGroupFavorites.ItemContainerGenerator.ItemFromContainer(objItem);

				if (e.Effects == DragDropEffects.Move)
				{
					MoveFavoriteToGroup(objGroupProxy, objFavProxy);
				}
				else if (e.Effects == DragDropEffects.Copy)
				{
					CopyFavoriteToGroup(objGroupProxy, objFavProxy);	
				}
			}
		}
		#endregion
		
		#region List Favorites

		/// <summary>
		/// Handles the OnFavoritesSourceChangedOutsideSystem event of the FavoritesLibrary control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void FavoritesLibrary_OnFavoritesSourceChangedOutsideSystem(object sender, EventArgs e)
		{
			// Changes made to the store outside this window trigger a cached reload that tries to
			// keep the current selection.
			ReloadFavoritesSources();
		}

		/// <summary>
		/// Handles the SelectionChanged event of the lstFavorites control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void lstFavorites_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// A selection change that leaves nothing selected keeps the previously tracked
			// favorite.
			if (lstFavorites.SelectedIndex < 0)
			{
				return;
			}

			ChangeSelectedFavorite((FavoriteProxy)lstFavorites.SelectedItem);
		}

		/// <summary>
		/// Handles the PreviewMouseDown event of the lstFavoritesItemTextBlock control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void lstFavoritesItemTextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// A double click on the name of a selected favorite starts a rename. Marking it
			// handled stops further routing of that mouse-down.
			if (e.ClickCount > 1 && _objSelectedFavorite != null)
			{
				StartEditingCurrentFavorite();
				e.Handled = true;
			}
		}

		/// <summary>
		/// Handles the KeyUp event of the lstFavoritesItemTextBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
		private void lstFavoritesItemTextBox_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				TextBox objTxt = (TextBox)sender;
				// Return writes the typed text into Name.
				CommitCurrentEditingChanges((FavoriteProxy)objTxt.DataContext, objTxt.Text);
			}
			else if (e.Key == Key.Escape)
			{
				TextBox objTxt = (TextBox)sender;
				objTxt.Text = CancelCurrentEditingChanges((FavoriteProxy)objTxt.DataContext);
			}
		}

		/// <summary>
		/// Handles the IsVisibleChanged event of the lstFavoritesItemTextBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private void lstFavoritesItemTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			TextBox objTxt = (TextBox)sender;

			if (objTxt.Visibility == Visibility.Collapsed)
			{
				//Force a refresh as well
				objTxt.Text = ((FavoriteProxy)objTxt.DataContext).Name;
				// When the TextBox collapses, its text is set back to the stored name.
				objTxt.Text = CancelCurrentEditingChanges((FavoriteProxy)objTxt.DataContext);
			}
			else
			{
				objTxt.Focus();
				objTxt.SelectAll();
			}
		}

		/// <summary>
		/// Handles the MouseDoubleClick event of the lstFavorites control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		private void lstFavorites_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			FavoriteInsertionRequested();
		}
		#endregion
        
		#region List Favorites Buttons
		/// <summary>
		/// Handles the Click event of the btnRemoveFavorite control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void RemoveFavorite_Click(object sender, RoutedEventArgs e)
		{
			// Without a selection the button does nothing and no confirmation is shown.
			if (lstFavorites.SelectedIndex < 0)
			{
				return;
			}

			RemoveSelectedFavorites();
		}

		/// <summary>
		/// Process the delete key press to remove a range of current selected favorites
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void lstFavorites_KeyUp(object sender, KeyEventArgs e)
		{
			// Delete removes every selected favorite, since the list allows extended selection.
			if (e.Key == Key.Delete && lstFavorites.SelectedItems.Count > 0)
			{
				RemoveSelectedFavorites();
			}
		}
		#endregion
	}
}
