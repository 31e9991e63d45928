using System.Windows;

namespace PELRIMEX.PlugIn.Revit.UI
{
	/// <summary>
	/// Interaction logic for CollectDataInput.xaml
	/// </summary>
	public partial class CollectDataInput
	{
		/// <summary>
		/// A temporary value that collects from window.
		/// </summary>
		private double _dValue;

		/// <summary>
		/// Read this only after the dialog returns true. Otherwise it holds 0 or an earlier value.
		/// </summary>
		public double Value
		{
			get { return _dValue; }
			set { _dValue = value; }
		}

		public CollectDataInput(string sTitle)
		{
			InitializeComponent();
			Title = sTitle;
			txtValue.Focusable = true;
		}


		/// <summary>
		/// Validation for input value.
		/// </summary>
		/// <param name="sender">object</param>
		/// <param name="e">Event button</param>
		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// TryParse uses the current culture and overwrites the stored value even on failure,
			// leaving 0 when the text cannot be parsed. Only an accepted value closes the dialog.
			if (double.TryParse(txtValue.Text, out _dValue))
			{
				DialogResult = true;
				Close();
			}
			else
				MessageBox.Show(Properties.Resources.msgInvalidValueHydraulic, Properties.Resources.msgColdHotWater, MessageBoxButton.OK, MessageBoxImage.Asterisk);
		}
	}
}
