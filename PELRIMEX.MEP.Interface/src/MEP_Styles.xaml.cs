/*
 * A WPF window for browsing styles by supplier, line and style and for editing a style's
 * properties. All selection state lives in StyleService.CurrentStyleView, which the constructor
 * creates if needed and binds as DataContext. Each selection handler writes the chosen lines,
 * line, style or properties back into that shared view. Edits in propDataGrid pass through
 * StyleChanged to the static OnUpdateStyle callback, which returns the updated style. The supplier
 * handlers index into the ObservableCollection<SupplierProxy> held in cmbSuppliers.Tag, so that
 * Tag must be set before they run.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Globalization;
using System.Collections.ObjectModel;
using System;
using PELRIMEX.Presentation.Entities;
using PELRIMEX.Interface.Localization;

namespace PELRIMEX.MEP.Interface
{
    public partial class MEP_Styles : Window
    {
        /// <summary>
        /// Callback shape: the ID of the edited property and its new text go in, and the resulting
        /// style comes back through the out parameter.
        /// </summary>
        public delegate void UpdateStyle(string sPropertyIDChanged, string sPropertyValue, out StyleProxy styleProxy);
        /// <summary>
        /// Static, so one callback serves every window instance; StyleChanged invokes it without a
        /// null check, so it must be assigned before any grid edit.
        /// </summary>
        public static UpdateStyle OnUpdateStyle;

        public event PropertyChangedEventHandler PropertyChanged;

        public MEP_Styles()
        {
            InitializeComponent();

            // Wraps StyleChanged so the grid can request a style update and receive the resulting
            // StyleProxy back.
            PropertyChanged propChanged = new PropertyChanged(StyleChanged);

            propDataGrid.StyleChanged += propChanged;

            // Initializes data for user interface

            if (StyleService.CurrentStyleView == null)
            {
                // Runs only when no view exists yet, so reopening the window keeps the earlier
                // view and its selections.
                StyleService.Initialize();
            }

            this.DataContext = StyleService.CurrentStyleView;

            // Rebuilds the localization culture from the name of the current UI culture.
            LocalizationManager.UICulture = new CultureInfo(CultureInfo.CurrentUICulture.ToString());
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private StyleProxy StyleChanged(string sPropertyIDChanged, string sPropertyValue)
        {
            StyleProxy style = null;
            // The returned style is whatever the callback assigned to its out parameter.
            MEP_Styles.OnUpdateStyle(sPropertyIDChanged, sPropertyValue, out style);

            return style;            
        }

        private void trvLine_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeView tree = sender as TreeView;
            // A selected node that is not a LineProxy sets CurrentLine to null.
            StyleService.CurrentStyleView.CurrentLine = tree.SelectedItem as LineProxy;
        }

        private void btnAddStyle_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnRemoveStyle_Click(object sender, RoutedEventArgs e)
        {

        }

        private void lvStyles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first, so a selection that is not a StyleProxy leaves the grid with no
            // properties.
            StyleService.CurrentStyleView.CurrentProperties = null;

            ListView list = sender as ListView;

            StyleProxy style = list.SelectedItem as StyleProxy;

            if (style != null)
            {
                StyleService.CurrentStyleView.CurrentStyle = style;
                StyleService.CurrentStyleView.CurrentProperties = style.Properties;
            }

            // Sorts on every selection change, including when the properties were just cleared.
            propDataGrid.SortByName();
        }

        private void cmbSuppliers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;

            ObservableCollection<SupplierProxy> suppliers = 
                combo.Tag as ObservableCollection<SupplierProxy>;

            // SelectedIndex must be a valid index into the Tag collection; -1 throws
            // ArgumentOutOfRangeException.
            StyleService.CurrentStyleView.CurrentLines = 
                suppliers[combo.SelectedIndex].Lines;

            // When SetLastLineSelected returns false and the supplier has lines, the first line is
            // used and its first style is marked selected.
            if (!StyleService.SetLastLineSelected() &&
                StyleService.CurrentStyleView.CurrentLines.Count > 0)
            {
                StyleService.CurrentStyleView.CurrentLine =
                    StyleService.CurrentStyleView.CurrentLines[0];

                if (StyleService.CurrentStyleView.CurrentLine.Styles.Count > 0)
                {
                    StyleService.CurrentStyleView.CurrentLine.Styles[0].IsSelected = true;
                }
            }

            // Brings lvLines in line with CurrentLine, matching by name.
            SelectLineOnList();
        }

        private void lvLines_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LineProxy line = lvLines.SelectedItem as LineProxy;

            if (line == null)
            {
                return;
            }

            // Lines with no styles change nothing in the shared view.
            if (line.Styles.Count == 0)
            {
                return;
            }

            // Choosing a line always picks its first style, then sets the style, its parent line
            // and its properties, in that order.
            StyleProxy style = line.Styles[0];

            if (style != null)
            {
                style.IsSelected = true;
                StyleService.CurrentStyleView.CurrentStyle = style;
                StyleService.CurrentStyleView.CurrentLine = style.Parent;
                StyleService.CurrentStyleView.CurrentProperties = style.Properties;
            }
        }

        private void cmbSuppliers_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the last supplier that has been selected.
            if (StyleService.SetLastSupplierSelected() &&
                (cmbSuppliers.Tag as ObservableCollection<SupplierProxy>).Count >
                    StyleService.CurrentStyleView.SupplierSelIndex)
            {
                cmbSuppliers.SelectedIndex = StyleService.CurrentStyleView.SupplierSelIndex;

                StyleService.CurrentStyleView.CurrentLines =
                    (cmbSuppliers.Tag as ObservableCollection<SupplierProxy>)[
                        StyleService.CurrentStyleView.SupplierSelIndex].Lines;
            }
            else
            {
                // Assume the first one
                // Sets the supplier.
                cmbSuppliers.SelectedIndex = 0;

                StyleService.CurrentStyleView.CurrentLines =
                    (cmbSuppliers.Tag as ObservableCollection<SupplierProxy>)[
                        cmbSuppliers.SelectedIndex].Lines;
            }
        }

        private void lvLines_Loaded(object sender, RoutedEventArgs e)
        {
            // The result is ignored; SelectLineOnList matches whatever CurrentLine now holds.
            StyleService.SetLastLineSelected();
            SelectLineOnList();
        }

        /// <summary>
        /// Selects the list item whose Name equals CurrentLine's Name, or else the first item. With
        /// items A, B, C and CurrentLine named B, index 1 is selected. A null CurrentLine, or an
        /// item that is not a LineProxy, throws inside the try and the method returns false.
        /// </summary>
        private bool SelectLineOnList()
        {
            bool bLineSelected = false;
            try
            {
                for (int i = 0; i < lvLines.Items.Count; i++)
                {
                    LineProxy line = lvLines.Items[i] as LineProxy;
                    if (line.Name.Equals(StyleService.CurrentStyleView.CurrentLine.Name))
                    {
                        lvLines.SelectedIndex = i;
                        bLineSelected = true;
                        break;
                    }
                }

                // No name matched, so the first item is used when the list is not empty.
                if (!bLineSelected && lvLines.Items.Count > 0)
                {
                    lvLines.SelectedIndex = 0;
                    bLineSelected = true;
                }
            }
            catch (Exception)
            {                
                bLineSelected = false;
            }

            return bLineSelected;
        }

        protected void FirePropertyChanged(string sPropertyName)
        {
            // Raises the event only when there are subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
    }
}
