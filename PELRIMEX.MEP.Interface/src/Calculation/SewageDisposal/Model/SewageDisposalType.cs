/*
 * Disposal method: infiltration trench as 0 or drainfield as 1, with Portuguese labels.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum SewageDisposalType
    {
        [Description("Vala de infiltração")]
        INFILTRATION_TRENCH,
        [Description("Sumidouro")]
        DRAINFIELD
    }
}
