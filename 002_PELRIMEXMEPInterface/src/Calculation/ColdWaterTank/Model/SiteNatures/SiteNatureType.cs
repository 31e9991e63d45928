namespace PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model.SiteNatures
{
    /// <summary>
    /// Explicit numbering keeps saved integer values stable. Add new kinds only at the end.
    /// </summary>
    public enum SiteNatureType
    {
        SIMPLE_INTEGER = 0,
        SIMPLE_DOUBLE = 1,
        APARTMENT_BUILDING = 2,
        RESIDENCE = 3,
        SLAUGHTERHOUSE = 4
    }
}
