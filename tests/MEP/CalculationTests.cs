using System.IO;
using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model;
using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model.SiteNatures;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model.Data;
using PELRIMEX.MEP.Interface.Calculation.Rainwater;
using PELRIMEX.MEP.Interface.Calculation.Rainwater.Model;
using PELRIMEX.MEP.Interface.Calculation.SewageDisposal;
using PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model;
using Xunit;

namespace PELRIMEX.Tests.MEP
{
    [Collection("MEP resources")]
    public class CalculationTests
    {
        [Fact]
        public void ColdWaterTank_SplitsTheReserveByDistribution()
        {
            // 10 flats × 3 bedrooms × 2 persons × 200 L = 12000 L/day; 2 days = 24000 L;
            // pumped: lower 3/5 = 14400, upper 2/5 = 9600 + 6000 fire = 15600.
            var calc = new BRAVAFENColdWaterTankCalc { DailyUseMode = DailyUseCalcMode.SITE_NATURE, SiteNature = SiteNatureType.APARTMENT_BUILDING, Quantity = 10, SecondQuantity = 3, PerUnitUse = 200, ReserveDays = 2, FireReserve = 6000, DistributionType = ColdWaterTankDistributionType.INDIRECT_WITH_PUMP };
            Assert.Equal(12000, calc.DailyUse, 6);
            Assert.Equal(14400, calc.LowerReservoir, 6);
            Assert.Equal(15600, calc.UpperReservoir, 6);
            // Without pump all goes up (24000 + 6000); fed directly only the fire reserve is kept.
            calc.DistributionType = ColdWaterTankDistributionType.INDIRECT_WITHOUT_PUMP;
            Assert.Equal(30000, calc.UpperReservoir, 6);
            calc.DistributionType = ColdWaterTankDistributionType.DIRECT;
            Assert.Equal(6000, calc.UpperReservoir, 6);
            // Slaughterhouse: 4 large × 300 + 10 small × 150 = 2700 L/day.
            calc.SiteNature = SiteNatureType.SLAUGHTERHOUSE; calc.Quantity = 4; calc.SecondQuantity = 10;
            Assert.Equal(2700, calc.DailyUse, 6);
        }

        [Fact]
        public void HeadLoss_HazenWilliamsPlusFittings()
        {
            // Q = 2 L/s, D = 50 mm, plastic C = 140, L = 20 m: v = 0.002/(π·0.05²/4) = 1.0186 m/s;
            // J = 10.643·0.002^1.85·140^-1.85·0.05^-4.87 = 0.02510 m/m, Δh' = 0.5020 m;
            // 2 elbows 90° (0.9) + gate valve (0.2) + check valve (2.5): ΣK = 4.5, Δh'' = 4.5·v²/2g = 0.2380 m.
            var loss = new BRAVAFENHeadLoss("r") { Flow = 2, Diameter = 50, Material = BRAVAFENMaterialType.PLASTIC, Length = 20 };
            var fittings = BRAVAFENHydraulicPumpParser<BRAVAFENFittingType>.ParseFittings();
            Assert.Equal(25, fittings.Count);
            loss.Fittings.Add(new BRAVAFENFitting(fittings[(int)BRAVAFENFittingType.ELBOW_90], 2));
            loss.Fittings.Add(new BRAVAFENFitting(fittings[(int)BRAVAFENFittingType.GATE_VALVE], 1));
            loss.Fittings.Add(new BRAVAFENFitting(fittings[(int)BRAVAFENFittingType.CHECK_VALVE], 1));
            Assert.Equal(0.5020, loss.DeltaLine, 4);
            Assert.Equal(0.2380, loss.DeltaTwoLine, 4);
            Assert.Equal(0.7399, loss.Delta, 4);
            // A fitting of the same type counts as the same entry.
            Assert.Equal(0, loss.Fittings.IndexOf(new BRAVAFENFitting(fittings[(int)BRAVAFENFittingType.ELBOW_90], 5)));
            // Hman = 15 + 0 + 0.7399; P = 1000·0.002·15.7399/(75·0.6) = 0.6996 cv. Forchheimer 6 h/day: 1.3·√0.002·0.25^¼ = 41.11 mm.
            Assert.Equal(0.6996, BRAVAFENHydraulicPumpService.Power(2, BRAVAFENHydraulicPumpService.ManometricHead(15, new BRAVAFENHeadLoss("s"), loss), 0.6), 4);
            Assert.Equal(41.11, BRAVAFENHydraulicPumpService.DischargeDiameter(2, 6), 2);
        }

        [Fact]
        public void Rainwater_ChecksGutterAndConductor()
        {
            // Roof, I = 150 mm/h, A = 100 m²: Q = 150·100/60 = 250 L/min; square corner under 2 m: ×1.2 = 300.
            var calc = new BRAVAFENRainwaterCalc { Intensity = 150, Area = 100, GutterType = BRAVAFENGutterType.SEMICIRCULAR, SemicircularDiameter = BRAVAFENSemicircularGutterDiameter.V_100, GutterSlope = BRAVAFENGutterSlope.V_05, GutterCurve = BRAVAFENGutterCurveType.ANGLED_CORNER, GutterDistance = BRAVAFENGutterDistance.LESS_THAN_2M, HorizontalDiameter = BRAVAFENConductorHorizontalDiameter.V_100, HorizontalSlope = BRAVAFENConductorHorizontalSlope.V_05 };
            Assert.Equal(250, calc.Flow, 6);
            Assert.Equal(300, calc.GutterFlow, 6);
            // NBR 10844 Tabela 3: Ø100 at 0.5% carries 130 L/min; Tabela 4: conductor Ø100 at 0.5% carries 204 L/min.
            Assert.InRange(calc.GutterCapacity, 129, 131);
            Assert.False(calc.IsGutterSufficient);
            Assert.InRange(calc.HorizontalCapacity, 202, 205);
            Assert.False(calc.IsHorizontalSufficient);
            // Ø150 at 1%: 541 L/min (Tabela 3). Rectangular 200×100 mm at 0.5%: S = 0.02, Rh = 0.05, 60000·0.02/0.011·0.05^⅔·√0.005 = 1047 L/min.
            calc.SemicircularDiameter = BRAVAFENSemicircularGutterDiameter.V_150; calc.GutterSlope = BRAVAFENGutterSlope.V_10;
            Assert.InRange(calc.GutterCapacity, 538, 543);
            Assert.True(calc.IsGutterSufficient);
            calc.GutterType = BRAVAFENGutterType.RECTANGULAR; calc.GutterWidth = 200; calc.GutterHeight = 100; calc.GutterSlope = BRAVAFENGutterSlope.V_05;
            Assert.Equal(1046.9, calc.GutterCapacity, 1);
        }

        [Fact]
        public void Rainwater_AreaFromTheSurfaceShape()
        {
            // NBR 10844 Figura 2 on a = 6, b = 10, c = 4, h = 2 m: slanting (6 + 1)·10 = 70 m², trapezoid 7·(10 + 4)/2 = 49,
            // single wall 6·10/2 = 30, opposed walls of 10 and 2 m 6·8/2 = 24, adjacent walls √(36 + 100)·2/2 = 11.66; the typed area back when typed.
            var calc = new BRAVAFENRainwaterCalc { Area = 100, SurfaceA = 6, SurfaceB = 10, SurfaceC = 4, SurfaceH = 2, Surface = BRAVAFENContributionSurface.SLANTING };
            Assert.Equal(70, calc.Area, 6);
            Assert.Equal(70 / 60.0 * 150, calc.Flow, 6);
            calc.Surface = BRAVAFENContributionSurface.SLANTING_TRAPEZOID;
            Assert.Equal(49, calc.Area, 6);
            calc.Surface = BRAVAFENContributionSurface.FLAT_VERTICAL_SINGLE;
            Assert.Equal(30, calc.Area, 6);
            calc.Surface = BRAVAFENContributionSurface.OPPOSED_VERTICAL_FLAT_DOUBLE;
            Assert.Equal(24, calc.Area, 6);
            calc.Surface = BRAVAFENContributionSurface.VERTICAL_ADJACENT_PERPENDICULAR_FLAT;
            Assert.Equal(11.6619, calc.Area, 4);
            calc.Surface = BRAVAFENContributionSurface.TYPED;
            Assert.Equal(100, calc.Area, 6);
        }

        [Fact]
        public void Rainwater_StoresTheOutputsPerDocument()
        {
            string sName = "MEP test " + System.Guid.NewGuid();
            BRAVAFENRainwaterService.OnCurrentDocName = (ref string s) => s = sName;
            try
            {
                Assert.Empty(BRAVAFENRainwaterService.GetOutputs());
                var output = new BRAVAFENRainwaterOutput { Name = "Calha 1" };
                output.Calc.Surface = BRAVAFENContributionSurface.FLAT_HORIZONTAL; output.Calc.SurfaceA = 5; output.Calc.SurfaceB = 8;
                BRAVAFENRainwaterService.SaveOutputs(new System.Collections.Generic.List<BRAVAFENRainwaterOutput> { output });
                BRAVAFENRainwaterOutput read = Assert.Single(BRAVAFENRainwaterService.GetOutputs());
                Assert.Equal("Calha 1", read.Name);
                Assert.Equal(40, read.Calc.Area, 6);
                File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "PELRIMEX", "MEP", "Rainwater", sName + ".xml"));
            }
            finally
            {
                BRAVAFENRainwaterService.OnCurrentDocName = null;
            }
        }

        [Fact]
        public void SewageDisposal_SizesTankAndFilter()
        {
            // 5 persons, high standard (C 160, Lf 1): 800 L/day → T = 1 day (24 h); 1 year at 20 °C → K = 65;
            // V = 1000 + 5·(160·1 + 65·1) = 2125 L, depth 1.20 m. Filter: T = 1.00 day, Vu = 1.6·800·1 = 1280 L;
            // bed 1.20 − 0.60 false bottom = 0.60 m → area 2.1333 m², Ø 1.6481 m, 2 gutters; total 1.2 + 0.3 + 0.1 + 0.3 = 1.9 m.
            var calc = new SewageDisposalCalc();
            Assert.Equal(24, calc.DetentionTime._iHours);
            Assert.Equal(2125, calc.SepticTankVolume, 6);
            Assert.Equal(1.20, calc.UsefulDepth, 6);
            Assert.Equal(1280, calc.FilterBedVolume, 6);
            Assert.Equal(2.1333, calc.FilterArea, 4);
            Assert.Equal(1.6481, calc.FilterDiameter, 4);
            Assert.Equal(2, calc.GrooveNumber);
            Assert.Equal(1.9, calc.TotalHeightOfAnaerobicFilter, 6);
            // 20 persons: 3200 L/day → 0.83 day (20 h); 2 years at 8 °C → K = 134;
            // V = 1000 + 20·(160·0.83 + 134) = 6336 L → depth 1.50 m; filter below 15 °C: T = 1.00, Vu = 5120 L.
            calc.Contributors = 20; calc.CleaningInterval = 2; calc.Temperature = 8;
            Assert.Equal(20, calc.DetentionTime._iHours);
            Assert.Equal(6336, calc.SepticTankVolume, 6);
            Assert.Equal(1.50, calc.UsefulDepth, 6);
            Assert.Equal(5120, calc.FilterBedVolume, 6);
            // Typed consumption: 3 × 100 L = 300 L/day; the filter volume never goes under 1000 L.
            calc.ContributionModel = EvictionsContributionModel.DAILY_CONSUMPTION; calc.DailyConsumption = 100; calc.Contributors = 3;
            Assert.Equal(1000, calc.FilterBedVolume, 6);
            // Inspection opening: 0.60 m across is the least NBR 7229 accepts.
            Assert.True(calc.IsOpeningSufficient);
            calc.OpeningSize = 0.55;
            Assert.False(calc.IsOpeningSufficient);
        }

        [Fact]
        public void SewageDisposal_StoresOneCalculationPerDocument()
        {
            BRAVAFENHydraulicPumpService.CurrentDocName doc = (ref string s) => s = "MEP test " + System.Guid.NewGuid();
            BRAVAFENHydraulicPumpService.OnCurrentDocName = doc;
            try
            {
                Assert.Equal(5, BRAVAFENSewageDisposalService.GetModelCalc().Contributors);
                string sName = null;
                doc(ref sName);
                BRAVAFENHydraulicPumpService.OnCurrentDocName = (ref string s) => s = sName;
                BRAVAFENSewageDisposalService.SaveModelCalc(new SewageDisposalCalc { Contributors = 12, GrooveType = EnGrooveType.WITHOUT_SPILLWAY });
                SewageDisposalCalc calc = BRAVAFENSewageDisposalService.GetModelCalc();
                Assert.Equal(12, calc.Contributors);
                Assert.Equal(EnGrooveType.WITHOUT_SPILLWAY, calc.GrooveType);
                File.Delete(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "PELRIMEX", "MEP", "SewageDisposal", sName + ".xml"));
            }
            finally
            {
                BRAVAFENHydraulicPumpService.OnCurrentDocName = null;
            }
        }
    }
}
