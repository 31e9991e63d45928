using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    /// <summary>
    /// Shown through its Description text. Members are numbered 0 and 1 in declaration order.
    /// </summary>
    public enum EnGrooveType
    {
        [Description("Sem vertedor")]
        WITH_SPILLWAY,
        [Description("Com vertedor")]
        WITHOUT_SPILLWAY
    }
}
