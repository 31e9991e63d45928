using System;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model;

namespace PELRIMEX.MEP.Interface.Calculation.HydraulicPump
{
    /// <summary>
    /// Pump sizing around the suction and discharge head losses. The host sets OnCurrentDocName
    /// while its dialog is open.
    /// </summary>
    public static class BRAVAFENHydraulicPumpService
    {
        public delegate void CurrentDocName(ref string sDocName);

        public static CurrentDocName OnCurrentDocName;

        /// <summary>Discharge diameter by Forchheimer, D = 1.3·√Q·(h/24)^¼ (flow in L/s, result in mm).</summary>
        public static double DischargeDiameter(double dFlow, double dHoursPerDay)
        {
            return 1.3 * Math.Sqrt(dFlow / 1000) * Math.Pow(dHoursPerDay / 24, 0.25) * 1000;
        }

        /// <summary>Manometric head: geometric height plus the suction and discharge losses (m).</summary>
        public static double ManometricHead(double dGeometricHeight, BRAVAFENHeadLoss oSuction, BRAVAFENHeadLoss oDischarge)
        {
            return dGeometricHeight + oSuction.Delta + oDischarge.Delta;
        }

        /// <summary>Pump power P = γ·Q·Hman / (75·η) in cv (flow in L/s, efficiency 0..1).</summary>
        public static double Power(double dFlow, double dManometricHead, double dEfficiency)
        {
            return 1000 * (dFlow / 1000) * dManometricHead / (75 * dEfficiency);
        }
    }
}
