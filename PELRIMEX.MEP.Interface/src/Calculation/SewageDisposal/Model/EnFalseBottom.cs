/*
 * Whether a false bottom is used: USE as 0 and NOTUSE as 1.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum EnFalseBottom
    {
        [Description("Usar fundo falso")]
        USE,
        [Description("Não usar fundo falso")]
        NOTUSE
    }
}
