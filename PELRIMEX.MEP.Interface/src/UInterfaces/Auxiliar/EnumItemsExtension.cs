using System;
using System.Windows.Markup;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model.Data;

namespace PELRIMEX.MEP.Interface.UInterfaces.Auxiliar
{
    /// <summary>
    /// The pick list (RichEnum items) of an enum, for a ComboBox with SelectedValuePath="Type"
    /// and DisplayMemberPath="Name".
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
            return typeof(BRAVAFENHydraulicPumpParser<>).MakeGenericType(EnumType).GetMethod("ParseFittings").Invoke(null, null);
        }
    }
}
