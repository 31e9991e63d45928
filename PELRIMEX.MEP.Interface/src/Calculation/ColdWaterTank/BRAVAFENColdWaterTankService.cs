namespace PELRIMEX.MEP.Interface.Calculation.ColdWaterTank
{
    /// <summary>
    /// Hooks the host sets while the cold water tank wizard is open: the current document's name
    /// and whether the results page hides its position button.
    /// </summary>
    public static class BRAVAFENColdWaterTankService
    {
        public delegate void CurrentDocName(ref string sDocName);
        public delegate void DisablePosition(out bool bDisable);

        public static CurrentDocName OnCurrentDocName;
        public static DisablePosition OnDisablePosition;
    }
}
