using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    /// <summary>
    /// Implicitly numbered from 0. The identifier drops the decimal point, as in V_05 for "0.5%".
    /// </summary>
    public enum BRAVAFENGutterSlope
    {
        // HACK - Não se podem utilizar acentos nos identificadores!
        // HACK - You can not use accents on the identifiers!
        [Description("0.5%")]
        V_05,
        [Description("1.0%")]
        V_10,
        [Description("2.0%")]
        V_20,
    }
}
