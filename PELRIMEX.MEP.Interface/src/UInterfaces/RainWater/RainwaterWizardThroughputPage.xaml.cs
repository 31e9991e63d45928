/*
 * Code-behind for the throughput wizard page, which only loads its XAML through
 * InitializeComponent and adds no logic of its own.
 */
namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for RainwaterWizardThroughputPage.xaml
    /// </summary>
    public partial class RainwaterWizardThroughputPage : UserControl
    {
        public RainwaterWizardThroughputPage()
        {
            this.InitializeComponent();
        }
    }
}
