/*
 * Converts a bound height, read from its string form, to that height minus twice the system
 * horizontal scroll bar height. For example, 200 with a 17-pixel bar gives 166, and ConvertBack
 * throws.
 */
using System;
using System.Globalization;

namespace PELRIMEX.Interface.UI
{
    public class ThumbnailItemHeightSetter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dbHeight = 170;
            Double.TryParse(value.ToString(), out dbHeight);

            return dbHeight - System.Windows.SystemParameters.HorizontalScrollBarHeight * 2;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
