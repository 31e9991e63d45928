using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    /// <summary>
    /// Members are implicitly numbered from 0 in declaration order. Inserting a diameter shifts
    /// every later value.
    /// </summary>
    public enum BRAVAFENConductorHorizontalDiameter
    {
        // HACK - Não se podem utilizar acentos nos identificadores!
        // HACK - You can not use accents on the identifiers!
        [Description("50 (mm)")]
        V_50,
        [Description("75 (mm)")]
        V_75,
        [Description("100 (mm)")]
        V_100,
        [Description("125 (mm)")]
        V_125,
        [Description("150 (mm)")]
        V_150,
        [Description("200 (mm)")]
        V_200,
        [Description("250 (mm)")]
        V_250,
        [Description("300 (mm)")]
        V_300,
    }
}
