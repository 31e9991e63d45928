/*
 * Code-behind for a wizard page user control whose constructor only loads the layout defined in
 * its XAML.
 */
using System.Windows.Controls;
using System.Windows;

namespace PELRIMEX.MEP.Interface.UInterfaces.SewageDisposal
{
    /// <summary>
    /// SewageDisposalGeometryPage.xaml 的交互逻辑
    /// </summary>
    public partial class SewageDisposalGeometryPage : UserControl
    {
        public SewageDisposalGeometryPage()
        {
            InitializeComponent();
        }
    }
}
