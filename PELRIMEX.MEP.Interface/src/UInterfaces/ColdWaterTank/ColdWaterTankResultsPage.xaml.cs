/*
 * Builds the results control and asks BRAVAFENColdWaterTankService's OnDisablePosition callback,
 * if one is set, whether to hide btnPostion. The check runs only once, at construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank;

namespace PELRIMEX.MEP.Interface.UInterfaces.ColdWaterTank
{
    /// <summary>
    /// Interaction logic for ColdWaterTankResultsPage.xaml
    /// </summary>
    public partial class ColdWaterTankResultsPage : UserControl
    {        
        public ColdWaterTankResultsPage()
        {
            this.InitializeComponent();

            if (BRAVAFENColdWaterTankService.OnDisablePosition != null)
            {
                bool bDisable = false;
                BRAVAFENColdWaterTankService.OnDisablePosition(out bDisable);

                // Hidden keeps the button's layout space, so the surrounding controls do not
                // shift; Collapsed would remove it.
                if (bDisable)
                    btnPostion.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
