/*
 * Bindable state around a selected style. It holds the current style and line, a supplier list,
 * and a property list exposed to WPF through two ListCollectionView objects. Assigning
 * CurrentProperties rebuilds both views, grouped by Category: one over the whole list and one over
 * only the entries flagged as suggested. Assigning a non-null CurrentStyle writes that instance
 * into the matching slots of the supplier lines and of CurrentLine, so those lists then refer to
 * the newly assigned object. Setters for lines and property views raise PropertyChanged;
 * CurrentStyle, CurrentSuppliersList and SupplierSelIndex do not.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System;

namespace PELRIMEX.MEP.Interface
{
    public delegate StyleProxy PropertyChanged(String sPropertyIDChanged, String sPropertyValue);
    
    public class StyleView : INotifyPropertyChanged
    {
        private StyleProxy _objStyle;
        private LineProxy _objLine;
        private ObservableCollection<SupplierProxy> _lstSuppliers;
        private Dictionary<String, StyleProxy> _mapStylesByLine;
        private ListCollectionView _lstPropertiesCollectionView;
        private ListCollectionView _lstPropertiesOnlySuggestedCollectionView;
        /// <summary>
        /// Backing list that the Properties view wraps by reference; the suggested-only view wraps
        /// a filtered copy instead.
        /// </summary>
        private List<PropertyProxy> _lstProperties;
        private List<LineProxy> _lstLines;
        /// <summary>
        /// Selected supplier index; it starts at 0 and is stored with no range check or
        /// notification.
        /// </summary>
        private int _iSupplierSelIndex;

        public StyleView()
        {
            InitializeValues();
        }

        /// <summary>
        /// Goes through the setters, not the fields, so the CurrentProperties assignment runs
        /// ReloadProperties. Notifications raised here reach no handler, because the event cannot
        /// have subscribers during construction.
        /// </summary>
        private void InitializeValues()
        {
            // A null style skips StyleUpdated, so nothing is propagated.
            CurrentStyle = null;
            CurrentLine = null;
            CurrentSuppliersList = new ObservableCollection<SupplierProxy>();
            _mapStylesByLine = new Dictionary<String, StyleProxy>();
            CurrentProperties = new List<PropertyProxy>();
            // Order matters: the CurrentProperties setter just built grouped views, and these two
            // lines replace them with ungrouped views over the whole list. Grouping and the
            // suggested-only filter therefore apply only after CurrentProperties is assigned
            // again.
            this.Properties = new ListCollectionView(CurrentProperties);
            this.PropertiesOnlySuggested = new ListCollectionView(CurrentProperties);
            CurrentLines = null;
            _iSupplierSelIndex = 0;
        }

        public StyleProxy CurrentStyle
        {
            get { return _objStyle; }
            set 
            { 
                _objStyle = value;
                // Only a non-null style is propagated; setting null clears the field and leaves
                // every line's style list as it was.
                if (value != null)
                {
                    StyleUpdated();
                }
            }
        }

        public ObservableCollection<SupplierProxy> CurrentSuppliersList
        {
            get { return _lstSuppliers; }
            set { _lstSuppliers = value; }
        }

        public List<LineProxy> CurrentLines
        {
            get { return _lstLines; }
            set 
            { 
                _lstLines = value;
                FirePropertyChanged("CurrentLines");
            }
        }

        public LineProxy CurrentLine
        {
            get { return _objLine; }
            set
            {
                _objLine = value;
                FirePropertyChanged("CurrentLine");
            }
        }

        public List<PropertyProxy> CurrentProperties
        {
            get
            {
                return _lstProperties;
            }
            set
            {
                _lstProperties = value;
                FirePropertyChanged("CurrentProperties");

                // CurrentProperties is raised first, then ReloadProperties raises Properties and
                // PropertiesOnlySuggested. A null list skips the rebuild, so the old views stay
                // bound to the previous list.
                if (value != null)
                {
                    ReloadProperties();
                }
            }
        }

        public ListCollectionView Properties
        {
            get
            {
                return _lstPropertiesCollectionView;
            }
            set
            {
                _lstPropertiesCollectionView = value;
                FirePropertyChanged("Properties");
            }
        }

        public ListCollectionView PropertiesOnlySuggested
        {
            get
            {
                return _lstPropertiesOnlySuggestedCollectionView;
            }
            set
            {
                _lstPropertiesOnlySuggestedCollectionView = value;
                FirePropertyChanged("PropertiesOnlySuggested");
            }
        }

        public int SupplierSelIndex
        {
            get { return _iSupplierSelIndex; }
            set { _iSupplierSelIndex = value; }
        }

        /// <summary>
        /// Builds fresh views instead of refreshing the old ones, so bindings pick them up through
        /// each setter's notification. Example: for properties A (suggested), B and C (suggested),
        /// Properties shows A, B and C, while PropertiesOnlySuggested shows A and C, both grouped
        /// by each item's Category value. Because the suggested view wraps a FindAll copy, items
        /// added to CurrentProperties later never reach it until the next reload.
        /// </summary>
        private void ReloadProperties()
        {
            Properties = new ListCollectionView(CurrentProperties);

            PropertiesOnlySuggested = new ListCollectionView((CurrentProperties.FindAll(
                delegate(PropertyProxy x)
                {
                    return x.IsOnlySuggested.Equals(true);
                }
                )));

            PropertiesOnlySuggested.GroupDescriptions.Add(new PropertyGroupDescription("Category"));

            Properties.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
        }

        /// <summary>
        /// Runs only from the CurrentStyle setter, so CurrentStyle is non-null here. For each
        /// supplier, Find takes only the first line equal to the style's Parent, and every style in
        /// it that Equals CurrentStyle is overwritten by that instance. Example: a line holding S1
        /// and an older object equal to S2 keeps S1 and gets the new S2 in slot two.
        /// </summary>
        private void StyleUpdated()
        {
            if (CurrentSuppliersList != null)
            {
                foreach (SupplierProxy objSupplier in CurrentSuppliersList)
                {
                    LineProxy objLine = objSupplier.Lines.Find(delegate(LineProxy e)
                    {
                        return e.Equals(CurrentStyle.Parent);
                    });
                    if (objLine != null)
                    {
                        // The counter walks the list by index, so each match is written back
                        // at the same index. Replacing an item by index changes the list's
                        // version, so a plain loop is used instead of ForEach.
                        for (int i = 0; i < objLine.Styles.Count; i++)
                        {
                            if (objLine.Styles[i].Equals(CurrentStyle))
                            {
                                objLine.Styles[i] = CurrentStyle;
                            }
                        }
                    }
                }
            }

            // Runs whether or not any supplier line matched, so CurrentLine is updated
            // independently of the suppliers.
            if (CurrentLine != null)
            {
                for (int i = 0; i < CurrentLine.Styles.Count; i++)
                {
                    if (CurrentLine.Styles[i].Equals(CurrentStyle))
                    {
                        CurrentLine.Styles[i] = CurrentStyle;
                    }
                }
            }
        }

        #region PropertyChanged#

        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when nothing is subscribed; derived classes can
        /// override this to hook every notification.
        /// </summary>
        protected virtual void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion PropertyChanged#
    }
}
