using System;
using System.ComponentModel;
using System.Reflection;

namespace PELRIMEX.Common.Interface.General.FriendlyEnumValues
{
    /// <summary>
    /// Description read from the static string property named sResourceKey of a resources class,
    /// so it follows that class's Culture; the key itself when there is no such property.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _sResourceKey;
        private readonly Type _oResourceType;

        public LocalizableDescriptionAttribute(string sResourceKey, Type oResourceType)
        {
            _sResourceKey = sResourceKey;
            _oResourceType = oResourceType;
        }

        public override string Description
        {
            get
            {
                PropertyInfo oProperty = _oResourceType.GetProperty(_sResourceKey, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                string sText = oProperty == null ? null : oProperty.GetValue(null, null) as string;
                return sText ?? _sResourceKey;
            }
        }
    }
}
