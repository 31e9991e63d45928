/*
 * Treatment complement choice: none as 0 or an anaerobic filter as 1, with Portuguese labels.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum ComplementOfTreatment
    {
        [Description("Não há complemento")]
        NO_COMPLEMENT,
        [Description("Filtro anaeróbico")]
        ANAEROBIC_FILTER
    }
}
