using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using PELRIMEX.Common.Interface;

using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Interaction logic for WindowTypicalStructureAccessories.xaml
	/// </summary>
	public partial class WindowTypicalStructureAccessories : Window, System.ComponentModel.INotifyPropertyChanged
	{
		#region members/properties
		/// <summary>
		/// Typicals listed in this dialog; the list must not be null, because its Count is read on
		/// load.
		/// </summary>
		List<ModelProjectTypical> _lstTypicals;
		#endregion members/properties

		#region construction
		internal WindowTypicalStructureAccessories() : base()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The positioner is attached before InitializeComponent, as in the structure dialog.
		/// </summary>
		public WindowTypicalStructureAccessories(List<ModelProjectTypical> lstTypicals)
		{
			DialogAutoPositioner.AttachPositionerToWindow(this);

			InitializeComponent();

			_lstTypicals = lstTypicals;
		}

		private void StartupInterface()
		{
			// Bind all typicals to datagrid
			lstTypicals.ItemsSource = _lstTypicals;

			// If have any, set the first one selected
			if (_lstTypicals.Count > 0)
			{
				// Selecting the first typical gives the dialog a current item on open.
				lstTypicals.SelectedIndex = 0;
			}
		}
		#endregion construction

		#region events
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			StartupInterface();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
			Close();
		}

		private void btnClose_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
		#endregion events
		
		#region properties and events
		public List<ModelProjectTypical> Typicals
		{
			get { return _lstTypicals; }
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Copy PropertyChanged to a local before testing it if it can be raised from several
		/// threads; as written, a handler removed between the check and the call leaves it null.
		/// </summary>
		private void FirePropertyChanged(string sPropertyChanged)
		{
			// If there are Subscribers, call their handler methods
			// passing them references to this object and the name
			// of the changed property
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(sPropertyChanged));
			}
		}
		#endregion properties and events
	}	
}
