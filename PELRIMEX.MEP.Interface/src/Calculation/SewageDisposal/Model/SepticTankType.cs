/*
 * Septic tank layout: single chamber as 0 or chambers in series as 1.
 */
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    public enum SepticTankType
    {
        [Description("Câmara Única")]
        SINGLE_CHAMBER,
        [Description("Câmaras em Série")]
        SERIES_OF_CHAMBERS
    }
}
