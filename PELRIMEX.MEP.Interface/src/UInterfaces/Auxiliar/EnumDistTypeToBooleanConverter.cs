/*
 * Lets a boolean binding such as a radio button stand for one enum value, which is named by the
 * converter parameter.
 */
using System;
using System.Windows.Data;

namespace PELRIMEX.MEP.Interface.UInterfaces.Auxiliar
{
    public class EnumDistTypeToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Compares by string, ignoring case. For example, an enum value Gravity with parameter
        /// "gravity" gives true. A null value or parameter gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
                return false;
            
            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            return checkValue.Equals(targetValue, 
                     StringComparison.InvariantCultureIgnoreCase);
        }
        
        /// <summary>
        /// Only true produces a value: the parameter is parsed into targetType, and Enum.Parse here
        /// counts case, so the parameter must match the member name exactly. False gives null. A
        /// non-bool value throws on the cast.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, 
                                     System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
                return null;

             bool useValue = (bool)value;
            string targetValue = parameter.ToString();
            if (useValue)
                return Enum.Parse(targetType, targetValue);
            return null;
        }

    }
}
