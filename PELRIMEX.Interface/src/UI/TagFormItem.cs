/*
 * Bindable item holding a string value and two opposite visibilities, so either the form or the
 * add control shows, never both. Each change raises PropertyChanged so bound views refresh, and
 * new items start with the form collapsed.
 */
using System.ComponentModel;
using System.Windows;

namespace PELRIMEX.Interface.UI
{
	public class TagFormItem: INotifyPropertyChanged
	{

		public event PropertyChangedEventHandler PropertyChanged;

		public TagFormItem()
		{
			UpdateVisibility(false);
		}

		public void UpdateVisibility(bool bFormVisible)
		{
			FormVisibility = bFormVisible ? Visibility.Visible : Visibility.Collapsed;
			AddVisibility = !bFormVisible ? Visibility.Visible : Visibility.Collapsed;

			// The auto-properties have private setters that raise no notification, so both names
			// are raised here after they change.
			FirePropertyChanged("AddVisibility");
			FirePropertyChanged("FormVisibility");
		}

		private string _sValue;

		public string Value
		{
			get
			{
				return _sValue;
			}
			set
			{
				_sValue = value;
				FirePropertyChanged("Value");
			}
		}

		public Visibility AddVisibility { get; private set; }
		public Visibility FormVisibility { get; private set; }
		
		protected void FirePropertyChanged(string sPropertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
			}
		}
	}
}
