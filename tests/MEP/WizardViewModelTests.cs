/*
 * Drives the view models behind the hydraulic pump, rainwater and sewage disposal dialogs without
 * opening windows. The tests execute commands and set properties, then read back the model objects
 * the view models write to. The pump tests compare head losses to four decimals against
 * hand-worked values. The wizard test checks that confirming yields a result and cancelling clears
 * it, and the culture test checks how typed heights are parsed.
 */
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model;
using PELRIMEX.MEP.Interface.Calculation.Rainwater.Model;
using PELRIMEX.MEP.Interface.Calculation.SewageDisposal.Model;
using PELRIMEX.MEP.Interface.UInterfaces.HydraulicPump.ViewModel;
using PELRIMEX.MEP.Interface.UInterfaces.RainWater.ViewModel;
using PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal.ViewModel;
using Xunit;

namespace PELRIMEX.Tests.MEP
{
    // Shares the static Resources.Culture with CalculationTests, which switches it to pt-BR.
    [Collection("MEP resources")]
    public class WizardViewModelTests
    {
        [Fact]
        public void HeadLossDialog_MergesAndDeletesFittings()
        {
            // Q = 2 L/s in Ø50 mm: v²/2g = 0.05288 m; 2 + 3 elbows 90° merge into one entry of 5: Δh'' = 5·0.9·0.05288 = 0.2380 m.
            var loss = new BRAVAFENHeadLoss("s") { Flow = 2, Diameter = 50 };
            // Adding the same fitting type twice raises the quantity of one entry instead of
            // adding a second one.
            var vm = new HydraulicPumpHeadLossWindowVM(loss) { FittingType = BRAVAFENFittingType.ELBOW_90, Quantity = 2 };
            vm.Add.Execute(null);
            vm.Quantity = 3;
            vm.Add.Execute(null);
            Assert.Single(loss.Fittings);
            Assert.Equal(5, loss.Fittings[0].Quantity);
            Assert.Equal(0.2380, vm.DeltaTwoLine, 4);
            // The symbol ends with the name given to the head loss, here "s".
            Assert.Equal("∆h''s", vm.DeltaSymbolTwoLine);
            // Delete stays disabled until a fitting is selected. Deleting the first row also
            // removes it from the model's Fittings list.
            Assert.False(vm.Delete.CanExecute(null));
            vm.SelectedFitting = vm.HeadLossFittings[0];
            vm.Delete.Execute(null);
            Assert.Empty(loss.Fittings);
        }

        [Fact]
        public void PumpWindow_PassesFlowDiameterAndMaterialToBothLines()
        {
            // Q = 2 L/s, plastic Ø50, 20 m of discharge: Δhr = 0.5020 m (as in HeadLoss_HazenWilliamsPlusFittings), no suction length: Hman = 15.5020 m.
            var vm = new HydraulicPumpMainWindowVM { Flow = 2, SuctionDiameter = 50, DischargeDiameter = 50, Material = BRAVAFENMaterialType.PLASTIC, GeometricHeight = 15 };
            int iRaised = 0;
            // Counts every PropertyChanged raised after construction.
            vm.PropertyChanged += (s, e) => iRaised++;
            vm.Discharge.Length = 20;
            vm.Refresh();
            // A single Refresh raises one notification, even though several derived values change
            // with the discharge length.
            Assert.Equal(1, iRaised);
            // The window's flow and material reach the suction line as well as the discharge line.
            Assert.Equal(2, vm.Suction.Flow);
            Assert.Equal(BRAVAFENMaterialType.PLASTIC, vm.Suction.Material);
            // No suction length is set, so the suction loss is zero.
            Assert.Equal(0, vm.SuctionDelta, 6);
            Assert.Equal(0.5020, vm.DischargeDelta, 4);
            Assert.Equal(15.5020, vm.ManometricHead, 4);
        }

        [Fact]
        public void Wizards_GiveAResultOnlyWhenConfirmed()
        {
            var sewage = new OFCSDWizardMainWindowVM(new SewageDisposalCalc());
            int iClosed = 0;
            sewage.RequestClose += (s, e) => iClosed++;
            // Finish and Cancel each raise RequestClose. Finish leaves the calculation readable,
            // Cancel sets it to null, and the two closes give a count of 2.
            sewage.Finish.Execute(null);
            Assert.NotNull(sewage.SewageDisposalCalc);
            sewage.Cancel.Execute(null);
            Assert.Null(sewage.SewageDisposalCalc);
            Assert.Equal(2, iClosed);

            var rain = new RainwaterWizardMainWindowVM(new BRAVAFENRainwaterCalc());
            // OK stays disabled until a name is entered.
            Assert.False(rain.OK.CanExecute(null));
            rain.Name = "Calha 1";
            rain.OK.Execute(null);
            Assert.Equal("Calha 1", rain.RainwaterOutput.Name);
            // Passing an existing output opens the wizard in EDIT mode, and cancelling the edit
            // still clears the output.
            var edit = new RainwaterWizardMainWindowVM(rain.RainwaterOutput);
            Assert.Equal(RainwaterRunMode.EDIT, edit.RunMode);
            edit.Cancel.Execute(null);
            Assert.Null(edit.RainwaterOutput);
        }

        [Fact]
        public void SewageHeights_AreReadInTheCultureTheyAreShownIn()
        {
            // Shown in pt-BR (the UI culture) while the thread's culture is en-US: "1,50" is 1.5 m, not 150.
            var objOldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var objOldUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("pt-BR");
            try
            {
                var calc = new SewageDisposalCalc();
                // The setters parse the strings into the calculation's doubles. The getter gives
                // back "1,50", with the comma and both decimals.
                var vm = new SewageDisposalComplementaryTreatmentVM(calc) { FilterBedTotalHeight = "1,50", GutterHeight = "0,15", SpareHeight = "0,25" };
                Assert.Equal(1.5, calc.FilterBedTotalHeight, 6);
                Assert.Equal(0.15, calc.GutterHeight, 6);
                Assert.Equal(0.25, calc.SpareHeight, 6);
                Assert.Equal("1,50", vm.FilterBedTotalHeight);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = objOldCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = objOldUICulture;
            }
        }
    }
}
