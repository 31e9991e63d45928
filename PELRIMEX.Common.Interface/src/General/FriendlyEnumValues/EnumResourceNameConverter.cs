/*
 * Maps enum values to display text and back. ConvertBack finds the value by converting every
 * member of targetType and comparing the results with Equals.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace PELRIMEX.Common.Interface.General.FriendlyEnumValues
{
    /// <summary>
    /// Turns an enum value into the text its LocalizableDescription names (the value's name when it has none), and back.
    /// </summary>
    public class EnumResourceNameConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // GetField finds no field for a value that has no single named member, such as a
            // combined flag value, so that value's ToString is returned.
            FieldInfo field = value.GetType().GetField(value.ToString());
            LocalizableDescriptionAttribute attr = field == null ? null : (LocalizableDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(LocalizableDescriptionAttribute));
            return attr == null ? value.ToString() : attr.Description;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (object item in Enum.GetValues(targetType))
            {
                if (Equals(Convert(item, targetType, parameter, culture), value))
                {
                    return item;
                }
            }
            // Returns null when no member's text matches. When two members share a text, the first
            // in GetValues order wins.
            return null;
        }
    }
}
