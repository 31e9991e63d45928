/*
 * Code-behind for the BIM filter window. It exposes the filter list view and closes on a button
 * click. When the user clicks a column header, it sorts the list by that column, toggling the
 * direction on repeated clicks, and marks the sort state on the column models. The two private
 * fields carry that state from one header click to the next. When a popup closes, it asks a
 * MainWinBimFilVM data context to reload its filtered list.
 */
namespace PELRIMEX.Interface.UI
{
    #region Namespaces

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using PELRIMEX.Common.Interface;

    #endregion

    /// <summary>
    /// Interaction logic for WindowBimFilter.xaml
    /// </summary>
    public partial class WindowBimFilter
    {
        #region Private Fields

        /// <summary>
        /// Header of the column sorted most recently, compared by reference to decide whether a
        /// click toggles the direction or starts a new ascending sort.
        /// </summary>
        GridViewColumnHeader _lastHeaderClicked;
        ListSortDirection _lastDirection;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowBimFilter"/> class.
        /// </summary>
        public WindowBimFilter()
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);
            this.InitializeComponent();


        }

        #endregion

        #region Private Method
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns Filter List view
        /// </summary>
        /// <value>
        /// The lv bim filter.
        /// </value>
        public ListView lvBimFilter
        {
            get { return this.lvFilter; }
        }
        #endregion

        /// <summary>
        /// Sorts the default collection view of the list's ItemsSource, so any other control bound
        /// to that same default view sees the same order.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            ICollectionView dataView =
              CollectionViewSource.GetDefaultView(this.lvBimFilter.ItemsSource);

            // Clearing first means only one column sorts at a time; sortBy is used as a property
            // path on the items.
            dataView.SortDescriptions.Clear();
            SortDescription sd = new SortDescription(sortBy, direction);
            dataView.SortDescriptions.Add(sd);

            dataView.Refresh();

        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;

            if (headerClicked != null)
            {
                // The Padding header is the filler area to the right of the last column, and
                // clicks on it are ignored.
                if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                {
                    ListSortDirection direction;
                    // A click on a new column starts ascending. Repeated clicks on the same column
                    // alternate: first ascending, second descending, third ascending again.
                    if (headerClicked != this._lastHeaderClicked)
                    {
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (this._lastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    // The column header content is cast to BimFilColumn, whose HeaderName names
                    // the property to sort by.
                    var objColumn = headerClicked.Column.Header as PELRIMEX.Interface.Model.BimFilColumn;

                        Sort(objColumn.HeaderName, direction);

                        // IsAcsending records the direction on the column model: true for
                        // ascending, false for descending.
                        if (direction == ListSortDirection.Ascending)
                            objColumn.IsAcsending = true;
                        else
                            objColumn.IsAcsending = false;

                    // The previously sorted column is reset to null, marking it as no longer
                    // sorted. This is skipped when the same column was clicked again.
                    if (this._lastHeaderClicked != null && this._lastHeaderClicked != headerClicked)
                    {
                        var objLastColumn = this._lastHeaderClicked.Column.Header as PELRIMEX.Interface.Model.BimFilColumn;
                        objLastColumn.IsAcsending = null;
                    }

                    // Both values are stored only after sorting, so the next click compares
                    // against this one.
                    this._lastHeaderClicked = headerClicked;
                    this._lastDirection = direction;
                }
            }
        }

        /// <summary>
        /// Reloads only when the data context is a MainWinBimFilVM; with any other data context,
        /// closing the popup does nothing.
        /// </summary>
        private void CurrentPopup_Closed(object sender, EventArgs e)
        {
            if (this.DataContext is PELRIMEX.Interface.UI.ViewModel.MainWinBimFilVM)
            {
                var objVM = this.DataContext as PELRIMEX.Interface.UI.ViewModel.MainWinBimFilVM;

                objVM.ReloadFilteredList();
            }
        }
    }
}
