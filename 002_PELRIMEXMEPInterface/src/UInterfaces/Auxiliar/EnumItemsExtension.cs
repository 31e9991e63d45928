using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Markup;

namespace PELRIMEX.MEP.Interface.UInterfaces.Auxiliar
{
    /// <summary>
    /// The members of an enum as value/description pairs, for a ComboBox with
    /// SelectedValuePath="Key" and DisplayMemberPath="Value".
    /// </summary>
    public class EnumItemsExtension : MarkupExtension
    {
        public EnumItemsExtension(Type oEnumType)
        {
            EnumType = oEnumType;
        }

        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Enum.GetValues(EnumType).Cast<object>().Select(o =>
            {
                DescriptionAttribute oAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(EnumType.GetField(o.ToString()), typeof(DescriptionAttribute));
                return new KeyValuePair<object, string>(o, oAttribute == null ? o.ToString() : oAttribute.Description);
            }).ToList();
        }
    }
}
