/*
 * A WPF window that lists the current style's products, lets the user switch between grid, icon
 * and tile layouts, and closes once a product is picked. Selection state lives in static
 * ProductService members: the constructor clears SelectedProduct, a left click sets it and fetches
 * its DWG, and unloading the list clears the products. A style change clears the products and
 * calls the static onStyleChanged delegate. The chosen layout index is saved to and restored from
 * ServiceRegistryMEP.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PELRIMEX.MEP.Interface.Service;

namespace PELRIMEX.MEP.Interface
{
	/// <summary>
	/// Interaction logic for MEP_Products.xaml
	/// </summary>
	public partial class MEP_Products : Window, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// Called with no null check, so it must be assigned before the style combo changes.
		/// </summary>
		public static UpdateProducts onStyleChanged;
		public delegate void UpdateProducts(StyleProxy objStyle, out bool ret);

		public MEP_Products()
		{
			InitializeComponent();

			this.DataContext = ProductService.CurrentProductView;

			// Tile is the default; cmbView_Loaded can then replace it with the saved index.
			ChangeView("TileView");

			Initialize();
		}

		public void Initialize()
		{
			ProductService.SelectedProduct = null;
		}

		/// <summary>
		/// Any other name leaves the current view unchanged.
		/// </summary>
		private void ChangeView(string str)
		{
			if (str == "GridView")
			{
				lvTypes.View = this.lvTypes.FindResource("gridView") as ViewBase;
			}
			else if (str == "IconView")
			{
				lvTypes.View = this.lvTypes.FindResource("iconView") as ViewBase;
			}
			else if (str == "TileView")
			{
				lvTypes.View = this.lvTypes.FindResource("tileView") as ViewBase;
			}
		}

		//cerrar ventana
		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		//cambiar vista
		private void SwitchViewMenu(object sender, RoutedEventArgs args)
		{
			MenuItem mi = (MenuItem)sender;
			this.ChangeView(mi.Header.ToString());
			// Tag must hold an integer string; setting SelectedIndex raises
			// cmbView_SelectionChanged, which applies the view again and saves the index.
			this.cmbView.SelectedIndex = Int32.Parse(mi.Tag as string);
		}

		#region INotifyPropertyChanged

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void FirePropertyChanged(string sPropertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sPropertyName));
			}
		}

		#endregion

		private void lvCustom_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			ProductService.SelectedProduct = (sender as ProductsListView).SelectedItem as ProductProxy;
			if (ProductService.SelectedProduct != null)
			{
				ProductService.SelectedProduct.GetDWG(ProductService.CurrentProductView.CurrentStyle.Parent.GUID, StyleService.CurrentStyleView.CurrentStyle.Parent.Supplier.GUID);
				var objSelectedProduct = ProductService.SelectedProduct;
				if (objSelectedProduct != null)
				{
					this.Close();
				}
			}

		}

		private void lvTypes_Unloaded(object sender, RoutedEventArgs e)
		{
			ProductService.ClearProducts();
		}

		private void cmbStyles_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			bool filtered = true;
			ProductService.ClearProducts();
			// The callee sets filtered through out; false closes the window and shows a warning.
			onStyleChanged((sender as ComboBox).SelectedItem as StyleProxy, out filtered);

			if (!filtered)
			{
				Close();
				MessageBox.Show("No items matching this diameter were found in the libraries.", "Warning");
			}
		}

		private void cmbView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBoxItem item = cmbView.SelectedItem as ComboBoxItem;

			if (item != null)
			{
				StackPanel p = item.Content as StackPanel;
				
				if (p != null)
				{
					// Expects the item's second StackPanel child to be a TextBlock whose text is a
					// view name.
					TextBlock tB = (p).Children[1] as TextBlock;

					ChangeView(tB.Text);

					ServiceRegistryMEP.setLastViewTypeSelectedProducts(cmbView.SelectedIndex.ToString());
				}
			}
		}

		private void cmbView_Loaded(object sender, RoutedEventArgs e)
		{
			string sLastViewTypeSelectedProducts = string.Empty;

			if (ServiceRegistryMEP.getLastViewTypeSelectedProducts(ref sLastViewTypeSelectedProducts))
			{
				// Reads back the index saved by cmbView_SelectionChanged, e.g. "2" selects the
				// third item.
				cmbView.SelectedIndex = Convert.ToInt32(sLastViewTypeSelectedProducts);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.lvTypes.lvCustom.SelectedIndex = -1;

		}
	}
}
