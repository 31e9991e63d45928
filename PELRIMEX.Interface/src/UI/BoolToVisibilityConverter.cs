using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Converts a boolean value to a Visibility value. Returns Visible when the value matches the parameter, otherwise Hidden.
	/// </summary>
	public class BoolToVisibilityConverter : IValueConverter
	{
		/// <summary>
		/// Converts the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter where the boolean value is stored in string format to be converted.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The parameter must be the string "True" or "False" in any case; bool.Parse throws on
			// any other text and on a missing parameter.
			bool bParameter = bool.Parse(parameter as string);

			// The bound value must be a boxed bool; the cast throws for null or any other type.
			bool bValue = (bool) value;

			// A mismatch gives Hidden, not Collapsed, so the element keeps its layout space.
			return bValue == bParameter ? Visibility.Visible : Visibility.Hidden;
		}

		/// <summary>
		/// Converts the back.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="parameter">The parameter.</param>
		/// <param name="culture">The culture.</param>
		/// <returns></returns>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
