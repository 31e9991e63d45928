using System;
using System.Windows;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model;
using PELRIMEX.MEP.Interface.UInterfaces.HydraulicPump.ViewModel;

namespace PELRIMEX.MEP.Interface.UInterfaces.HydraulicPump
{
    /// <summary>
    /// Length and fittings of one line; the view model edits the head loss in place, so OK and
    /// Close both only close the dialog.
    /// </summary>
    public partial class HydraulicPumpHeadLossWindow : Window
    {
        public HydraulicPumpHeadLossWindow(BRAVAFENHeadLoss oHeadLoss)
        {
            this.InitializeComponent();

            HydraulicPumpHeadLossWindowVM oVM = new HydraulicPumpHeadLossWindowVM(oHeadLoss);
            oVM.RequestClose += this.OnViewModelRequestClose;
            oVM.RequestOK += this.OnViewModelRequestClose;
            this.DataContext = oVM;
        }

        private void OnViewModelRequestClose(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
