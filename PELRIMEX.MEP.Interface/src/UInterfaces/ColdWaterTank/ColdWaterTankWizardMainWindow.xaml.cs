using System.Windows;
using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank;
using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model;

namespace PELRIMEX.MEP.Interface.UInterfaces.ColdWaterTank
{
    /// <summary>
    /// Cold water tank wizard: its pages edit one BRAVAFENColdWaterTankCalc, the window's
    /// DataContext, and the results page reads the reservoir volumes from it.
    /// </summary>
    public partial class ColdWaterTankWizardMainWindow : Window
    {
        public ColdWaterTankWizardMainWindow()
        {
            this.InitializeComponent();

            string sDocName = "Document";
            if (BRAVAFENColdWaterTankService.OnCurrentDocName != null)
                BRAVAFENColdWaterTankService.OnCurrentDocName(ref sDocName);
            this.Title = "Reservatórios de água fria - " + sDocName;
            this.DataContext = new BRAVAFENColdWaterTankCalc();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
