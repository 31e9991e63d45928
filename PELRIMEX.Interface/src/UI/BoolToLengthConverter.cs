/*
 * WPF binding converter that returns the converter parameter when the bound value is true, and 0
 * otherwise.
 */
using System;
using System.Windows.Data;

namespace PELRIMEX.Interface.UI
{
	public class BoolToLengthConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// A null or non-bool value throws here and falls through to returning 0.
				bool bValue = (bool)value;
				if (bValue)
					return parameter;
			}
			catch { }

			return 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
