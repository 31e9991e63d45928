using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Interaction logic for WindowTypicalStructure.xaml
	/// </summary>
	public partial class WindowTypicalStructure : Window
	{
		#region members/properties
		/// <summary>
		/// Products whose typical is being chosen; bound to lstProducts once the window has loaded,
		/// and exposed unchanged through ProductsXTypicals.
		/// </summary>
		List<ModelProductXTypical> _lstProductsXTypicals;

		/// <summary>
		/// Set while an info popup is open so a double-click inside the popup does not also apply a
		/// typical.
		/// </summary>
		bool _bPopUpIsOpen = false;
		#endregion members/properties

		#region construction
		internal WindowTypicalStructure() : base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The list must not be null: StartupInterface reads Count and the filter handlers call
		/// ForEach on it.
		/// </summary>
		public WindowTypicalStructure(List<ModelProductXTypical> lstProductsXTypicals)
		{
			DialogAutoPositioner.AttachPositionerToWindow(this);

			InitializeComponent();

			_lstProductsXTypicals = lstProductsXTypicals;
		}

		/// <summary>
		/// Runs from Loaded rather than the constructor, after the named controls exist. The view
		/// state is restored from the registry, so the toggles and the two lists start in the mode
		/// last used.
		/// </summary>
		private void StartupInterface()
		{
			// Bind all ProductsXTypicalss to datagrid
			lstProducts.ItemsSource = _lstProductsXTypicals;

			// If have any, set the first one selected
			if (_lstProductsXTypicals.Count > 0)
			{
				// Selecting the first product keeps the set buttons from reporting that no product
				// is selected straight away.
				lstProducts.SelectedIndex = 0;
			}

			// Setting IsChecked raises Checked or Unchecked, and that handler pushes the flag to
			// every item and writes it back to the registry.
			chkShowOnlyMain.IsChecked = ServiceRegistryCommon.GetLastTypicalShowOnlyMainItems();

			// Define witch mode should be shown
			if (ServiceRegistryCommon.GetLastTypicalDisplayTiles())
			{
				// The radio button is checked in code, which raises no Click, so the lists are
				// switched by hand here.
				btnShowImages.IsChecked = true;
				AlterToggleView(lstAvailableTypicals, lstTypicalsGrid, btnShowText);
			}
			else
			{
				btnShowText.IsChecked = true;
				AlterToggleView(lstTypicalsGrid, lstAvailableTypicals, btnShowImages);
			}

			// Set focus on search box
			txtSearch.Focus();
		}
		#endregion construction

		#region events
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			StartupInterface();
		}

		private void btnInfoTypical_Click(object sender, RoutedEventArgs e)
		{
			// The info button sits inside the tile template, so its popup is found through the
			// enclosing ListBoxItem, not by name.
			ListBoxItem lstItem = ControlHelper.FindAncestor<ListBoxItem>(sender as DependencyObject);

			Popup popMoreInfo;
			popMoreInfo = ControlHelper.FindVisualChild<Popup>(lstItem);

			// Open the Popup
			popMoreInfo.IsOpen = true;
			// Blocks the double-click handler until the popup is closed again.
			IsPopUpOpen = true;
		}

		private void btnLessInfo_Click(object sender, RoutedEventArgs e)
		{
			Popup popMoreInfo;
			// A popup's content is outside the item's visual tree, so the popup is reached by
			// walking logical parents.
			popMoreInfo = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);

			// Close the Popup
			popMoreInfo.IsOpen = false;
			IsPopUpOpen = false;
		}

		private void popMoreInfo_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Marks the mouse event as handled so clicks inside the popup do not reach the list
			// under it.
			e.Handled = true;
		}

		private void btnSetTypical_Click(object sender, RoutedEventArgs e)
		{
			// Only one of the two views is visible at a time; the collapsed one decides which
			// selection is used.
			if (this.lstAvailableTypicals.Visibility == Visibility.Collapsed)
			{
				SetTypicalToProduct(this.lstTypicalsGrid);
			}
			else
			{
				SetTypicalToProduct(this.lstAvailableTypicals);
			}
		}

		private void btnSetCardTypical_Click(object sender, RoutedEventArgs e)
		{
			// get the selected item on the view to be added to product
			Button btnSetTypical = sender as Button;
			// The card button carries its typical in CommandParameter, so no list selection is
			// needed.
			ITypical objTypical = btnSetTypical.CommandParameter as ITypical;

			SetTypicalToProduct(objTypical);
		}

		private void SetTypicalToProduct(ListView lstSelected)
		{
			// get the selected item on the view to be added to product
			ITypical objTypical = lstSelected.SelectedItem as ITypical;

			if (objTypical == null)
			{
				MessageBox.Show(PELRIMEX.Interface.Properties.Resources.DialogTypicalStruct_NoTypicalSelected,
					PELRIMEX.Interface.Properties.Resources.DialogTypicalStruct_NoTypicalSelectedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			SetTypicalToProduct(objTypical);
		}

		private void SetTypicalToProduct(ITypical objTypical)
		{
			// The typical is always applied to the product currently selected on the left.
			ModelProductXTypical prodXTypical = lstProducts.SelectedItem as ModelProductXTypical;
			if (prodXTypical == null)
			{
				MessageBox.Show(PELRIMEX.Interface.Properties.Resources.DialogTypicalStruct_NoProductSelected,
					PELRIMEX.Interface.Properties.Resources.DialogTypicalStruct_NoProductSelectedTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}

			try
			{
				// The cursor shows busy while libraries are collected and checked; finally
				// restores it even if this throws or returns early.
				this.Cursor = Cursors.AppStarting;

				// Collect all libraries from all products inside the the typical project
				List<IO.File.Data.PELRIMEXLibrary> lstLibraries = new List<IO.File.Data.PELRIMEXLibrary>();
				// Each library is added only once, even when several products in the typical
				// project share it.
				foreach (IO.File.Data.PELRIMEXProduct objPELRIMEXProduct in (objTypical.Project as IO.File.Data.PELRIMEXProject).Products)
				{
					if (!lstLibraries.Contains(objPELRIMEXProduct.Library)) lstLibraries.Add(objPELRIMEXProduct.Library);
				}

				// Try to locate all libraries require, if there is problems, show the window
				WindowTypicalMissingLibraries dlgLibraries = new WindowTypicalMissingLibraries();
				dlgLibraries.FillLibraryInfo(lstLibraries);
				dlgLibraries.Owner = this;
				// The missing-libraries dialog appears only if a problem was found. If the user
				// dismisses it with false, the product keeps its current typical.
				if (dlgLibraries.HasProblem)
				{
					if (dlgLibraries.ShowDialog() == false) return;
				}
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}

			// Reached only when there was no problem or the user accepted the dialog; the try
			// block's early return skips it.
			prodXTypical.SetTypical(objTypical);
		}
		#endregion events

		#region somewhat private logic
		/// <summary>
		/// Alters the toggle view.
		/// </summary>
		/// <param name="lstToView">The LST to view.</param>
		/// <param name="lstToHidden">The LST to hidden.</param>
		/// <param name="btnToUnCheck">The BTN to un check.</param>
		private void AlterToggleView(ListView lstToView, ListView lstToHidden, ToggleButton btnToUnCheck)
		{
			// making sure the _other_ item is not selected
			btnToUnCheck.IsChecked = false;

			// seeting the new view
			lstToView.Visibility = Visibility.Visible;
			lstToHidden.Visibility = Visibility.Collapsed;
		}
		#endregion somewhat private logic

		#region pop up deal
		/// <summary>
		/// Plain field with no change notification; only code-behind reads it.
		/// </summary>
		public bool IsPopUpOpen
		{
			get { return _bPopUpIsOpen; }
			set { _bPopUpIsOpen = value; }
		}
		#endregion pop up deal

		#region properties and events
		public List<ModelProductXTypical> ProductsXTypicals
		{
			get { return _lstProductsXTypicals; }
		}
		#endregion properties and events

		#region connections codes
		/// <summary>
		/// Shared by the tile and grid lists, so sender is whichever list was double-clicked.
		/// </summary>
		private void lstAvailableTypicals_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// avoid any process when there is a popup open
			if (IsPopUpOpen) return;

			// verify if the mouse click was not over the scroll bar
			ScrollBar barControl = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
			// Double-clicks on the scroll bar or on a grid column header are ignored so they do
			// not apply the selected typical.
			if (barControl != null) return;

			// verify if the mouse click was not over a GridViewColumnHeader
			GridViewColumnHeader objColumnHeader = ControlHelper.FindAncestor<GridViewColumnHeader>(e.OriginalSource as DependencyObject);
			if (objColumnHeader != null) return;

			// process the typical drop at the selected typical
			SetTypicalToProduct(sender as ListView);
		}

		private void chkShowMainProducts_Checked(object sender, RoutedEventArgs e)
		{
			// search filter
			_lstProductsXTypicals.ForEach(objItem =>
			{
				// Wired to both Checked and Unchecked, so the current value is read rather than
				// assumed true.
				objItem.SearchOnlyMainItem = chkShowOnlyMain.IsChecked.Value;
			});

			// Save the check as last configuration
			ServiceRegistryCommon.SetLastTypicalShowOnlyMainItems(chkShowOnlyMain.IsChecked.Value);
		}

		private void txtSearch_SearchRequested(object sender, SearchFieldControl.SearchRequestedRoutedEventArgs e)
		{
			// search filter
			_lstProductsXTypicals.ForEach(objItem =>
			{
				// Every product gets the same criteria, keeping the filter in step when the
				// selected product changes.
				objItem.AvailableTypicalsSearchCriteria = e.SearchContent;
			});
		}

		private void txtSearch_SearchCancelled(object sender, RoutedEventArgs e)
		{
			// search filter
			_lstProductsXTypicals.ForEach(objItem =>
			{
				objItem.AvailableTypicalsSearchCriteria = string.Empty;
			});
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void btnShowText_Click(object sender, RoutedEventArgs e)
		{
			ToggleButton objToggle = sender as ToggleButton;
			// Clicking the toggle that is already checked would leave neither view chosen, so the
			// check is put back and nothing else happens.
			if (objToggle.IsChecked == false) // to prevent user from "uncheck" 
			{
				e.Handled = true;
				objToggle.IsChecked = true;
				return;
			}
			AlterToggleView(lstTypicalsGrid, lstAvailableTypicals, btnShowImages);
			// Saved so the next opening starts in this view.
			ServiceRegistryCommon.SetLastTypicalDisplayTiles(false);
		}

		private void btnShowImages_Click(object sender, RoutedEventArgs e)
		{
			ToggleButton objToggle = sender as ToggleButton;
			if (objToggle.IsChecked == false) // to prevent user from "uncheck" 
			{
				e.Handled = true;
				objToggle.IsChecked = true;
				return;
			}
			AlterToggleView(lstAvailableTypicals, lstTypicalsGrid, btnShowText);
			ServiceRegistryCommon.SetLastTypicalDisplayTiles(true);
		}
		#endregion connections codes
	}
}
