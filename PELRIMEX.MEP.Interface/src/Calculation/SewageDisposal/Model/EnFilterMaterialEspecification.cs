/*
 * Filter media choices, two gravel grades and two plastic piece forms, implicitly numbered 0 to 3
 * with Portuguese Description labels.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum EnFilterMaterialEspecification
    {
        [Description("Brita nº4")]
        GRAVEL4,
        [Description("Brita nº5")]
        GRAVEL5,
        [Description("Peças plásticas em anéis")]
        PLASTIC_RINGS,
        [Description("Peças plásticas estruturadas")]
        PLASTIC_STRUTURED
    }
}
