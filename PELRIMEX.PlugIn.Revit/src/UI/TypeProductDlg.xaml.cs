using System.Windows;
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.UI
{
	/// <summary>
	/// Interaction logic for TypeProduct.xaml
	/// </summary>
	public partial class TypeProductDlg
	{
		/// <summary>
		/// The value user selected on the UI
		/// </summary>
		private TypeProduct _nTypeProduct;

		/// <summary>
		/// Get the product type user has selected.
		/// </summary>
		public TypeProduct TypeProduct
		{
			get { return _nTypeProduct; }
		}

		public TypeProductDlg()
		{
			InitializeComponent();
			// Checking the button raises radFull_Checked inside the constructor. The next line
			// keeps Full as the default regardless.
			radFull.IsChecked = true;
			_nTypeProduct = TypeProduct.Full;
		}

		/// <summary>
		/// The buttons share one group, so only Checked is handled. Each selection overwrites the
		/// field, and the last checked button decides the result.
		/// </summary>
		private void radFull_Checked(object sender, RoutedEventArgs e)
		{
			_nTypeProduct = TypeProduct.Full;
		}

		private void radMEP_Checked(object sender, RoutedEventArgs e)
		{
			_nTypeProduct = TypeProduct.MEP;
		}

		private void radAEC_Checked(object sender, RoutedEventArgs e)
		{
			_nTypeProduct = TypeProduct.AEC;
		}
	}
}
