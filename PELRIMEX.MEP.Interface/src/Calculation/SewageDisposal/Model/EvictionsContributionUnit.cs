/*
 * Units a contribution is counted in, implicitly 0 to 3: person, meal, place or sanitary basin.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum EvictionsContributionUnit
    {
        [Description("Pessoa")]
        PERSON,
        [Description("Refeição")]
        MEAL,
        [Description("Lugar")]
        PLACE,
        [Description("Bacia Sanitária")]
        SANITARY_BASIN
    }
}
