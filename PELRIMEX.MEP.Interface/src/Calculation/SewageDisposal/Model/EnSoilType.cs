/*
 * Soil choice, NORMAL as 0 and SANDY as 1, with Portuguese labels.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum EnSoilType
    {
        [Description("Solo normal")]
        NORMAL,
        [Description("Solo arenoso")]
        SANDY
    }
}
