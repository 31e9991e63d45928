/*
 * Code-behind for a wizard page user control that only loads its XAML layout and holds no logic of
 * its own.
 */
using System.Windows.Controls;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal
{
    /// <summary>
    /// SewageDisposalFinalDisposalPage.xaml 的交互逻辑
    /// </summary>
    public partial class SewageDisposalFinalDisposalPage : UserControl
    {
        public SewageDisposalFinalDisposalPage()
        {
            InitializeComponent();
        }
    }
}
