/*
 * Maps a bound collection to a WPF Visibility, one way only; Limit starts at 0, so any non-empty
 * collection shows until Limit is set.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Visible for a list of more than Limit items, collapsed otherwise.
    /// </summary>
    public class ListCountToVisibilityConverter : IValueConverter
    {
        public int Limit { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ICollection lstItems = value as ICollection;
            // Anything that is not an ICollection, null included, gives Collapsed; with Limit 2,
            // three items show and two hide.
            return lstItems != null && lstItems.Count > Limit ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A two-way binding through this converter throws as soon as the target pushes a value
            // back.
            throw new NotSupportedException();
        }
    }
}
