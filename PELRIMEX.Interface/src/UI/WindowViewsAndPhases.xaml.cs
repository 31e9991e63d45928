/*
 * Dialog that lets the user tick views and phases from lists given by the caller. It pre-selects
 * names saved earlier through ServiceRegistryCommon. On Apply, it appends the chosen items to
 * SelectedViews and SelectedPhases, saves their names as semicolon-joined strings and closes with
 * DialogResult true. Each list has a select-all box that selects or unselects every item, and
 * unchecking any item clears that box.
 */
namespace PELRIMEX.Interface.UI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;

    using PELRIMEX.Common.Interface;
    using PELRIMEX.Common.Interface.Models;
    using PELRIMEX.Common.Interface.Services;



    public partial class WindowViewsAndPhases : Window, INotifyPropertyChanged
    {
        #region Constant Variable

        /// <summary>
        /// Keys under which the semicolon-separated names of the last applied views and phases are
        /// stored.
        /// </summary>
        private const string CONST_S_VIEW_VALUES_KEY = "VIEW_VALUES_KEY";
        private const string CONST_S_PHASE_VALUES_KEY = "PHASE_VALUES_KEY";
        #endregion

        private ObservableCollection<ModelView> _lstViews;
        private ObservableCollection<ModelPhase> _lstPhases;
        /// <summary>
        /// Apply appends to these lists and never clears them. A list assigned by the caller
        /// through the setter receives the additions.
        /// </summary>
        private IList<ModelView> _lstSelectedViews = new List<ModelView>();
        private IList<ModelPhase> _lstSelectedPhases = new List<ModelPhase>();

        public WindowViewsAndPhases(IList<ModelView> lstViews, IList<ModelPhase> lstPhases)
        {
            InitializeComponent();
            SetDataContext(lstViews,lstPhases);
        }

        private void SetDataContext(IList<ModelView> lstViews, IList<ModelPhase> lstPhases)
        {
            // Copies the caller's items into observable collections, so adding or removing entries
            // here leaves the caller's lists unchanged.
            _lstViews = new ObservableCollection<ModelView>(lstViews);
            _lstPhases = new ObservableCollection<ModelPhase>(lstPhases);

            string sSelectedView = ServiceRegistryCommon.GetRegProperty(CONST_S_VIEW_VALUES_KEY);
            string sSelectedPhase = ServiceRegistryCommon.GetRegProperty(CONST_S_PHASE_VALUES_KEY);

            checkedListViews.DataContext = Views;
            checkedListPhases.DataContext = Phases;
            // A null value means nothing was saved, so select-all is simply checked. Otherwise
            // each view whose exact Name is among the saved names is flagged as selected and every
            // other view is flagged as not selected.
            if (sSelectedView != null)
            {
                string[] arr = sSelectedView.Split(';');

                int iCtr = 0;
                foreach (var objView in _lstViews)
                {
                    if (arr.Contains(objView.Name))
                    {
                        iCtr++;
                        objView.IsSelected = true;
                    }
                    else
                    {
                        objView.IsSelected = false;
                    }
                }
                // Select-all is checked only when every view matched. For example, 2 matches out
                // of 3 views leave it unchanged. An empty view list gives 0 == 0 and checks it.
                if (iCtr == _lstViews.Count)
                    selectAllViews.IsChecked = true;
            }
            else
            {
                selectAllViews.IsChecked = true;
            }

            // Phases follow the same rules as views, using their own saved key.
            if (sSelectedPhase != null)
            {
                string[] arr = sSelectedPhase.Split(';');

                int iCtr = 0;
                foreach (var objPhase in _lstPhases)
                {
                    if (arr.Contains(objPhase.Name))
                    {
                        iCtr++;
                        objPhase.IsSelected = true;
                    }
                    else
                    {
                        objPhase.IsSelected = false;
                    }
                }
                if (iCtr == _lstPhases.Count)
                    selectAllPhases.IsChecked = true;
            }
            else
            {
                selectAllPhases.IsChecked = true;
            }
        }

        public ObservableCollection<ModelView> Views
        {
            get { return _lstViews; }
        }

        public ObservableCollection<ModelPhase> Phases
        {
            get { return _lstPhases; }
        }

        public IList<ModelView> SelectedViews
        {
            get { return _lstSelectedViews; }
            set { _lstSelectedViews = value; }
        }

        public IList<ModelPhase> SelectedPhases
        {
            get { return _lstSelectedPhases; }
            set { _lstSelectedPhases = value; }
        }

        private void OnDragMoveWindow(object sender, RoutedEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Unchecking any item sets select-all to false, whatever the other items' states.
        /// </summary>
        private void OnUncheckItemView(object sender, RoutedEventArgs e)
        {
                selectAllViews.IsChecked = false;
        }

        private void OnUncheckItemPhase(object sender, RoutedEventArgs e)
        {
                selectAllPhases.IsChecked = false;
        }

        private void OnSelectAllViewsChanged(object sender, RoutedEventArgs e)
        {
            // A null (indeterminate) select-all state is treated as unchecked, so it unselects
            // every item.
            if (selectAllViews.IsChecked != null && selectAllViews.IsChecked.Value)
                checkedListViews.SelectAll();
            else
                checkedListViews.UnselectAll();
        }

        private void OnSelectAllPhasesChanged(object sender, RoutedEventArgs e)
        {
            if (selectAllPhases.IsChecked != null && selectAllPhases.IsChecked.Value)
                checkedListPhases.SelectAll();
            else
                checkedListPhases.UnselectAll();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region Bindings

        /// <summary>
        ///   The set property value changed event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fires the property changed.
        /// </summary>
        /// <param name="sPropertyChanged">The s property changed.</param>
        private void FirePropertyChanged(string sPropertyChanged)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sPropertyChanged));
            }
        }
        #endregion


        /// <summary>
        /// Apply reads the lists' SelectedItems, not the IsSelected flags, and both the saved names
        /// and the appended items follow SelectedItems order.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            var lstViewNames = new List<string>();
            var lstPhaseNames = new List<string>();

            foreach (var item in checkedListViews.SelectedItems)
            {
                var objView = (ModelView)item;

                lstViewNames.Add(objView.Name);

                SelectedViews.Add(objView);
            }

            foreach (var item in checkedListPhases.SelectedItems)
            {
                var objPhase = (ModelPhase)item;

                lstPhaseNames.Add(objPhase.Name);

                SelectedPhases.Add(objPhase);
            }

            // With nothing selected, an empty string is saved instead of null, so the next opening
            // selects no items instead of checking select-all.
            string sViewsToSave = string.Join(";", lstViewNames.ToArray());
            string sPhasesToSave = string.Join(";", lstPhaseNames.ToArray());

            ServiceRegistryCommon.SetRegProperty(CONST_S_VIEW_VALUES_KEY,sViewsToSave);
            ServiceRegistryCommon.SetRegProperty(CONST_S_PHASE_VALUES_KEY, sPhasesToSave);

            // Setting DialogResult applies to a window shown with ShowDialog; WPF throws
            // InvalidOperationException for a window shown any other way.
            DialogResult = true;
            this.Close();
        }
    }
}
