/*
 * Contribution basis: daily consumption as 0 or building type as 1, per the Portuguese labels.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum EvictionsContributionModel 
    {
        [Description("Consumo diário")]
        DAILY_CONSUMPTION,
        [Description("Tipo de edificação")]
        CONSTRUCTION
    }
}
