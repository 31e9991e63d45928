using System;
using System.ComponentModel;
using System.Reflection;

namespace PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model.Data
{
    /// <summary>
    /// An enum value with its display name, the text of its Description attribute (localized
    /// ones included) or else the value's identifier.
    /// </summary>
    public class RichEnum<T> where T : struct
    {
        public RichEnum(T eType)
        {
            Type = eType;
            Name = GetName(eType);
        }

        public T Type { get; private set; }

        public string Name { get; private set; }

        public static string GetName(T eType)
        {
            FieldInfo oField = typeof(T).GetField(eType.ToString());
            DescriptionAttribute oDescription = oField == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(oField, typeof(DescriptionAttribute));
            return oDescription == null ? eType.ToString() : oDescription.Description;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
