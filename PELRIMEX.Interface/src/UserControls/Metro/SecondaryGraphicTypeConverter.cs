/*
 * A WPF value converter that turns a SearchGraphicFilter flag set into a short label for the
 * highest-priority secondary graphic type it contains. Each converter instance copies the priority
 * list from MetroDataManager.Current once, without its first entry. Convert then returns the name
 * of the first remaining filter whose bits are all present.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Interface.UserControls.Metro
{
    public class SecondaryGraphicTypeConverter : IValueConverter
    {
        /// <summary>
        /// Order matters, because earlier entries win when a value holds several types.
        /// </summary>
        private IList<SearchGraphicFilter> _lstSecondaryGraphicPriorities;

        public SecondaryGraphicTypeConverter()
        {
            _lstSecondaryGraphicPriorities = new List<SearchGraphicFilter>(MetroDataManager.Current.GraphicTypePriorities);
            // Drops the top-priority type. An empty priority list makes this throw
            // ArgumentOutOfRangeException.
            _lstSecondaryGraphicPriorities.RemoveAt(0);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var objGraphicAvailability = (SearchGraphicFilter)value;

            foreach (var objGraphicFilter in _lstSecondaryGraphicPriorities)
            {
                // Example: if Drawing is first in the list and the value has Drawing plus another
                // flag, the result is "DWG". A filter equal to 0 would match any value.
                if ((objGraphicAvailability & objGraphicFilter) == objGraphicFilter)
                {
                    return GetFilterName(objGraphicFilter);
                }
            }

            // If nothing matches, the raw name is returned, and that is null for a combination
            // with no named member.
            return Enum.GetName(typeof(SearchGraphicFilter), objGraphicAvailability);
        }

        private string GetFilterName(SearchGraphicFilter objFilter)
        {
            string sFilterName = "None";

            switch (objFilter)
            {
                case SearchGraphicFilter.Drawing:
                    sFilterName = "DWG";
                    break;
                default:
                    sFilterName = Enum.GetName(typeof(SearchGraphicFilter), objFilter);
                    break;
            }

            return sFilterName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the converter parameter only for boolean true. Any other value leaves the
            // source unchanged.
            if (value.Equals(true))
            {
                return parameter;
            }

            return Binding.DoNothing;
        }
    }
}
