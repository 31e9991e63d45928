/*
 * A dialog for browsing local typical groups and their typicals, managing them, and picking one to
 * insert. Choosing a typical first checks its product libraries, then closes the window with
 * DialogResult true. Group and typical data come from ServiceTypical. _lstCheckedTypicals is kept
 * in step by ModelTypical_PropertyChanged, which ReloadTypicalGroups hooks onto each loaded
 * typical and DoDropPackage hooks onto each copy. The layout switches between a horizontal and a
 * vertical grid by moving the same two panels between them. Orientation and splitter sizes are
 * stored as properties of the attached DialogAutoPositioner, which StartupInterface reads on
 * Loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Interop;
using System.ComponentModel;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;

using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utils;
using PELRIMEX.Warehouse.Client;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Interaction logic for WindowTypicals.xaml
	/// </summary>
	public partial class WindowTypicals : Window, INotifyPropertyChanged
	{
		#region Private members

		/// <summary>
		/// Property keys in the positioner's current position: StartupInterface reads them, while
		/// ChangeOrientation and GridSplitter_DragCompleted write them.
		/// </summary>
		private const string CONST_S_HORIZONTAL_COL_WIDTH = "TypicalsHorizontalColWidth";
		private const string CONST_S_VERTICAL_COL_HEIGHT = "TypicalsVerticalColHeight";
		private const string CONST_S_ORIENTATION_HORIZONTAL = "TypicalHorizontalOrientation";

		private DialogAutoPositioner _objDialogPosition = null;
		/// <summary>
		/// Window size recorded just before the last orientation swap; -1 means no swap has
		/// happened yet.
		/// </summary>
		private double _dOldHeight = -1, _dOldWidth = -1;
		private bool _bIsInManagerState = false;
		/// <summary>
		/// Press point relative to the list that raised the event; lstTypicals_MouseMove measures
		/// drag distance from it.
		/// </summary>
		private Point _objLastMouseDown = new Point();
		/// <summary>
		/// Set by btnInfoTypical_Click and cleared by btnLessInfo_Click; while true, a double-click
		/// on the typicals list inserts nothing.
		/// </summary>
		private bool _bPopUpIsOpen = false;
		private ObservableCollection<ModelLocalTypicalGroup> _lstTypicalGroups = null;
		/// <summary>
		/// Checked typicals from any loaded group, not only the selected one, because the handler
		/// is attached across all groups.
		/// </summary>
		private List<ModelLocalTypical> _lstCheckedTypicals = null;

		#endregion

		#region Constructor

		public WindowTypicals()
		{
			// StartupInterface reads stored layout properties through this positioner, so it must
			// exist before the Loaded event runs.
			_objDialogPosition = DialogAutoPositioner.AttachPositionerToWindow(this, ServiceMain.UserSettings);

			InitializeComponent();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Raises a change only when the value really differs; lstTypicals_MouseDoubleClick refuses
		/// to insert while this is true.
		/// </summary>
		public bool IsInManagerState
		{
			get { return _bIsInManagerState; }

			set
			{
				if (_bIsInManagerState == value)
					return;

				_bIsInManagerState = value;
				FirePropertyChanged("IsInManagerState");
			}
		}

		public bool IsPopUpOpen
		{
			get { return _bPopUpIsOpen; }
			set { _bPopUpIsOpen = value; }
		}

		public ObservableCollection<ModelLocalTypicalGroup> TypicalGroups
		{
			get
			{
				return _lstTypicalGroups;
			}
		}

		/// <summary>
		/// Null when nothing is selected; most group and typical actions return early in that case.
		/// </summary>
		public ModelLocalTypicalGroup SelectedGroup
		{
			get
			{
				return lstTypicalGroups.SelectedItem as ModelLocalTypicalGroup;
			}
		}

		public ModelLocalTypical SelectedTypical
		{
			get
			{
				return lstTypicals.SelectedItem as ModelLocalTypical;
			}
		}

		/// <summary>
		/// Creates the list on first read, so a binding evaluated before ReloadTypicalGroups gets 0
		/// instead of failing.
		/// </summary>
		public int CheckedTypicalsCount
		{
			get
			{
				if (_lstCheckedTypicals == null)
					_lstCheckedTypicals = new List<ModelLocalTypical>();

				return _lstCheckedTypicals.Count();
			}
		}

		#endregion

		#region Window Logic

		private void StartupInterface()
		{
			// Groups must be loaded before the stored group can be matched and selected below.
			ReloadTypicalGroups();

			var bIsHorizontal = true;
			var sProperty = _objDialogPosition.CurrentPosition.GetProperty(CONST_S_ORIENTATION_HORIZONTAL);
			// Only a stored value that parses as false switches to vertical; a missing or
			// unreadable value keeps the horizontal layout. Calling
			// ChangeOrientationPanelsVisibility directly swaps the panels without transposing the
			// window size or rewriting the stored value.
			if (bool.TryParse(sProperty, out bIsHorizontal) && !bIsHorizontal)
				this.ChangeOrientationPanelsVisibility(pnlHorizontal, pnlVertical);

			double dDefaultCol = 0;
			sProperty = _objDialogPosition.CurrentPosition.GetProperty(CONST_S_HORIZONTAL_COL_WIDTH);
			// A failed parse leaves 0, which the check below ignores; a stored "240" sets the
			// column to 240 pixels.
			double.TryParse(sProperty, out dDefaultCol);
			if (dDefaultCol > 0)
				colHorizontal.Width = new GridLength(dDefaultCol);

			sProperty = _objDialogPosition.CurrentPosition.GetProperty(CONST_S_VERTICAL_COL_HEIGHT);
			dDefaultCol = 0;
			double.TryParse(sProperty, out dDefaultCol);
			if (dDefaultCol > 0)
				colVertical.Height = new GridLength(dDefaultCol);

			var sLastSelectedGroup = ServiceRegistryCommon.GetLastSelectedTypicalGroup();
			if (!string.IsNullOrEmpty(sLastSelectedGroup))
			{
				// Groups are matched by Number, ignoring case; an unknown or empty stored value
				// falls back to the first group.
				var lstGroups = TypicalGroups.Where(objGroup => objGroup.Number.Equals(sLastSelectedGroup, StringComparison.InvariantCultureIgnoreCase));
				if (lstGroups.Count() == 0)
					this.lstTypicalGroups.SelectedIndex = 0;
				else
					this.lstTypicalGroups.SelectedValue = lstGroups.First();
			}
			else
			{
				// Select first item
				this.lstTypicalGroups.SelectedIndex = 0;
			}

			// Give the focus to the list of groups
			lstTypicalGroups.Focus();
		}

		// Switch between Vertical and Horizontal panels
		private void ChangeOrientation()
		{
			// This is the orientation before the switch, so the stored value is its negation: the
			// new orientation.
			var bIsHorizontal = this.pnlHorizontal.Visibility == Visibility.Visible;
			var pnlCurrentVisible = bIsHorizontal ? this.pnlHorizontal : this.pnlVertical;
			var pnlCurrentInvisible = bIsHorizontal ? this.pnlVertical : this.pnlHorizontal;

			ChangeOrientation(pnlCurrentVisible, pnlCurrentInvisible);

			_objDialogPosition.CurrentPosition.SetProperty(CONST_S_ORIENTATION_HORIZONTAL, !bIsHorizontal);

			// Switching to vertical sets a 400x400 minimum; switching to horizontal sets 550x250.
			if (bIsHorizontal)
			{
				MinWidth = 400;
				MinHeight = 400;
			}
			else
			{
				MinWidth = 550;
				MinHeight = 250;
			}
		}

		/// <summary>
		/// Transposes the window, or goes back to the size it had before the previous swap. First
		/// swap of an 800x500 window: no old size yet, so it becomes 500 wide and 800 tall, and
		/// 800x500 is recorded. If the user resizes it to 600x900, the next swap computes new
		/// values of 900 wide and 600 tall. Those differ from the recorded 800x500, so the window
		/// returns to 800x500.
		/// </summary>
		private void ChangeOrientation(Grid pnlCurrentVisible, Grid pnlCurrentInvisible)
		{
			var dWidthCurrent = this.ActualWidth;
			var dHeightCurrent = this.ActualHeight;
			var dHeightNew = dWidthCurrent;
			var dWidthNew = dHeightCurrent;

			if (_dOldHeight > 0 && _dOldHeight != dHeightNew)
				this.Height = _dOldHeight;
			else
				this.Height = dHeightNew;

			if (_dOldWidth > 0 && _dOldWidth != dWidthNew)
				this.Width = _dOldWidth;
			else
				this.Width = dWidthNew;

			_dOldHeight = dHeightCurrent;
			_dOldWidth = dWidthCurrent;

			// Panels move only after the size change; the passed grid is the one currently shown.
			this.ChangeOrientationPanelsVisibility(pnlCurrentVisible, pnlCurrentInvisible);
		}

		/// <summary>
		/// A WPF element can have only one parent, so both panels are removed from the shown grid
		/// before being inserted into the hidden one. Insert(2) requires the target grid to already
		/// hold at least one other child, which then sits between the two panels.
		/// </summary>
		private void ChangeOrientationPanelsVisibility(Grid pnlCurrentVisible, Grid pnlCurrentInvisible)
		{
			pnlCurrentVisible.Children.Remove(pnlGroups);
			pnlCurrentVisible.Children.Remove(pnlTypicals);
			pnlCurrentVisible.Visibility = Visibility.Collapsed;

			pnlCurrentInvisible.Children.Insert(0, pnlGroups);
			pnlCurrentInvisible.Children.Insert(2, pnlTypicals);
			pnlCurrentInvisible.Visibility = Visibility.Visible;

			// The typicals list takes the items panel template that matches the new layout, looked
			// up by resource key.
			if (pnlCurrentInvisible == pnlHorizontal)
			{
				this.lstTypicals.ItemsPanel = (System.Windows.Controls.ItemsPanelTemplate)this.FindResource("HorizontalList");
			}
			else
			{
				this.lstTypicals.ItemsPanel = (System.Windows.Controls.ItemsPanelTemplate)this.FindResource("VerticalList");
			}
		}

		// Switch between normal and mmanager mode
		private void SetManagerInterface()
		{
			this.IsInManagerState = !IsInManagerState;
		}

		private void ReloadTypicalGroups()
		{
			// Detaches the handler from the typicals being discarded, so they can no longer change
			// the new checked list.
			if (_lstTypicalGroups != null)
				TypicalGroups.ToList().ForEach(objGroup =>
				{
					objGroup.Typicals.Cast<ModelLocalTypical>().ToList().ForEach(objTypical =>
					{
						objTypical.PropertyChanged -= new PropertyChangedEventHandler(ModelTypical_PropertyChanged);
					});
				});

			// Both lists are rebuilt, so any check marks held in the old checked list are dropped.
			_lstTypicalGroups = new ObservableCollection<ModelLocalTypicalGroup>(ServiceTypical.GetLocalTypicalGroups());
			_lstCheckedTypicals = new List<ModelLocalTypical>();

			TypicalGroups.ToList().ForEach(objGroup =>
			{
				objGroup.Typicals.Cast<ModelLocalTypical>().ToList().ForEach(objTypical =>
				{
					objTypical.PropertyChanged += new PropertyChangedEventHandler(ModelTypical_PropertyChanged);
				});
			});

			// TypicalGroups has no setter, so bindings learn about the new collection instance
			// only through these notifications.
			FirePropertyChanged("TypicalGroups");
			FirePropertyChanged("CheckedTypicalsCount");
		}

		// Add a new Typical group
		private void AddNewTypicalGroup()
		{
			// Add new group
			var objNewGroup = ServiceTypical.CreateNewLocalTypicalGroup(Properties.Resources.DialogTypicals_TypicalGroupDefaultName);
			// When the service returns no group, nothing is added or selected.
			if (objNewGroup == null)
				return;

			TypicalGroups.Add(objNewGroup);
			lstTypicalGroups.SelectedValue = objNewGroup;
			// Puts the new group straight into rename mode once it is selected.
			objNewGroup.IsEditing = true;
		}

		// Edit selected group name
		private void EditSelectedGroup()
		{
			if (SelectedGroup == null)
				return;

			this.SelectedGroup.IsEditing = true;

			// Finds the text box inside the selected group's generated item container and gives it
			// focus, so typing renames the group.
			var item = lstTypicalGroups.ItemContainerGenerator.ContainerFromItem(SelectedGroup) as ListBoxItem;
			var objTextBox = ControlHelper.FindVisualChild<TextBox>(item);
			objTextBox.Focus();
		}

		private void RemoveSelectedGroup()
		{
			if (SelectedGroup == null)
				return;

			// Removal happens only after an explicit Yes.
			if (MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_ConfirmTypicalGroupRemoval, SelectedGroup.Name), Properties.Resources.DialogTypicals_ConfirmTypicalGroupRemovalTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				return;

			// Removed from storage first, then from the bound collection, which updates the list.
			ServiceTypical.RemoveLocalTypicalGroup(SelectedGroup);

			TypicalGroups.Remove(SelectedGroup);
		}

		private void RefreshAllLocalTypicalGroup()
		{
			// Reloads each group's typicals in place without rebuilding the group collection.
			foreach (var objTypicalGroup in TypicalGroups)
				objTypicalGroup.ReloadTypicals(false);
		}

		private void RemoveCheckedTypical()
		{
			if (SelectedGroup == null)
				return;

			// Only checked typicals of the selected group are removed, even if _lstCheckedTypicals
			// also holds typicals from other groups.
			var lstTypicals = SelectedGroup.Typicals.Cast<ModelLocalTypical>().Where(objTypical=>objTypical.IsChecked).ToList();

			// With nothing checked, an information box is shown and nothing is removed.
			if (lstTypicals.Count() == 0)
			{
				MessageBox.Show(Properties.Resources.DialogTypicals_CheckTypicalsForRemoval, Properties.Resources.DialogTypicals_CheckTypicalsForRemovalTitle, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			if (MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_ConfirmTypicalGroupRemoval, SelectedGroup.Name), Properties.Resources.DialogTypicals_ConfirmTypicalGroupRemovalTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				return;

			for (int iIndex = lstTypicals.Count() - 1; iIndex >= 0; iIndex--)
			{
				var objTypical = lstTypicals[iIndex];
				// Unchecking first makes ModelTypical_PropertyChanged drop the typical from
				// _lstCheckedTypicals and refresh the count before the service removes it.
				objTypical.IsChecked = false;
				ServiceTypical.RemoveLocalTypical(objTypical);
			}

			// The group reloads afterwards, so the removed typicals leave the list.
			SelectedGroup.ReloadTypicals();
		}

		private void ModelTypical_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsChecked changes matter; the name is compared ignoring case.
			if(e.PropertyName.Equals("IsChecked", StringComparison.InvariantCultureIgnoreCase))
			{
				var objTypical = sender as ModelLocalTypical;

				if (objTypical.IsChecked)
				{
					// Add the item to the checked list
					if (!_lstCheckedTypicals.Contains(objTypical))
						_lstCheckedTypicals.Add(objTypical);
				}
				else
				{
					// Remove the item from the list
					if (_lstCheckedTypicals.Contains(objTypical))
						_lstCheckedTypicals.Remove(objTypical);
				}

				FirePropertyChanged("CheckedTypicalsCount");
			}
		}

		/// <summary>
		/// Requires SelectedTypical to be set; each caller checks or assigns it first.
		/// </summary>
		private void InsertTypical()
		{
			// Collects each distinct library referenced by the typical's products, so the
			// missing-libraries dialog checks every library once.
			var lstLibraries = new List<PELRIMEX.IO.File.Data.PELRIMEXLibrary>();
			foreach (PELRIMEX.IO.File.Data.PELRIMEXProduct objProduct in this.SelectedTypical.Items)
				if (!lstLibraries.Contains(objProduct.Library))
					lstLibraries.Add(objProduct.Library);

			var objLibrariesDlg = new WindowTypicalMissingLibraries();
			objLibrariesDlg.FillLibraryInfo(lstLibraries);
			objLibrariesDlg.Owner = this;

			// Only show missing libraries dialog, if you found problem
			if (objLibrariesDlg.HasProblem)
			{
				// The dialog opens only when it reports a problem; anything other than a true
				// result cancels the insert.
				if (!(bool)objLibrariesDlg.ShowDialog())
					return;
			}

			// Setting DialogResult also closes a modal dialog; Close is then called explicitly.
			this.DialogResult = true;
			this.Close();
		}

		/// <summary>
		/// Walks up the visual tree from the element under the drop point to the first
		/// ContentPresenter whose content is a group.
		/// </summary>
		private ModelLocalTypicalGroup GetTypicalGroupTarget(Point objDropPoint)
		{
			var objTarget = null as ModelLocalTypicalGroup;

			var objHit = lstTypicalGroups.InputHitTest(objDropPoint) as DependencyObject;
			do
			{
				if (objHit is ContentPresenter)
				{
					objTarget = (objHit as ContentPresenter).Content as ModelLocalTypicalGroup;
					if (objTarget != null) break;
				}
				objHit = VisualTreeHelper.GetParent(objHit);
			} while (objHit != null);

			// A drop that lands on no group item goes to the selected group, or to the first group
			// if none is selected.
			if (objTarget == null)
			{
				if (lstTypicalGroups.SelectedItem == null)
					objTarget = lstTypicalGroups.Items[0] as ModelLocalTypicalGroup;
				else
					objTarget = lstTypicalGroups.SelectedItem as ModelLocalTypicalGroup;
			}

			return objTarget;
		}

		private void DoDropPackage(ModelLocalTypical objTypical, ModelLocalTypicalGroup objDropTarget, bool bCreateCopy)
		{
			// Ctrl-drag copies the typical through the service and hooks the copy so its check
			// state is tracked; a plain drag just reassigns its Group.
			if (bCreateCopy)
			{
				var objCopy = ServiceTypical.CreateNewLocalTypical(objDropTarget, objTypical);
				objCopy.PropertyChanged += new PropertyChangedEventHandler(ModelTypical_PropertyChanged);
			}
			else
				objTypical.Group = objDropTarget;
		}

		private void CheckAllTypicals()
		{
			if (SelectedGroup == null)
				return;

			// Each assignment raises PropertyChanged, so the checked list and count update one
			// typical at a time.
			foreach (ModelLocalTypical objTypical in SelectedGroup.Typicals)
				objTypical.IsChecked = true;
		}

		private void UncheckAllTypicals()
		{
			if (SelectedGroup == null)
				return;

			foreach (ModelLocalTypical objTypical in SelectedGroup.Typicals)
				objTypical.IsChecked = false;
		}

		private void ToggleTypicalsCheck()
		{
			if (SelectedGroup == null)
				return;

			// Flips each typical of the selected group; typicals in other groups keep their state.
			foreach (ModelLocalTypical objTypical in SelectedGroup.Typicals)
				objTypical.IsChecked = !objTypical.IsChecked;
		}

		private void SendToContentController()
		{
			// Needs a selected group, although the list sent may contain typicals from other
			// groups.
			if (SelectedGroup == null)
				return;

			if (_lstCheckedTypicals.Count() == 0)
			{
				MessageBox.Show(Properties.Resources.DialogTypicals_NoTypicalsSelected, Properties.Resources.DialogTypicals_NoTypicalsSelectedTitle, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			// Only an explicit No cancels.
			if (MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_ConfirmTypicalSendToContentController, _lstCheckedTypicals.Count()), Properties.Resources.DialogTypicals_ConfirmTypicalSendToContentControllerTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
				return;

			try
			{
				// The count is captured before the service call, so the confirmation shows how
				// many were sent at that moment.
				var iSentTypicalsCount = _lstCheckedTypicals.Count();

				ServiceTypical.SendToContentController(_lstCheckedTypicals);

				MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_TypicalSentToContentController, iSentTypicalsCount), Properties.Resources.DialogTypicals_TypicalSentToContentControllerTitle, MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch(Exception error)
			{
				// Any exception from the send is caught here and shown to the user with its
				// message; the window stays open.
				MessageBox.Show(string.Format(Properties.Resources.DialogTypicals_ErrorSendTypicalToContentController, error.Message), Properties.Resources.DialogTypicals_ErrorSendTypicalToContentControllerTitle, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		#endregion

		#region Call Backs

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			StartupInterface();
		}

		private void Close_Click(Object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Both sizes are saved after any splitter drag, whichever layout is currently visible.
		/// </summary>
		private void GridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
		{
			var dCurrentValue = colHorizontal.ActualWidth;
			_objDialogPosition.CurrentPosition.SetProperty(CONST_S_HORIZONTAL_COL_WIDTH, dCurrentValue);

			dCurrentValue = colVertical.ActualHeight;
			_objDialogPosition.CurrentPosition.SetProperty(CONST_S_VERTICAL_COL_HEIGHT, dCurrentValue);
		}

		/// <summary>
		/// Escape closes the window unless focus is in a text box or on the selected group while it
		/// is being renamed, so Escape only ends the rename. Preview events tunnel, so this runs
		/// before the item handlers.
		/// </summary>
		private void wndTypicals_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Escape)
				return;

			var objFocused = FocusManager.GetFocusedElement(this);

			if (objFocused is TextBox)
				return;

			if (objFocused is ListBoxItem)
				if (((ListBoxItem)objFocused).DataContext == this.SelectedGroup && this.SelectedGroup.IsEditing)
					return;


			this.Close();
		}

		private void popMoreInfo_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Marking the press handled stops it bubbling past the popup to the elements behind
			// it.
			e.Handled = true;
		}

		private void ChangeOrientation_Click(object sender, RoutedEventArgs e)
		{
			this.ChangeOrientation();
		}

		// Groups
		private void btnAddGroup_Click(Object sender, RoutedEventArgs e)
		{
			this.AddNewTypicalGroup();
		}

		private void btnRemoveGroup_Click(object sender, RoutedEventArgs e)
		{
			this.RemoveSelectedGroup();
		}

		private void btnRefreshGroup_Click(object sender, RoutedEventArgs e)
		{
			RefreshAllLocalTypicalGroup();
		}

		private void lstTypicalGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectedIndex is -1 while the list is cleared or rebuilt; there is no Number to save
			// then.
			if (this.lstTypicalGroups.SelectedIndex == -1)
				return;

			// Saves the group Number that StartupInterface reselects next time the window opens.
			ServiceRegistryCommon.SetLastSelectedTypicalGroup((this.lstTypicalGroups.SelectedItem as ModelLocalTypicalGroup).Number);
		}

		private void lstTypicalGroups_KeyUp(object sender, KeyEventArgs e)
		{
			// Delete removes the selected group, F2 starts renaming it, and Escape leaves rename
			// mode without saving.
			if (e.Key == Key.Delete)
				RemoveSelectedGroup();
			else if (e.Key == Key.F2)
				EditSelectedGroup();
			else if (e.Key == Key.Escape)
			{
				if (SelectedGroup != null)
					if (SelectedGroup.IsEditing)
						SelectedGroup.IsEditing = false;
			}
		}

		private void txtGroupName_KeyUp(object sender, KeyEventArgs e)
		{
			// Escape
			if (e.Key == Key.Escape)
			{
				// Escape restores the stored name into the box; Return writes the box text to the
				// group's Name.
				if (SelectedGroup != null)
				{
					(sender as TextBox).Text = SelectedGroup.Name;
					SelectedGroup.IsEditing = false;
				}

				e.Handled = true;
			}
			// Return
			else if (e.Key == Key.Return)
			{
				if (SelectedGroup != null)
				{
					SelectedGroup.Name = (sender as TextBox).Text;
					SelectedGroup.IsEditing = false;
				}

				e.Handled = true;
			}
			// Supress other keys
			else if (e.Key == Key.Delete)
				e.Handled = true;
		}

		// used to get the focus when the text box get visible
		private void txtGroupName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// When the name box appears, it takes focus with all its text selected, so typing
			// replaces the name.
			if ((sender as TextBox).Visibility == Visibility.Visible)
			{
				(sender as TextBox).Focus();
				(sender as TextBox).Select(0, (sender as TextBox).Text.Length);
			}
		}

		private void lstTypicalGroups_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			EditSelectedGroup();
		}

		private void lstTypicalGroups_LostFocus(object sender, RoutedEventArgs e)
		{
			// Focus moving to another element in the same item, such as its name box, keeps rename
			// mode on.
			if (SelectedGroup == null)
				return;

			var objNewFocus = FocusManager.GetFocusedElement(this);
			if (objNewFocus == null)
				return;

			var item = sender as ListBoxItem;
			var objNewItem = ControlHelper.FindAncestor<ListBoxItem>(objNewFocus as DependencyObject);
			// If we are still in the same item, keep the edit on
			if (objNewItem == item)
			{
				e.Handled = true;
				return;
			}

			// Leaving the item ends the edit and saves the box text as the group's Name. The text
			// is then copied back, so the box shows whatever Name holds after the assignment.
			SelectedGroup.IsEditing = false;

			var objTextBox = ControlHelper.FindVisualChild<TextBox>(item, "txtGroupName");
			(item.DataContext as ModelLocalTypicalGroup).Name = objTextBox.Text;
			objTextBox.Text = (item.DataContext as ModelLocalTypicalGroup).Name;
		}

		// Typicals
		private void btnManage_Click(Object sender, RoutedEventArgs e)
		{
			this.SetManagerInterface();
		}

		private void btnInfoTypical_Click(object sender, RoutedEventArgs e)
		{
			// Opens the popup found inside the item that holds the clicked button.
			var item = ControlHelper.FindAncestor<ListBoxItem>(sender as DependencyObject);
			var objPopup = ControlHelper.FindVisualChild<Popup>(item);
			objPopup.IsOpen = true;
			this.IsPopUpOpen = true;
		}

		private void btnLessInfo_Click(Object sender, RoutedEventArgs e)
		{
			var objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
			objPopup.IsOpen = false;
			this.IsPopUpOpen = false;
		}

		private void btnEditTypical_Click(object sender, RoutedEventArgs e)
		{
			// The typical comes from the button's CommandParameter. The window's native handle is
			// passed as owner of the edit window.
			var objTypical = (sender as Button).CommandParameter as ModelLocalTypical;
			var objHelper = new WindowInteropHelper(this);

			if (!WindowController.EditTypical(objHelper.Handle, objTypical))
				return;

			// A successful edit reloads every group, which also clears all check marks. The
			// typical's group is then reselected by Number, because the reload creates new group
			// objects.
			ReloadTypicalGroups();

			var lstGroups = TypicalGroups.Where(objGroup => objGroup.Number.Equals(objTypical.Group.Number, StringComparison.InvariantCultureIgnoreCase));
			if (lstGroups.Count() > 0)
			{
				var objGroup = lstGroups.First();
				lstTypicalGroups.SelectedValue = objGroup;
			}
		}

		private void btnInsert_Click(object sender, RoutedEventArgs e)
		{
			var objTypical = (sender as Button).CommandParameter as ModelLocalTypical;
			// Selecting the button's typical first makes InsertTypical act on the clicked item.
			this.lstTypicals.SelectedItem = objTypical;
			InsertTypical();
		}

		private void btnInsertSelected_Click(Object sender, RoutedEventArgs e)
		{
			if (this.lstTypicals.SelectedIndex == -1)
				return;

			InsertTypical();
		}

		private void lstTypicals_MouseDoubleClick(Object sender, MouseButtonEventArgs e)
		{
			// Double-click inserts only outside manager mode, with no info popup open, not on a
			// scrollbar, and only when a typical is selected.
			if (this.IsInManagerState)
				return;

			// Don't open typicals when more info is visible
			if (this.IsPopUpOpen)
				return;

			// Don't open typicals when you are over the scrollbar
			var scrollbar = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
			if (scrollbar != null)
				return;

			if (this.SelectedTypical == null)
				return;

			InsertTypical();
		}

		private void lstTypicals_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Delete)
				return;

			RemoveCheckedTypical();
		}

		private void btnRemoveTypical_Click(Object sender, RoutedEventArgs e)
		{
			RemoveCheckedTypical();
		}

		private void lstTypicals_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
		{
			// Only a single left press records a drag start point; double-clicks leave the earlier
			// point as it is.
			if (e.ChangedButton != MouseButton.Left || e.ClickCount > 1)
				return;

			_objLastMouseDown = e.GetPosition(sender as UIElement);
		}

		private void lstTypicals_MouseMove(Object sender, MouseEventArgs e)
		{
			if (e.LeftButton != MouseButtonState.Pressed)
				return;

			var objTypical = this.SelectedTypical;
			if (objTypical == null)
				return;

			var pMousePos = e.GetPosition(lstTypicals);
			// Dragging starts once movement exceeds the system drag distance on either axis; with
			// a threshold of 4, moving 5 pixels sideways starts it.
			if (Math.Abs(pMousePos.X - _objLastMouseDown.X) > SystemParameters.MinimumHorizontalDragDistance
				|| Math.Abs(pMousePos.Y - _objLastMouseDown.Y) > SystemParameters.MinimumVerticalDragDistance)
			{
				// The data is stored under the typical's runtime type, the format that the group
				// list's DragOver and Drop handlers ask for.
				var objData = new DataObject(objTypical.GetType(), objTypical);
				var objDependency = (DependencyObject)e.OriginalSource;
				DragDrop.DoDragDrop(objDependency, objData, DragDropEffects.Copy | DragDropEffects.Move);
			}
		}

		private void lstTypicalGroups_DragOver(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(typeof(ModelLocalTypical)))
			{
				e.Effects = DragDropEffects.None;
				return;
			}

			// Holding Ctrl offers Copy, otherwise Move; data without a typical is refused.
			if ((e.KeyStates & DragDropKeyStates.ControlKey) > 0)
				e.Effects = DragDropEffects.Copy;
			else
				e.Effects = DragDropEffects.Move;
		}

		private void lstTypicalGroups_Drop(object sender, DragEventArgs e)
		{
			if (!e.Data.GetDataPresent(typeof(ModelLocalTypical)))
				return;

			// The effect is decided again at drop time, so the Ctrl key state at release chooses
			// between copy and move.
			if ((e.KeyStates & DragDropKeyStates.ControlKey) > 0)
				e.Effects = DragDropEffects.Copy;
			else
				e.Effects = DragDropEffects.Move;

			var objTypical = e.Data.GetData(typeof(ModelLocalTypical)) as ModelLocalTypical;
			// The target group is resolved from the drop point in the group list's own
			// coordinates.
			var objDropTarget = GetTypicalGroupTarget(e.GetPosition(lstTypicalGroups));

			DoDropPackage(objTypical, objDropTarget, e.Effects == DragDropEffects.Copy);
		}

		// Selection
		private void btnSelectAll_Click(Object sender, RoutedEventArgs e)
		{
			CheckAllTypicals();
		}

		private void btnDeselectAll_Click(Object sender, RoutedEventArgs e)
		{
			UncheckAllTypicals();
		}

		private void btnInvertSelection_Click(Object sender, RoutedEventArgs e)
		{
			ToggleTypicalsCheck();
		}

		private void btnSendToContentController_Click(Object sender, RoutedEventArgs e)
		{
			SendToContentController();
		}

		#endregion

		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

		protected void FirePropertyChanged(string sPropertyName)
		{
			// Raises PropertyChanged for the named property only when at least one handler is
			// attached.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
		}

		#endregion
	}
}
