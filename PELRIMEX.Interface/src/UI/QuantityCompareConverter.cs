/*
 * Multi-binding converter that reports whether the first two bound values, read as integers, are
 * equal; any conversion failure yields true instead of throwing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PELRIMEX.Interface.UI
{
	/// <summary>
	/// Compara dois valores inteiros e retorna true ou false
	/// </summary>
	public class QuantityCompareConverter : IMultiValueConverter
	{
		#region IMultiValueConverter Members

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			try
			{
				//inicializa os campos
				int iCurrentQty = System.Convert.ToInt32(values[0]);
				int iProposedQty = System.Convert.ToInt32(values[1]);

				return (iCurrentQty == iProposedQty);
			}
			catch
			{
				// Fewer than two values, or a value that cannot become an int, counts as equal.
				return true;
			}
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
