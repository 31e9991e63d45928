/*
 * Shows a position's option selection as a vertical chain of groups in lvGroups. Row 0 is the
 * position's root group, and each later row is the sub-group of the option selected in the row
 * above. DataContext must be a ModelOptionGroupPosition; its selected chain starts at
 * GetFirstSelectedOption and follows GetSelectedSubOption. When a combo box in row i changes, the
 * rows after i are dropped and the new option's sub-group is appended. The selected chain is then
 * cut and rebuilt at depth i, and a bubbling SelectionChanged event is raised. A change to the
 * position's limitations collection re-filters the first group.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using PELRIMEX.Interface.Classes;
using PELRIMEX.Core.Entities;
using PELRIMEX.Common.Interface.Models;
using System.Collections.Specialized;
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using PELRIMEX.Core.DAO.XmlDAO;

namespace PELRIMEX.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for OptionOldSelectionControl.xaml
    /// </summary>
    public partial class OptionOldSelectionControl : UserControl
    {
        #region StaticVariables

        /// <summary>
        /// A single delegate instance is used to detach the combo handler during programmatic
        /// changes and to reattach it afterwards.
        /// </summary>
        private SelectionChangedEventHandler _evOptionsSelectionChanged;
        /// <summary>
        /// This is the limitations collection currently observed. It is assigned through
        /// CurrentLimitations so that the CollectionChanged subscription follows it.
        /// </summary>
        private ObservableCollection<IOPTION_LIMITATION> _lstCurrentLimitations = null;

        #endregion

        #region CtrlParameters

        /// <summary>
        /// Row i of lvGroups is the group at depth i of the selected chain. It is bound once and
        /// then mutated, never replaced.
        /// </summary>
        private GroupProxyCollection _lstOptionGroups = new GroupProxyCollection();

        #endregion

        #region CtorsAndDtors

        public OptionOldSelectionControl()
        {
            InitializeComponent();

            _evOptionsSelectionChanged = new SelectionChangedEventHandler(cboPossibleOptions_SelectionChanged);

            lvGroups.ItemsSource = _lstOptionGroups;
            DataContextChanged += OptionSelectionControl_DataContextChanged;
        }

        void ucOptionSelectionControl_Unloaded(object sender, RoutedEventArgs e)
        {
            DataContextChanged -= OptionSelectionControl_DataContextChanged;
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// The handler reads PositionGroup, which casts DataContext. Any non-null DataContext that
        /// is not a ModelOptionGroupPosition throws here.
        /// </summary>
        void OptionSelectionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
            {
                CurrentLimitations = PositionGroup.Limitations;
            }
            else
            {
                CurrentLimitations = null;
            }
        }

        /// <summary>
        /// Rebuilds the rows from the model. Example: the root has options A and B, A is selected,
        /// and its selected sub-option is X. The root's SelectedOptionIndex is set to A's position
        /// and A's sub-group is added. X's index is then set in that sub-group, and X's sub-group
        /// (if any) is added. The loop ends when X has no selected sub-option.
        /// </summary>
        private void RefreshPositionSource()
        {
            _lstOptionGroups.Clear();
            // The root group is shown even when nothing is selected.
            _lstOptionGroups.Add(PositionGroup.PositionModel as ModelOptionGroup);
            if (PositionGroup.GetFirstSelectedOption() != null)
            {
                ModelSelectedOption objCurrent = PositionGroup.GetFirstSelectedOption() as ModelSelectedOption;
                ModelOptionGroup objCurrentGroup = PositionGroup.PositionModel as ModelOptionGroup;
                while (objCurrent != null && objCurrent.Option != null)
                {
                    for (int iCurrent = 0, iCount = objCurrentGroup.SubOptions.Count; iCurrent < iCount; iCurrent++)
                    {
                        // The match is made by Number, not by reference. If no option matches, the
                        // group's SelectedOptionIndex is left as it was.
                        if (objCurrentGroup.SubOptions[iCurrent].Number.Equals(objCurrent.Option.Number))
                        {
                            objCurrentGroup.SelectedOptionIndex = iCurrent;
                            break;
                        }
                    }
                    // The next pass works on the sub-group of the option just selected.
                    objCurrentGroup = AddSubGroup(objCurrent.OptionModel as ModelOption);
                    objCurrent = objCurrent.GetSelectedSubOption() as ModelSelectedOption;
                }
            }
        }

        /// <summary>
        /// Walks iListOptionsIndex steps down the selected chain. Index 2 goes first → sub → sub.
        /// It returns null if the chain is shorter than that.
        /// </summary>
        private ModelOption GetCurrentSelected(int iListOptionsIndex)
        {
            ModelSelectedOption objCurrent = PositionGroup.GetFirstSelectedOption() as ModelSelectedOption;
            while (iListOptionsIndex-- > 0 && objCurrent != null)
            {
                objCurrent = objCurrent.GetSelectedSubOption() as ModelSelectedOption;
            }
            return (objCurrent != null) ? objCurrent.OptionModel as ModelOption : null;
        }

        /// <summary>
        /// Index 0 replaces the head, which drops the whole deeper chain. Otherwise the method
        /// walks to the entry at depth index−1 and replaces its sub-option. For index 2 the loop
        /// moves once, to depth 1. Anything below the replaced entry is discarded.
        /// </summary>
        private void RebuildSelectedList(int iListChangedIndex, ModelOption objNewSelectedOption)
        {
            ModelSelectedOption objCurrent = PositionGroup.GetFirstSelectedOption() as ModelSelectedOption;
            if (iListChangedIndex == 0)
            {
                objCurrent = new ModelSelectedOption(objNewSelectedOption);
                PositionGroup.SetFirstSelectedOption(objCurrent);
            }
            else
            {
                while (iListChangedIndex-- > 1)
                    objCurrent = objCurrent.GetSelectedSubOption() as ModelSelectedOption;
                if (objNewSelectedOption != null)
                {
                    objCurrent.SetSelectedSubOption(new ModelSelectedOption(objNewSelectedOption));
                }
                else
                {
                    objCurrent.SetSelectedSubOption(null);
                }
            }
        }

        /// <summary>
        /// This flag is set while rows are rebuilt, so SelectionChanged events raised during the
        /// rebuild are ignored.
        /// </summary>
        bool _bBeingChanged = false;

        private void cboPossibleOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_bBeingChanged)
                return;
            ComboBox cbo = (ComboBox)sender;
            // The combo box must sit in an item template whose templated parent is a ListBoxItem.
            // The row index is the position of that item's content in lvGroups.
            ListBoxItem li = (ListBoxItem)cbo.TemplatedParent;
            int iIndex = lvGroups.Items.IndexOf(li.Content);

            ModelOption objSelectedOption = GetCurrentSelected(iIndex);
            ModelOption objNewSelectedOption = null;
            if (cbo.SelectedIndex > -1)
            {
                objNewSelectedOption = (ModelOption)cbo.SelectedItem;
            };
            // Nothing changes when the new and old options at this depth are both null or share a
            // Number.
            if (IsEqual(objNewSelectedOption, objSelectedOption))
                return;
            cbo.SelectionChanged -= _evOptionsSelectionChanged;
            _bBeingChanged = true;
            try
            {
                // Removes the rows deeper than the changed one. With 4 rows and a change in row 1,
                // rows 3 and 2 are removed.
                for (int iCurrentGroup = _lstOptionGroups.Count - 1; iCurrentGroup > iIndex; iCurrentGroup--)
                {
                    _lstOptionGroups.RemoveAt(iCurrentGroup);
                }
                _lstOptionGroups.FireCollectionChanged();

                if (objNewSelectedOption != null)
                {
                    ModelOptionGroup objGroup = AddSubGroup(objNewSelectedOption);
                    if (objGroup != null)
                    {
                        // A newly shown sub-group starts with no option selected.
                        objGroup.SelectedOptionIndex = -1;
                        lvGroups.ScrollIntoView(objGroup);
                    }
                }
                // The model chain is updated to match the rows just rebuilt.
                RebuildSelectedList(iIndex, objNewSelectedOption);
                _lstOptionGroups.FireCollectionChanged();

                // The event bubbles from this control, but it keeps the combo's original source.
                RoutedEventArgs er = new RoutedEventArgs(OptionOldSelectionControl.SelectionChangedEvent, e.Source);
                this.RaiseEvent(er);
            }
            finally
            {
                // The finally block ensures that the handler is reattached and the flag cleared
                // even if rebuilding throws.
                cbo.SelectionChanged += _evOptionsSelectionChanged;
                _bBeingChanged = false;
            }
        }

        /// <summary>
        /// Two options count as equal when both are null or when they share a Number. A single null
        /// makes them unequal.
        /// </summary>
        bool IsEqual(IOPTION ObjOption1, IOPTION ObjOption2)
        {
            if (ObjOption1 == null && ObjOption2 == null)
                return true;
            if (ObjOption1 != null && ObjOption2 != null && ObjOption1.Number == ObjOption2.Number)
                return true;
            return false;
        }

        /// <summary>
        /// Appends the option's sub-group as a new row. It returns null, adding nothing, when the
        /// option has no sub-group model of type ModelOptionGroup. objOption must not be null.
        /// </summary>
        ModelOptionGroup AddSubGroup(ModelOption objOption)
        {
            ModelOptionGroup objGroup = objOption.SubGroupModel as ModelOptionGroup;
            if (objGroup != null)
                _lstOptionGroups.Add(objGroup);
            return objGroup;
        }

        #endregion

        #region PublicProperties and Events

        /// <summary>
        /// The event is registered as bubbling, so ancestor elements can handle a selection change
        /// without referencing this control.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent
        ("SelectionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(OptionOldSelectionControl));



        public event RoutedEventHandler SelectionChanged
        {

            add { this.AddHandler(SelectionChangedEvent, value); }

            remove { this.RemoveHandler(SelectionChangedEvent, value); }

        }

        /// <summary>
        /// The cast is repeated on every access, so the value always reflects the current
        /// DataContext.
        /// </summary>
        public ModelOptionGroupPosition PositionGroup
        {
            get { return (ModelOptionGroupPosition)DataContext; }
        }

        protected ObservableCollection<IOPTION_LIMITATION> CurrentLimitations
        {
            get
            {
                return _lstCurrentLimitations;
            }

            set
            {
                // The collection is resubscribed only when the reference changes. The old
                // collection is unsubscribed so that it no longer triggers filtering.
                if (_lstCurrentLimitations != value)
                {
                    if (_lstCurrentLimitations != null)
                    {
                        _lstCurrentLimitations.CollectionChanged -= _lstCurrentLimitations_CollectionChanged;
                    }
                    _lstCurrentLimitations = value;
                    if (_lstCurrentLimitations != null)
                    {
                        _lstCurrentLimitations.CollectionChanged += _lstCurrentLimitations_CollectionChanged;
                    }

                    // Limitations are checked as soon as they are assigned, not only when the
                    // collection changes.
                    CheckLimitations();
                }
            }
        }

        void _lstCurrentLimitations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            CheckLimitations();
        }

        /// <summary>
        /// Filtering runs only on row 0. It is skipped when there are no limitations, an empty
        /// collection or no rows.
        /// </summary>
        private void CheckLimitations()
        {
            if (_lstCurrentLimitations != null && _lstCurrentLimitations.Count > 0 && _lstOptionGroups.Count > 0)
                _lstOptionGroups[0].FilterLimitations();
        }

        #endregion

        /// <summary>
        /// Rows are built on Loaded, not when DataContext changes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
                RefreshPositionSource();
        }

        /// <summary>
        /// FireCollectionChanged raises a Reset notification. Bound views then re-read the whole
        /// list after the batch of RemoveAt and Add calls.
        /// </summary>
        private class GroupProxyCollection : ObservableCollection<ModelOptionGroup>
        {
            public void FireCollectionChanged()
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
