using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    /// <summary>
    /// Implicit values 0 and 1. The accented labels live only in Description.
    /// </summary>
    public enum OccupationType
    {
        // HACK - Não se podem utilizar acentos nos identificadores!
        // HACK - You can not use accents on the identifiers!
        [Description("Ocupantes permanentes")]
        PERMANENT,
        [Description("Ocupantes temporários")]
        TEMPORARY
    }
}
