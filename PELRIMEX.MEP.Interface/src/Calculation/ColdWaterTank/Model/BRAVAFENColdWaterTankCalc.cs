using System;
using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model.SiteNatures;

namespace PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model
{
    /// <summary>
    /// Cold water reservoirs by NBR 5626: the daily use (typed in, or from the site's nature) times
    /// the reserve days (1 to 3), split 3/5 lower and 2/5 upper when pumped; the fire reserve
    /// goes to the upper reservoir. Volumes in litres.
    /// </summary>
    public class BRAVAFENColdWaterTankCalc
    {
        public const int PERSONS_PER_BEDROOM = 2;
        public const double LARGE_ANIMAL_USE = 300;
        public const double SMALL_ANIMAL_USE = 150;

        public BRAVAFENColdWaterTankCalc()
        {
            PerUnitUse = 150;
            ReserveDays = 1;
        }

        public ColdWaterTankDistributionType DistributionType { get; set; }
        public DailyUseCalcMode DailyUseMode { get; set; }
        /// <summary>Daily use typed in when DailyUseMode is MANUAL (L/day).</summary>
        public double ManualDailyUse { get; set; }
        public SiteNatureType SiteNature { get; set; }
        /// <summary>Units (SIMPLE_*), bedrooms (RESIDENCE), apartments (APARTMENT_BUILDING) or large animals (SLAUGHTERHOUSE).</summary>
        public double Quantity { get; set; }
        /// <summary>Bedrooms per apartment (APARTMENT_BUILDING) or small animals (SLAUGHTERHOUSE).</summary>
        public double SecondQuantity { get; set; }
        /// <summary>Use per unit or per person (L/day).</summary>
        public double PerUnitUse { get; set; }
        public int ReserveDays { get; set; }
        public double FireReserve { get; set; }

        public double DailyUse
        {
            get
            {
                if (DailyUseMode == DailyUseCalcMode.MANUAL)
                    return ManualDailyUse;
                switch (SiteNature)
                {
                    case SiteNatureType.SIMPLE_INTEGER: return Math.Floor(Quantity) * PerUnitUse;
                    case SiteNatureType.RESIDENCE: return PERSONS_PER_BEDROOM * Quantity * PerUnitUse;
                    case SiteNatureType.APARTMENT_BUILDING: return PERSONS_PER_BEDROOM * SecondQuantity * Quantity * PerUnitUse;
                    case SiteNatureType.SLAUGHTERHOUSE: return Quantity * LARGE_ANIMAL_USE + SecondQuantity * SMALL_ANIMAL_USE;
                    default: return Quantity * PerUnitUse;
                }
            }
        }

        /// <summary>Water kept for use, none when the network feeds the points directly.</summary>
        public double TotalReserve
        {
            get { return DistributionType == ColdWaterTankDistributionType.DIRECT ? 0 : DailyUse * Math.Min(3, Math.Max(1, ReserveDays)); }
        }

        public double LowerReservoir
        {
            get { return DistributionType == ColdWaterTankDistributionType.INDIRECT_WITH_PUMP ? TotalReserve * 3 / 5 : 0; }
        }

        public double UpperReservoir
        {
            get { return TotalReserve - LowerReservoir + FireReserve; }
        }
    }
}
