using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using PELRIMEX.MEP.Interface;

namespace PELRIMEX.Presentation.Entities
{
    /// <summary>
    /// Property grid of the style dialog: lists the bound StyleView's properties and hands each
    /// value the user picks to StyleChanged, then shows the style it returns.
    /// </summary>
    public partial class PropertyDataGrid : UserControl
    {
        public event MEP.Interface.PropertyChanged StyleChanged;

        public PropertyDataGrid()
        {
            InitializeComponent();
        }

        public void SortByName()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(lvProperties.ItemsSource);
            if (view == null)
                return;
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
        }

        private void cmbValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            PropertyProxy property = combo.DataContext as PropertyProxy;
            // Only a pick by the user counts, not the value the binding shows on load.
            if (property == null || StyleChanged == null || !(combo.IsDropDownOpen || combo.IsKeyboardFocusWithin))
                return;
            string sValue = combo.SelectedItem as string;
            if (sValue == null || sValue == property.Value)
                return;

            StyleProxy style = StyleChanged(property.ID, sValue);
            StyleView styleView = DataContext as StyleView;
            if (style != null && styleView != null)
            {
                styleView.CurrentStyle = style;
                styleView.CurrentProperties = style.Properties;
                SortByName();
            }
        }
    }
}
