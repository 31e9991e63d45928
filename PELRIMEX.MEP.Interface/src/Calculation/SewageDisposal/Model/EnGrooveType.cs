/*
 * Groove types with or without a spillway, numbered 0 and 1 by declaration order.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum EnGrooveType
    {
        [Description("Com vertedor")]
        WITH_SPILLWAY,
        [Description("Sem vertedor")]
        WITHOUT_SPILLWAY
    }
}
