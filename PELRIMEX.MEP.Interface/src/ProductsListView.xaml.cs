using System.Windows.Controls;

namespace PELRIMEX.MEP.Interface
{
    /// <summary>
    /// The product list of MEP_Products: a ListView over the product view's Products, whose View
    /// is one of the tileView, iconView and gridView resources.
    /// </summary>
    public partial class ProductsListView : UserControl
    {
        public ProductsListView()
        {
            InitializeComponent();
        }

        public ViewBase View
        {
            get { return lvCustom.View; }
            set { lvCustom.View = value; }
        }

        public object SelectedItem
        {
            get { return lvCustom.SelectedItem; }
        }
    }
}
