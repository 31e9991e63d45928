using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    /// <summary>
    /// Implicitly numbered from 0, so V_100 is 0 and V_200 is 3. They do not share values with
    /// BRAVAFENConductorHorizontalDiameter.
    /// </summary>
    public enum BRAVAFENSemicircularGutterDiameter
    {
        // HACK - Não se podem utilizar acentos nos identificadores!
        // HACK - You can not use accents on the identifiers!
        [Description("100 (mm)")]
        V_100,
        [Description("125 (mm)")]
        V_125,
        [Description("150 (mm)")]
        V_150,
        [Description("200 (mm)")]
        V_200
    }
}
