/*
 * Code-behind that only builds the user control from its XAML; all content and bindings live in
 * the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;


namespace PELRIMEX.MEP.Interface.UInterfaces.ColdWaterTank
{
    /// <summary>
    /// Interaction logic for ColdWaterTankDailyUsePage.xaml
    /// </summary>
    public partial class ColdWaterTankDailyUsePage : UserControl
    {
        public ColdWaterTankDailyUsePage()
        {
            this.InitializeComponent();
        }
    }
}
