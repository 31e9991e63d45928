using System;
using System.Collections.Generic;
using System.Linq;

namespace PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model
{
    /// <summary>
    /// Head loss of one line (suction "s" or discharge "r", the DeltaLetter): distributed loss
    /// Δh' by Hazen-Williams over Length, local loss Δh'' = ΣK·v²/2g of the fittings, Δh their sum.
    /// Flow in L/s, diameter in mm, lengths and losses in m.
    /// </summary>
    public class BRAVAFENHeadLoss
    {
        // Hazen-Williams C in BRAVAFENMaterialType order.
        private static readonly double[] C = { 130, 90, 130, 120, 130, 100, 90, 130, 140 };
        private const double G = 9.81;

        public BRAVAFENHeadLoss(string sDeltaLetter)
        {
            DeltaLetter = sDeltaLetter;
            Fittings = new List<BRAVAFENFitting>();
        }

        public string DeltaLetter { get; set; }
        public double Flow { get; set; }
        public double Diameter { get; set; }
        public BRAVAFENMaterialType Material { get; set; }
        public double Length { get; set; }
        public List<BRAVAFENFitting> Fittings { get; set; }

        /// <summary>Mean velocity (m/s).</summary>
        public double Velocity
        {
            get { return Diameter <= 0 ? 0 : Flow / 1000 / (Math.PI * Math.Pow(Diameter / 1000, 2) / 4); }
        }

        /// <summary>Unit loss J = 10.643·Q^1.85·C^-1.85·D^-4.87 (m/m).</summary>
        public double UnitLoss
        {
            get { return Diameter <= 0 ? 0 : 10.643 * Math.Pow(Flow / 1000, 1.85) * Math.Pow(C[(int)Material], -1.85) * Math.Pow(Diameter / 1000, -4.87); }
        }

        public double DeltaLine
        {
            get { return UnitLoss * Length; }
        }

        public double DeltaTwoLine
        {
            get { return Fittings.Sum(x => x.Coefficient * x.Quantity) * Velocity * Velocity / (2 * G); }
        }

        public double Delta
        {
            get { return DeltaLine + DeltaTwoLine; }
        }
    }
}
