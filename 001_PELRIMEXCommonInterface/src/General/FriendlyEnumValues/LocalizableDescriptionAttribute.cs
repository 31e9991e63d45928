using System;
using System.ComponentModel;
using System.Reflection;

namespace PELRIMEX.Common.Interface.General.FriendlyEnumValues
{
    /// <summary>
    /// Description read from the resources of the given type (its static ResourceManager) under the given key.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        private readonly Type _resourceType;

        public LocalizableDescriptionAttribute(string sResourceKey, Type resourceType)
            : base(sResourceKey)
        {
            _resourceType = resourceType;
        }

        public override string Description
        {
            get
            {
                PropertyInfo prop = _resourceType.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                System.Resources.ResourceManager manager = prop == null ? null : prop.GetValue(null, null) as System.Resources.ResourceManager;
                string sValue = manager == null || string.IsNullOrEmpty(DescriptionValue) ? null : manager.GetString(DescriptionValue);
                return sValue ?? DescriptionValue;
            }
        }
    }
}
