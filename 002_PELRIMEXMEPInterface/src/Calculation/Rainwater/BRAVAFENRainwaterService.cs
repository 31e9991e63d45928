namespace PELRIMEX.MEP.Interface.Calculation.Rainwater
{
    /// <summary>
    /// The host sets OnCurrentDocName while the rainwater dialog is open.
    /// </summary>
    public static class BRAVAFENRainwaterService
    {
        public delegate void CurrentDocName(ref string sDocName);

        public static CurrentDocName OnCurrentDocName;
    }
}
