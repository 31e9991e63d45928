/*
 * Hosts an editable list of search conditions and turns it back into search conditions. The
 * constructor has SearchServices fill the list of search fields. SetSourceConditions must then be
 * called to seed the rows from existing conditions and a location, and to bind the shared
 * _lstConditions collection to lvConditions. After that, the add and remove buttons edit that same
 * collection and GetConditions reads it. Inner button clicks are re-raised as the control's own
 * bubbling OKClick and CancelClick routed events, and four dependency properties let the host set
 * the edit-form visibility, the name value and the button texts.
 */
namespace PELRIMEX.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for AdvancedSearchControl.xaml
    /// </summary>
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Collections;
    using System.Collections.ObjectModel;
    using PELRIMEX.Common.Interface;
    using PELRIMEX.Common.Interface.Models;
    using PELRIMEX.Core.Entities.Search;
    using PELRIMEX.Core.Entities.Search.Fields;
    using PELRIMEX.Core.Entities.Search.Types;
    using PELRIMEX.Core.Services;

    public partial class AdvancedSearchControl : UserControl
    {
        #region Fields
        
        /// <summary>
        /// Filled once in the constructor and exposed through AvailableFields without copying.
        /// </summary>
        private IList<ISearchField> _lstFields;
        /// <summary>
        /// Location passed to SetSourceConditions; it is kept so rows added later also get it,
        /// since each ModelCondition draws its author and library choices from it.
        /// </summary>
        private PELRIMEX.Common.Interface.Models.ModelLocation _objLocation;
        /// <summary>
        /// Rows shown in lvConditions. The same instance is cleared rather than replaced, so the
        /// binding set in SetSourceConditions and the add and remove handlers all work on one
        /// collection.
        /// </summary>
        private ObservableCollection<ModelCondition> _lstConditions = new ObservableCollection<ModelCondition>();
        #endregion
        
        #region Constructors

        public AdvancedSearchControl()
        {
            this.InitializeComponent();
            
            // A failure to load fields is rethrown at run time but swallowed in the designer, so
            // the control can still render there with an empty or partial field list.
            try
            {
                _lstFields = new List<ISearchField>();
                SearchServices.LoadAllFields(_lstFields);
            }
            catch (Exception ex)
            {
                if(!ControlHelper.IsInDesignMode(this))
                {
                    throw ex;
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds one SearchCondition per row that has a term. Rows with a null term are skipped,
        /// and so are rows for which CreateNewCondition returns null, so the result can be shorter
        /// than the row list or empty. For example, three rows where one term is blank give at most
        /// two conditions.
        /// </summary>
        public IList<SearchCondition> GetConditions()
        {
            List<SearchCondition> lstConditions = new List<SearchCondition>();

            SearchCondition objCondition;

            foreach (ModelCondition objModelCondition in _lstConditions)
            {
                if (objModelCondition.Term != null)
                {
                    objCondition =
                        SearchServices.CreateNewCondition(objModelCondition.Term, objModelCondition.Field, objModelCondition.Criteria);

                    if (objCondition != null)
                    {
                        lstConditions.Add(objCondition);
                    }
                }
            }

            return lstConditions;
        }

        /// <summary>
        /// Replaces all rows. The first source condition becomes a row that cannot be removed and
        /// every later one becomes a removable row, so the list keeps a fixed first line; a null or
        /// empty source leaves no rows. ItemsSource is assigned on every call, so the list shows
        /// nothing until this has run once.
        /// </summary>
        public void SetSourceConditions(PELRIMEX.Common.Interface.Models.ModelLocation objLocation, ICollection<SearchCondition> lstSourceConditions)
        {
            _objLocation = objLocation;

            _lstConditions.Clear();

            if (lstSourceConditions != null && lstSourceConditions.Count > 0)
            {
                // Copied so the first entry can be taken off and removed without changing the
                // caller's collection.
                List<SearchCondition> lstSearchConditions = new List<SearchCondition>(lstSourceConditions);

                _lstConditions.Add(
                        new ModelCondition(
                            objLocation, 
                            lstSearchConditions.First(), 
                            false));

                lstSearchConditions.RemoveAt(0);

                foreach (SearchCondition objCondition in lstSearchConditions)
                {
                    _lstConditions.Add(
                        new ModelCondition(
                            objLocation,
                            objCondition, 
                            true));
                }
            }

            lvConditions.ItemsSource = _lstConditions;
        }
        #endregion

        #region Dependency Properties and Events
        public static readonly RoutedEvent OKClickEvent =
            EventManager.RegisterRoutedEvent("OKClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvancedSearchControl));
        public static readonly RoutedEvent CancelClickEvent =
            EventManager.RegisterRoutedEvent("CancelClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AdvancedSearchControl));
        public static DependencyProperty EditFormVisibilityProperty =
            DependencyProperty.Register("EditFormVisibility", typeof(Visibility), typeof(AdvancedSearchControl));
        public static DependencyProperty EditFormNameValueProperty =
            DependencyProperty.Register("EditFormNameValue", typeof(string), typeof(AdvancedSearchControl));
        public static DependencyProperty OKButtonTextProperty =
            DependencyProperty.Register("OKButtonText", typeof(string), typeof(AdvancedSearchControl));
        public static DependencyProperty CancelButtonTextProperty =
            DependencyProperty.Register("CancelButtonText", typeof(string), typeof(AdvancedSearchControl));

        // provide CLR accessors for the event
        public event RoutedEventHandler OKClick
        {
            add { AddHandler(OKClickEvent, value); }
            remove { RemoveHandler(OKClickEvent, value); }
        }

        public event RoutedEventHandler CancelClick
        {
            add { AddHandler(CancelClickEvent, value); }
            remove { RemoveHandler(CancelClickEvent, value); }
        }

        /// <summary>
        /// Used as a click handler: it drops the inner click and raises OKClick from this control,
        /// so hosts subscribe on the control rather than on its child buttons.
        /// </summary>
        void RaiseOKClickEvent(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(AdvancedSearchControl.OKClickEvent);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// Same pattern as RaiseOKClickEvent, for CancelClick.
        /// </summary>
        void RaiseCancelClickEvent(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs newEventArgs = new RoutedEventArgs(AdvancedSearchControl.CancelClickEvent);
            RaiseEvent(newEventArgs);
        }

        #endregion
        
        #region Event Handlers

        /// <summary>
        /// New rows are always removable. Field is set before Criteria because the Field setter
        /// resets Criteria to the field's first criterion; assigning the default afterwards
        /// overrides that reset.
        /// </summary>
        private void btnAddNewCondition_Click(object sender, RoutedEventArgs e)
        {
            ModelCondition objNewCondition = new ModelCondition(_objLocation, true);
            objNewCondition.Field = SearchServices.DefaultField;
            objNewCondition.Criteria = SearchServices.DefaultCriteria;

            _lstConditions.Add(objNewCondition);
            lvConditions.ScrollIntoView(objNewCondition);
        }

        /// <summary>
        /// The clicked button sits inside a row template, so its DataContext is that row's
        /// ModelCondition. Rows marked not removable, such as the first row seeded by
        /// SetSourceConditions, are left in place.
        /// </summary>
        private void btnRemoveCondition_Click(object sender, RoutedEventArgs e)
        {
            Control btnRemove = sender as Control;

            if (btnRemove == null)
            {
                return;
            }

            ModelCondition objCondition = btnRemove.DataContext as ModelCondition;

            if (objCondition == null || objCondition.CanRemove == false)
            {
                return;
            }

            _lstConditions.Remove(objCondition);
        }
        #endregion

        #region Properties
        public Visibility EditFormVisibility
        {
            get { return (Visibility)GetValue(EditFormVisibilityProperty); }
            set { SetValue(EditFormVisibilityProperty, value); }
        }

        public string EditFormNameValue
        {
            get { return (string)GetValue(EditFormNameValueProperty); }
            set { SetValue(EditFormNameValueProperty, value); }
        }

        public string OKButtonText
        {
            get { return (string)GetValue(OKButtonTextProperty); }
            set { SetValue(OKButtonTextProperty, value); }
        }

        public string CancelButtonText
        {
            get { return (string)GetValue(CancelButtonTextProperty); }
            set { SetValue(CancelButtonTextProperty, value); }
        }

        /// <summary>
        /// Returns the list built in the constructor, not a copy, so changes made through it are
        /// seen by the control.
        /// </summary>
        public IList<ISearchField> AvailableFields
        {
            get { return _lstFields; }
        }
        #endregion
        
        #region Functions

        /// <summary>
        /// Selects the current name text before focusing, so typing replaces it.
        /// </summary>
        public void SetNameFocus()
        {
            txtSearchName.SelectAll();
            txtSearchName.Focus();
        }
        #endregion
    }
}
