namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    /// <summary>
    /// One named gutter/conductor check of the document, listed in the rainwater main window.
    /// </summary>
    public class BRAVAFENRainwaterOutput
    {
        public BRAVAFENRainwaterOutput()
        {
            Calc = new BRAVAFENRainwaterCalc();
        }

        public string Name { get; set; }
        public BRAVAFENRainwaterCalc Calc { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
