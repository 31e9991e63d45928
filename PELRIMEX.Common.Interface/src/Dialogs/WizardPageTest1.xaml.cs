/*
 * Code-behind for a user control that only loads its XAML layout and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;

namespace PELRIMEX.Common.Interface.Dialogs
{
    /// <summary>
    /// Interaction logic for WizardPageTest1.xaml
    /// </summary>
    public partial class WizardPageTest1 : UserControl
    {
        public WizardPageTest1()
        {
            InitializeComponent();
        }


    }
}
