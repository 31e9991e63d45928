/*
 * Code-behind for a wizard dialog that starts either from a BRAVAFENRainwaterCalc or from an
 * existing BRAVAFENRainwaterOutput. Either one is passed to a new RainwaterWizardMainWindowVM,
 * which becomes the DataContext. When the view model raises RequestClose, the dialog result is
 * true only if the view model holds an output, and callers read that output through Result.
 */
namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater
{
    using System;
    using System.Windows;

    using PELRIMEX.Common.Interface;
    using PELRIMEX.MEP.Interface.Calculation.Rainwater.Model;
    using PELRIMEX.MEP.Interface.UInterfaces.RainWater.ViewModel;

    /// <summary>
    /// Interaction logic for RainwaterWizardMainWindow.xaml
    /// </summary>
    public partial class RainwaterWizardMainWindow : Window
    {
        private readonly RainwaterWizardMainWindowVM _oRainwaterWizardMainWindowVM;

        public RainwaterWizardMainWindow(BRAVAFENRainwaterCalc oRainwaterCalc)
        {
            _ = DialogAutoPositioner.AttachPositionerToWindow(this);

            //Create and link ViewModel
            this._oRainwaterWizardMainWindowVM = new RainwaterWizardMainWindowVM(oRainwaterCalc);
            this._oRainwaterWizardMainWindowVM.RequestClose += this.OnViewModelRequestClose;
            // The DataContext is set before InitializeComponent, so the bindings in the XAML find
            // the view model as soon as they are created.
            this.DataContext = this._oRainwaterWizardMainWindowVM;

            this.InitializeComponent();
        }

        public RainwaterWizardMainWindow(BRAVAFENRainwaterOutput oRainwaterOutput)
        {
            _ = DialogAutoPositioner.AttachPositionerToWindow(this);


            //Create and link ViewModel
            this._oRainwaterWizardMainWindowVM = new RainwaterWizardMainWindowVM(oRainwaterOutput);
            this._oRainwaterWizardMainWindowVM.RequestClose += this.OnViewModelRequestClose;
            this.DataContext = this._oRainwaterWizardMainWindowVM;

            this.InitializeComponent();
        }

        ~RainwaterWizardMainWindow()
        {
            this._oRainwaterWizardMainWindowVM.RequestClose -= this.OnViewModelRequestClose;
        }

        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog. A null RainwaterOutput
            // gives false and any other value gives true.
            this.DialogResult = this.Result != null;
        }

        /// <summary>
        /// Reads the view model's value on each call, so it reflects the state at the time of the
        /// read.
        /// </summary>
        public BRAVAFENRainwaterOutput Result => this._oRainwaterWizardMainWindowVM.RainwaterOutput;
    }
}
