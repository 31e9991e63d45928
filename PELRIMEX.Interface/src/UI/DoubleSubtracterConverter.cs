/*
 * Binding converter that subtracts the double parameter from the double bound value; for example,
 * value 200 and parameter 20 give 180.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Subtracts the retrieved parameter from the input value
	/// </summary>
	public class DoubleSubtracterConverter : IValueConverter
	{

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			try
			{
				// Unboxing needs actual doubles, so anything else throws and the original value is
				// returned.
				return (double)value - (double)parameter;
			}
			catch { }

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
