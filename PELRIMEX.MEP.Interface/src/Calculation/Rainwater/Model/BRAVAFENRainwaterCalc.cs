using System;

namespace PELRIMEX.MEP.Interface.Calculation.Rainwater.Model
{
    /// <summary>
    /// Rainwater gutter and horizontal conductor check by NBR 10844: design flow Q = C·I·A/60
    /// (L/min), raised by the Tabela 2 coefficient for a bend near the outlet; capacities by
    /// Manning, Q = 60000·(S/n)·Rh^(2/3)·i^(1/2) with n = 0.011, gutters running full, conductors
    /// at 2/3 of the diameter (as Tabelas 3 and 4).
    /// </summary>
    public class BRAVAFENRainwaterCalc
    {
        public const double ROUGHNESS = 0.011;
        // Runoff coefficient in BRAVAFENSurfaceType order (roofs take all rain, NBR 10844).
        private static readonly double[] RUNOFF = { 1.00, 0.95, 0.85, 0.95, 0.10, 0.20 };
        private static readonly double[] GUTTER_SLOPE = { 0.005, 0.01, 0.02 };
        private static readonly double[] CONDUCTOR_SLOPE = { 0.005, 0.01, 0.02, 0.04 };
        private static readonly double[] GUTTER_DIAMETER = { 100, 125, 150, 200 };
        private static readonly double[] CONDUCTOR_DIAMETER = { 50, 75, 100, 125, 150, 200, 250, 300 };

        private double _dArea;

        public BRAVAFENRainwaterCalc()
        {
            Intensity = 150;
            GutterDistance = BRAVAFENGutterDistance.MORE_THAN_4M;
        }

        /// <summary>Design rain intensity I (mm/h).</summary>
        public double Intensity { get; set; }
        public BRAVAFENContributionSurface Surface { get; set; }
        /// <summary>Dimensions of the surface shape (m): a and c along the gutter or the sides, b across, h the rise.</summary>
        public double SurfaceA { get; set; }
        public double SurfaceB { get; set; }
        public double SurfaceC { get; set; }
        public double SurfaceH { get; set; }

        /// <summary>
        /// Contribution area A (m²): typed in, or by NBR 10844 Figura 2 from the surface's dimensions
        /// (rain falling at 2 horizontal to 1 vertical, so a rise or a wall counts for half).
        /// </summary>
        public double Area
        {
            get
            {
                switch (Surface)
                {
                    case BRAVAFENContributionSurface.FLAT_HORIZONTAL: return SurfaceA * SurfaceB;
                    case BRAVAFENContributionSurface.SLANTING: return (SurfaceA + SurfaceH / 2) * SurfaceB;
                    case BRAVAFENContributionSurface.SLANTING_TRAPEZOID: return (SurfaceA + SurfaceH / 2) * (SurfaceB + SurfaceC) / 2;
                    case BRAVAFENContributionSurface.SLANTING_TRIANGULAR: return (SurfaceA + SurfaceH / 2) * SurfaceB / 2;
                    case BRAVAFENContributionSurface.FLAT_VERTICAL_SINGLE:
                    case BRAVAFENContributionSurface.OPPOSED_VERTICAL_FLAT_SIMPLE: return SurfaceA * SurfaceB / 2;
                    case BRAVAFENContributionSurface.OPPOSED_VERTICAL_FLAT_DOUBLE: return SurfaceA * Math.Abs(SurfaceB - SurfaceH) / 2;
                    case BRAVAFENContributionSurface.VERTICAL_ADJACENT_PERPENDICULAR_FLAT: return Math.Sqrt(SurfaceA * SurfaceA + SurfaceB * SurfaceB) * SurfaceH / 2;
                    default: return _dArea;
                }
            }
            set { _dArea = value; }
        }
        public BRAVAFENSurfaceType SurfaceType { get; set; }
        public BRAVAFENGutterType GutterType { get; set; }
        public BRAVAFENGutterSlope GutterSlope { get; set; }
        public BRAVAFENSemicircularGutterDiameter SemicircularDiameter { get; set; }
        /// <summary>Rectangular gutter width and water height (mm).</summary>
        public double GutterWidth { get; set; }
        public double GutterHeight { get; set; }
        public BRAVAFENGutterCurveType GutterCurve { get; set; }
        public BRAVAFENGutterDistance GutterDistance { get; set; }
        public BRAVAFENConductorHorizontalDiameter HorizontalDiameter { get; set; }
        public BRAVAFENConductorHorizontalSlope HorizontalSlope { get; set; }

        public double Flow
        {
            get { return RUNOFF[(int)SurfaceType] * Intensity * Area / 60; }
        }

        /// <summary>NBR 10844 Tabela 2: square/rounded corner 1.2/1.1 under 2 m from the outlet, 1.1/1.05 from 2 to 4 m.</summary>
        public double CurveCoefficient
        {
            get
            {
                if (GutterDistance == BRAVAFENGutterDistance.MORE_THAN_4M)
                    return 1.0;
                bool bNear = GutterDistance == BRAVAFENGutterDistance.LESS_THAN_2M;
                return GutterCurve == BRAVAFENGutterCurveType.ANGLED_CORNER ? (bNear ? 1.2 : 1.1) : (bNear ? 1.1 : 1.05);
            }
        }

        public double GutterFlow
        {
            get { return Flow * CurveCoefficient; }
        }

        public double GutterCapacity
        {
            get
            {
                double dSlope = GUTTER_SLOPE[(int)GutterSlope];
                if (GutterType == BRAVAFENGutterType.RECTANGULAR)
                    return Manning(GutterWidth * GutterHeight / 1e6, (GutterWidth + 2 * GutterHeight) / 1000, dSlope);
                double dD = GUTTER_DIAMETER[(int)SemicircularDiameter] / 1000;
                return Manning(Math.PI * dD * dD / 8, Math.PI * dD / 2, dSlope);
            }
        }

        public bool IsGutterSufficient
        {
            get { return GutterCapacity >= GutterFlow; }
        }

        public double HorizontalCapacity
        {
            get { return ConductorCapacity(CONDUCTOR_DIAMETER[(int)HorizontalDiameter], CONDUCTOR_SLOPE[(int)HorizontalSlope]); }
        }

        public bool IsHorizontalSufficient
        {
            get { return HorizontalCapacity >= Flow; }
        }

        private static double ConductorCapacity(double dDiameter, double dSlope)
        {
            double dD = dDiameter / 1000;
            double dTheta = 2 * Math.Acos(1 - 2 * (2.0 / 3));
            return Manning(dD * dD / 8 * (dTheta - Math.Sin(dTheta)), dTheta * dD / 2, dSlope);
        }

        private static double Manning(double dSection, double dWetPerimeter, double dSlope)
        {
            return 60000 * dSection / ROUGHNESS * Math.Pow(dSection / dWetPerimeter, 2.0 / 3) * Math.Sqrt(dSlope);
        }
    }
}
