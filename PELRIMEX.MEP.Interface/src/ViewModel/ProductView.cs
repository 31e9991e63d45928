/*
 * Keeps the product list as a single ObservableCollection for the object's lifetime, so
 * InitProducts refills it in place and existing bindings keep working. Styles, SelectedProduct and
 * CurrentStyle raise PropertyChanged under their own names when set. Products has no setter, and
 * the collection's own change events update the view.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PELRIMEX.MEP.Interface.ViewModel
{
    /// <summary>
    /// What MEP_Products binds to: the products offered, the styles to pick from and the picks.
    /// </summary>
    public class ProductView : INotifyPropertyChanged
    {
        private ObservableCollection<ProductProxy> _lstProducts = new ObservableCollection<ProductProxy>();
        private List<StyleProxy> _lstStyles = new List<StyleProxy>();
        private ProductProxy _objSelectedProduct;
        private StyleProxy _objCurrentStyle;

        public ObservableCollection<ProductProxy> Products
        {
            get { return _lstProducts; }
        }

        public List<StyleProxy> Styles
        {
            get { return _lstStyles; }
            // Styles is a plain List, so adding items to it raises nothing. A new list must be
            // assigned for the view to see a change.
            set { _lstStyles = value; FirePropertyChanged("Styles"); }
        }

        public ProductProxy SelectedProduct
        {
            get { return _objSelectedProduct; }
            set { _objSelectedProduct = value; FirePropertyChanged("SelectedProduct"); }
        }

        public StyleProxy CurrentStyle
        {
            get { return _objCurrentStyle; }
            set { _objCurrentStyle = value; FirePropertyChanged("CurrentStyle"); }
        }

        /// <summary>
        /// Replaces the products with the given ones, in their order.
        /// </summary>
        public void InitProducts(IEnumerable<ProductProxy> products)
        {
            // The input is copied first so it is enumerated once, before Clear. If products were a
            // view over _lstProducts itself, clearing first would leave nothing to add.
            // SelectedProduct is left unchanged here.
            List<ProductProxy> lst = new List<ProductProxy>(products);
            _lstProducts.Clear();
            foreach (ProductProxy objProduct in lst)
            {
                _lstProducts.Add(objProduct);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
