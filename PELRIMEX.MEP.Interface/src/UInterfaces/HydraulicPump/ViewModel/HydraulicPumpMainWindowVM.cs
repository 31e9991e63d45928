/*
 * Holds the pump inputs and two BRAVAFENHeadLoss lines, and computes every result on each read
 * through BRAVAFENHydraulicPumpService, so nothing is cached. Flow and Material are written into
 * both lines, each diameter goes only to its own line, and hours per day, geometric height and
 * efficiency stay in this class. Every setter ends in Refresh, whose single notification with an
 * empty name makes the bindings re-read all results at once.
 */
using System.ComponentModel;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model;

namespace PELRIMEX.MEP.Interface.UInterfaces.HydraulicPump.ViewModel
{
    /// <summary>
    /// Pump sizing: the flow, diameters and material reach both lines (suction "s", discharge
    /// "r"); each change raises every result again.
    /// </summary>
    public class HydraulicPumpMainWindowVM : INotifyPropertyChanged
    {
        private double _dFlow;
        private double _dHoursPerDay;
        private double _dGeometricHeight;
        private double _dEfficiency;

        public HydraulicPumpMainWindowVM()
        {
            Suction = new BRAVAFENHeadLoss("s");
            Discharge = new BRAVAFENHeadLoss("r");
            // Defaults are pumping 24 hours a day and an efficiency of 0.6. Flow and geometric
            // height start at 0.
            _dHoursPerDay = 24;
            _dEfficiency = 0.6;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public BRAVAFENHeadLoss Suction { get; private set; }
        public BRAVAFENHeadLoss Discharge { get; private set; }

        /// <summary>Flow (L/s).</summary>
        public double Flow
        {
            get { return _dFlow; }
            // The chained assignment gives the same value to the field and to both lines, so
            // suction and discharge get the flow set here.
            set { _dFlow = Suction.Flow = Discharge.Flow = value; Refresh(); }
        }

        public double HoursPerDay
        {
            get { return _dHoursPerDay; }
            set { _dHoursPerDay = value; Refresh(); }
        }

        /// <summary>Height from the suction level to the discharge point (m).</summary>
        public double GeometricHeight
        {
            get { return _dGeometricHeight; }
            set { _dGeometricHeight = value; Refresh(); }
        }

        /// <summary>Pump efficiency (0 to 1).</summary>
        public double Efficiency
        {
            get { return _dEfficiency; }
            set { _dEfficiency = value; Refresh(); }
        }

        public BRAVAFENMaterialType Material
        {
            // Read from Discharge alone, while the setter puts both lines on the same material.
            get { return Discharge.Material; }
            set { Suction.Material = Discharge.Material = value; Refresh(); }
        }

        /// <summary>Line diameters (mm).</summary>
        public double SuctionDiameter
        {
            get { return Suction.Diameter; }
            set { Suction.Diameter = value; Refresh(); }
        }

        public double DischargeDiameter
        {
            get { return Discharge.Diameter; }
            set { Discharge.Diameter = value; Refresh(); }
        }

        public double RecommendedDischargeDiameter
        {
            // Computed from the current flow and hours per day on every read. It is only shown and
            // is never written into DischargeDiameter.
            get { return BRAVAFENHydraulicPumpService.DischargeDiameter(Flow, HoursPerDay); }
        }

        public double SuctionDelta
        {
            get { return Suction.Delta; }
        }

        public double DischargeDelta
        {
            get { return Discharge.Delta; }
        }

        public double ManometricHead
        {
            // Combines the geometric height with both lines' head losses on each read. Power below
            // reads it again, so a change to the height or to either line also changes the power.
            get { return BRAVAFENHydraulicPumpService.ManometricHead(GeometricHeight, Suction, Discharge); }
        }

        public double Power
        {
            get { return BRAVAFENHydraulicPumpService.Power(Flow, ManometricHead, Efficiency); }
        }

        /// <summary>Raises every property, e.g. once a line's head loss dialog has closed.</summary>
        public void Refresh()
        {
            // An empty property name in PropertyChangedEventArgs tells WPF bindings that every
            // property of the source has changed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
