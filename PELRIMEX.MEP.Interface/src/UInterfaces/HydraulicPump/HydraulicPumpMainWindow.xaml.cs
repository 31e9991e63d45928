/*
 * Puts the pump sizing view model in the DataContext and titles the window with the current
 * document's name when the service's OnCurrentDocName hook is set, otherwise with "Document". The
 * suction and discharge buttons each open the modal head loss dialog on that line's
 * BRAVAFENHeadLoss. The dialog edits the line in place.
 */
using System.Windows;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump.Model;
using PELRIMEX.MEP.Interface.UInterfaces.HydraulicPump.ViewModel;

namespace PELRIMEX.MEP.Interface.UInterfaces.HydraulicPump
{
    /// <summary>
    /// Pump sizing window; each line's length and fittings are edited in the head loss dialog.
    /// </summary>
    public partial class HydraulicPumpMainWindow : Window
    {
        private readonly HydraulicPumpMainWindowVM _oVM;

        public HydraulicPumpMainWindow()
        {
            this.InitializeComponent();

            string sDocName = "Document";
            if (BRAVAFENHydraulicPumpService.OnCurrentDocName != null)
                BRAVAFENHydraulicPumpService.OnCurrentDocName(ref sDocName);
            this.Title = "Bombeamento - " + sDocName;
            this.DataContext = _oVM = new HydraulicPumpMainWindowVM();
        }

        private void ShowHeadLoss(BRAVAFENHeadLoss oHeadLoss)
        {
            new HydraulicPumpHeadLossWindow(oHeadLoss) { Owner = this }.ShowDialog();
            // ShowDialog blocks until the dialog closes. The dialog's edits to the line raise
            // nothing on this view model, so Refresh is needed for the bound results to show the
            // new losses.
            _oVM.Refresh();
        }

        private void btnSuction_Click(object sender, RoutedEventArgs e)
        {
            ShowHeadLoss(_oVM.Suction);
        }

        private void btnDischarge_Click(object sender, RoutedEventArgs e)
        {
            ShowHeadLoss(_oVM.Discharge);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
