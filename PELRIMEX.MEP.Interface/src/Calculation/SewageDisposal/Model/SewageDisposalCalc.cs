using System;

namespace PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model
{
    /// <summary>
    /// Septic tank (NBR 7229), anaerobic filter (NBR 13969) and final disposal (NBR 13969) sized
    /// from the wizard's inputs. Inputs are settable (and stored by XmlSerializer); results are
    /// computed on each read. Volumes in litres, lengths in metres.
    /// </summary>
    public class SewageDisposalCalc
    {
        // NBR 7229 Tabela 1: contribution C (L/unit.day) and fresh sludge Lf (L/unit.day), in EvictionsContributionType order.
        private static readonly double[] CONTRIBUTION = { 160, 130, 100, 100, 80, 70, 50, 50, 50, 6, 25, 2, 480 };
        private static readonly double[] SLUDGE = { 1, 1, 1, 1, 1, 0.30, 0.20, 0.20, 0.20, 0.10, 0.10, 0.02, 4.0 };
        // NBR 7229 Tabela 3: sludge accumulation rate K (days) per cleaning interval 1..5 years, for t <= 10, 10 < t <= 20 and t > 20 °C.
        private static readonly int[,] SLUDGE_RATE = { { 94, 65, 57 }, { 134, 105, 97 }, { 174, 145, 137 }, { 214, 185, 177 }, { 254, 225, 217 } };
        // NBR 13969 Tabela 4: filter detention time (days) per daily-contribution band, for t < 15, 15..25 and t > 25 °C.
        private static readonly double[,] FILTER_TIME = { { 1.17, 1.00, 0.92 }, { 1.08, 0.92, 0.83 }, { 1.00, 0.83, 0.75 }, { 0.92, 0.75, 0.67 }, { 0.83, 0.67, 0.58 }, { 0.75, 0.58, 0.50 }, { 0.75, 0.50, 0.50 } };
        public const double FALSE_BOTTOM_HEIGHT = 0.60;
        public const double WATER_ABOVE_BED = 0.30;
        public const double AREA_PER_NOZZLE = 3.0;
        public const double GROOVE_SPACING = 1.5;
        public const double HOLE_DIAMETER = 0.025;
        public const double HOLE_SPACING = 0.15;
        public const double MIN_OPENING_SIZE = 0.60;

        public SewageDisposalCalc()
        {
            ContributionModel = EvictionsContributionModel.CONSTRUCTION;
            Contributors = 5;
            CleaningInterval = 1;
            Temperature = 20;
            Geometry = GeometryType.CYLINDRICAL;
            TankWidth = 0.80;
            Complement = ComplementOfTreatment.ANAEROBIC_FILTER;
            FalseBottom = EnFalseBottom.USE;
            FilterBedTotalHeight = 1.20;
            GutterHeight = 0.10;
            SpareHeight = 0.30;
            InfiltrationRate = 40;
            DrainfieldDiameter = 1.5;
            OpeningSize = MIN_OPENING_SIZE;
        }

        #region Inputs
        public EvictionsContributionModel ContributionModel { get; set; }
        public EvictionsContributionType ContributionType { get; set; }
        /// <summary>Number of contributing units N (persons, meals, places or basins).</summary>
        public int Contributors { get; set; }
        /// <summary>Per-unit daily consumption (L) typed in when ContributionModel is DAILY_CONSUMPTION.</summary>
        public double DailyConsumption { get; set; }
        /// <summary>Cleaning interval in years (1 to 5).</summary>
        public int CleaningInterval { get; set; }
        /// <summary>Mean temperature of the coldest month (°C).</summary>
        public double Temperature { get; set; }
        public GeometryType Geometry { get; set; }
        /// <summary>Internal width of a prismatic tank (m, at least 0.80).</summary>
        public double TankWidth { get; set; }
        public ComplementOfTreatment Complement { get; set; }
        public EnFalseBottom FalseBottom { get; set; }
        /// <summary>Height of the filter bed including the false bottom (m).</summary>
        public double FilterBedTotalHeight { get; set; }
        public double GutterHeight { get; set; }
        public double SpareHeight { get; set; }
        public EnGrooveType GrooveType { get; set; }
        public EnFilterMaterialEspecification FilterMaterialEspecification { get; set; }
        /// <summary>Infiltration rate of the soil from the percolation test (L/m².day).</summary>
        public double InfiltrationRate { get; set; }
        public double DrainfieldDiameter { get; set; }
        public OpeningType Opening { get; set; }
        /// <summary>Diameter (circular) or smaller side (rectangular) of the inspection opening (m).</summary>
        public double OpeningSize { get; set; }
        #endregion

        #region Septic tank (NBR 7229)
        /// <summary>Contribution per unit C (L/day): typed in, or NBR 7229 Tabela 1.</summary>
        public double Contribution
        {
            get { return ContributionModel == EvictionsContributionModel.DAILY_CONSUMPTION ? DailyConsumption : CONTRIBUTION[(int)ContributionType]; }
        }

        public double FreshSludge
        {
            get { return SLUDGE[(int)ContributionType]; }
        }

        /// <summary>Total daily contribution N·C (L/day).</summary>
        public double DailyContribution
        {
            get { return Contributors * Contribution; }
        }

        /// <summary>Detention time by NBR 7229 Tabela 2 (24 h up to 1500 L/day, 2 h less per further 1500 L, 12 h over 9000).</summary>
        public T DetentionTime
        {
            get
            {
                int iBand = Math.Min(6, Math.Max(0, (int)Math.Ceiling(DailyContribution / 1500.0) - 1));
                T t;
                t._iHours = 24 - 2 * iBand;
                t._dDays = new[] { 1.00, 0.92, 0.83, 0.75, 0.67, 0.58, 0.50 }[iBand];
                return t;
            }
        }

        public int SludgeAccumulationRate
        {
            get { return SLUDGE_RATE[Math.Min(5, Math.Max(1, CleaningInterval)) - 1, Temperature <= 10 ? 0 : Temperature <= 20 ? 1 : 2]; }
        }

        /// <summary>Useful volume V = 1000 + N (C·T + K·Lf), in litres.</summary>
        public double SepticTankVolume
        {
            get { return 1000 + Contributors * (Contribution * DetentionTime._dDays + SludgeAccumulationRate * FreshSludge); }
        }

        /// <summary>Minimum useful depth by NBR 7229 Tabela 4 (1.20 m up to 6 m³, 1.50 m up to 10 m³, else 1.80 m).</summary>
        public double UsefulDepth
        {
            get { return SepticTankVolume <= 6000 ? 1.20 : SepticTankVolume <= 10000 ? 1.50 : 1.80; }
        }

        /// <summary>Internal diameter of a cylindrical tank at the useful depth (m).</summary>
        public double TankDiameter
        {
            get { return Math.Sqrt(4 * SepticTankVolume / 1000 / (Math.PI * UsefulDepth)); }
        }

        /// <summary>Internal length of a prismatic tank of width TankWidth at the useful depth (m).</summary>
        public double TankLength
        {
            get { return SepticTankVolume / 1000 / (UsefulDepth * TankWidth); }
        }

        /// <summary>NBR 7229: an inspection opening is at least 0.60 m across.</summary>
        public bool IsOpeningSufficient
        {
            get { return OpeningSize >= MIN_OPENING_SIZE; }
        }
        #endregion

        #region Anaerobic filter (NBR 13969)
        /// <summary>Detention time by NBR 13969 Tabela 4 (days).</summary>
        public double HydraulicRetentionTime
        {
            get
            {
                int iBand = Math.Min(6, Math.Max(0, (int)Math.Ceiling(DailyContribution / 1500.0) - 1));
                return FILTER_TIME[iBand, Temperature < 15 ? 0 : Temperature <= 25 ? 1 : 2];
            }
        }

        /// <summary>Useful volume of the bed Vu = 1.6·N·C·T, at least 1000 L.</summary>
        public double FilterBedVolume
        {
            get { return Math.Max(1000, 1.6 * DailyContribution * HydraulicRetentionTime); }
        }

        /// <summary>Water depth kept above the bed (m).</summary>
        public double FilterEnvironmentHeight
        {
            get { return WATER_ABOVE_BED; }
        }

        public double TotalHeightOfAnaerobicFilter
        {
            get { return FilterBedTotalHeight + FilterEnvironmentHeight + GutterHeight + SpareHeight; }
        }

        /// <summary>Bed area: useful volume over the bed height without the false bottom (m²).</summary>
        public double FilterArea
        {
            get { return FilterBedVolume / 1000 / (FilterBedTotalHeight - (FalseBottom == EnFalseBottom.USE ? FALSE_BOTTOM_HEIGHT : 0)); }
        }

        public double FilterDiameter
        {
            get { return Math.Sqrt(4 * FilterArea / Math.PI); }
        }

        /// <summary>Without a false bottom each distribution nozzle serves at most 3 m² of the bottom.</summary>
        public int NozzleNumber
        {
            get { return (int)Math.Ceiling(FilterArea / AREA_PER_NOZZLE); }
        }

        /// <summary>Collecting gutters at most 1.5 m apart across the filter.</summary>
        public int GrooveNumber
        {
            get { return (int)Math.Ceiling(FilterDiameter / GROOVE_SPACING); }
        }

        /// <summary>Holes of 2.5 cm at 15 cm centres over the bottom.</summary>
        public int HolesNumber
        {
            get { return (int)Math.Ceiling(FilterArea / (HOLE_SPACING * HOLE_SPACING)); }
        }

        public double HolesDiameter
        {
            get { return HOLE_DIAMETER; }
        }
        #endregion

        #region Final disposal (NBR 13969)
        /// <summary>Infiltration area needed: daily contribution over the soil's infiltration rate (m²).</summary>
        public double InfiltrationArea
        {
            get { return DailyContribution / InfiltrationRate; }
        }

        /// <summary>Infiltration trench length: only the bottom, 0.50 m wide, infiltrates (m).</summary>
        public double TrenchLength
        {
            get { return InfiltrationArea / 0.50; }
        }

        /// <summary>Useful wall height of a drainfield of DrainfieldDiameter, bottom counted too (m).</summary>
        public double DrainfieldHeight
        {
            get { return Math.Max(0, (InfiltrationArea - Math.PI * DrainfieldDiameter * DrainfieldDiameter / 4) / (Math.PI * DrainfieldDiameter)); }
        }
        #endregion
    }
}
