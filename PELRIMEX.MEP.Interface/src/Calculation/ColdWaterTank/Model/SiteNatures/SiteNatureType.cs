/*
 * Site nature kinds, numbered 0 to 4, each labelled by a Portuguese Description attribute. The
 * first two are per-unit kinds: one for whole quantities and one for areas or fractions.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model.SiteNatures
{
    public enum SiteNatureType
    {
        [Description("Por unidade (quantidade inteira)")]
        SIMPLE_INTEGER = 0,
        [Description("Por unidade (área ou fração)")]
        SIMPLE_DOUBLE = 1,
        [Description("Edifício de apartamentos")]
        APARTMENT_BUILDING = 2,
        [Description("Residência")]
        RESIDENCE = 3,
        [Description("Matadouro")]
        SLAUGHTERHOUSE = 4
    }
}
