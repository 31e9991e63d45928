using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    /// <summary>
    /// The identifier drops the decimal point, as in V_05 for 0.5% and V_40 for 4.0%. The explicit
    /// values run from 0 to 3.
    /// </summary>
    public enum BRAVAFENConductorHorizontalSlope
    {
        // HACK - Não se podem utilizar acentos nos identificadores!
        // HACK - You can not use accents on the identifiers!
        [Description("0.5%")]
        V_05 = 0,
        [Description("1.0%")]
        V_10 = 1,
        [Description("2.0%")]
        V_20 = 2,
        // HACK - Este campo veio na tabela, mas não especificado no documento de desenvolvimento e no formulário original.
        // HACK - This field came in the table but is not specified in the development paper and the original form.
        [Description("4.0%")]
        V_40 = 3
    }
}
