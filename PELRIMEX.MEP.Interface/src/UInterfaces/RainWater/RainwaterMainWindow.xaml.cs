/*
 * Code-behind for a window that creates a RainwaterMainWindowVM and makes it the DataContext. It
 * passes the list's selected item to the view model's OutputSelected and closes itself when the
 * view model raises RequestClose.
 */
namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    using PELRIMEX.Common.Interface;
    using PELRIMEX.MEP.Interface.Calculation.Rainwater.Model;
    using PELRIMEX.MEP.Interface.UInterfaces.RainWater.ViewModel;

    /// <summary>
    /// Interaction logic for RainwaterMainWindow.xaml
    /// </summary>
    public partial class RainwaterMainWindow : Window
    {
        /// <summary>
        /// Created once in the constructor and used by both the selection handler and the close
        /// subscription.
        /// </summary>
        private readonly RainwaterMainWindowVM _objRainwaterMainWindowVM;

        public RainwaterMainWindow()
        {
            _ = DialogAutoPositioner.AttachPositionerToWindow(this);

            this.InitializeComponent();

            //Create and link ViewModel
            this._objRainwaterMainWindowVM = new RainwaterMainWindowVM();
            // The view model has no reference to the window, so raising RequestClose runs
            // OnViewModelRequestClose, which calls Close.
            this._objRainwaterMainWindowVM.RequestClose += this.OnViewModelRequestClose;
            this.DataContext = this._objRainwaterMainWindowVM;
        }

        ~RainwaterMainWindow()
        {
            // Removes the same handler that the constructor added, when the window is finalized.
            this._objRainwaterMainWindowVM.RequestClose -= this.OnViewModelRequestClose;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection that is empty or not an BRAVAFENRainwaterOutput sets the output to null.
            this._objRainwaterMainWindowVM.OutputSelected = this.lstOutputs.SelectedItem as BRAVAFENRainwaterOutput;
        }

        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            this.Close();
        }        
    }
}
