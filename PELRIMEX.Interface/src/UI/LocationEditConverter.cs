/*
 * Converts a bound ILOCATION to true only when its access is ReadWrite and the global settings
 * grant permission to change preferences. Any other value, including null, gives false, and
 * ConvertBack leaves the source unchanged.
 */
using System;
using System.Globalization;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;


namespace PELRIMEX.Interface.UI
{
    public class LocationEditConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ILOCATION objLocation = value as ILOCATION;
            if (objLocation == null)
                return false;

            IGlobalSettings objSettings = ServiceCorporate.LoadGlobalSettings();
            return objLocation.Access == LocationAccess.ReadWrite && objSettings.HasPermissionChangePreferences;
        }
         
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }

        #endregion
    }
}
