using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model.Data;

namespace PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model
{
    /// <summary>
    /// A number of fittings of one type in a line. Two fittings are equal when their types are.
    /// </summary>
    public class BRAVAFENFitting
    {
        // Local loss coefficient K (Δh = K·v²/2g) in BRAVAFENFittingType order (Azevedo Netto's table).
        private static readonly double[] K = { 0.30, 1.00, 2.50, 0.40, 0.90, 0.75, 0.10, 0.20, 0.40, 1.00, 0.50, 0.40, 2.50, 0.03, 0.15, 1.00, 0.60, 1.80, 1.30, 0.30, 5.00, 0.20, 1.75, 2.50, 10.00 };

        public BRAVAFENFitting(RichEnum<BRAVAFENFittingType> oFitting, int iQuantity)
        {
            Fitting = oFitting;
            Quantity = iQuantity;
        }

        public RichEnum<BRAVAFENFittingType> Fitting { get; private set; }

        public int Quantity { get; set; }

        public string Name
        {
            get { return Fitting.Name; }
        }

        public double Coefficient
        {
            get { return K[(int)Fitting.Type]; }
        }

        public override bool Equals(object obj)
        {
            BRAVAFENFitting oOther = obj as BRAVAFENFitting;
            return oOther != null && oOther.Fitting.Type == Fitting.Type;
        }

        public override int GetHashCode()
        {
            return Fitting.Type.GetHashCode();
        }
    }
}
