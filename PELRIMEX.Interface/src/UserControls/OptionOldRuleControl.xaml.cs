/*
 * Edits an ordered set of option positions shown in dgPositions, each a ModelOptionGroupPosition.
 * SetOwner must be called before any selection change, because the handlers call the owner
 * unconditionally. When a child selection control changes, the position is re-inserted to refresh
 * its row and the owner gets the index. The consistency check runs next, then matching limitations
 * are pushed to later positions, and finally the view scrolls to the changed control. The
 * consistency rule requires positions to be all empty or all filled, and every filled chain to be
 * complete down through its sub-groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.FinishedProduct;

namespace PELRIMEX.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for OptionOldRuleControl.xaml
    /// </summary>
    public partial class OptionOldRuleControl : UserControl
    {
        /// <summary>
        /// Background brush exposed as a dependency property; the constructor starts it
        /// transparent.
        /// </summary>
        public static DependencyProperty RuleControlBackgroundProperty = DependencyProperty.Register("RuleControlBackground", typeof(Brush), typeof(OptionOldRuleControl));

        /// <summary>
        /// The same instance serves as the grid's ItemsSource, so it is only changed in place.
        /// </summary>
        private ObservableCollection<ModelOptionGroupPosition> _lstFinishPositionsProxies;
        private IOptionRuleControlOwner _objOwner;

        public void SetOwner(IOptionRuleControlOwner objOwner)
        {
            _objOwner = objOwner;
        }
        public ISelectedOption GetSelectedOptionFromItem(int iIndex)
        {
            // The index refers to the current position list; the result may be null when the
            // position has no selection.
            return _lstFinishPositionsProxies[iIndex].GetFirstSelectedOption();
        }
        public ModelSelectedOption GetEditableSelectedOptionFromItem(int iIndex)
        {
            // Null when the first selected option is not a ModelSelectedOption.
            return _lstFinishPositionsProxies[iIndex].GetFirstSelectedOption() as ModelSelectedOption;
        }
        public void ClearFinishPositions()
        {
            _lstFinishPositionsProxies.Clear();
        }
        /// <summary>
        /// Copies the references into the bound list; the caller's collection itself is never
        /// bound.
        /// </summary>
        public void FillFinishOptions(ObservableCollection<ModelOptionGroupPosition> lstPositions)
        {
            ClearFinishPositions();

            foreach (ModelOptionGroupPosition objPosition in lstPositions)
                _lstFinishPositionsProxies.Add(objPosition);
        }

        public OptionOldRuleControl()
        {
            this.RuleControlBackground = new SolidColorBrush(Colors.Transparent);
            // The collection is created before InitializeComponent and bound afterwards, once
            // dgPositions exists.
            InitializeObjects();
            InitializeComponent();
            this.StartSources();
        }
        private void InitializeObjects()
        {
            _lstFinishPositionsProxies = new ObservableCollection<ModelOptionGroupPosition>();
        }
        private void StartSources()
        {
            dgPositions.ItemsSource = _lstFinishPositionsProxies;
        }

        /// <summary>
        /// The error message is hidden first only when the owner has no global errors. Example:
        /// with 3 positions where 2 are filled and 1 is empty, the error is shown. All empty or all
        /// complete shows nothing.
        /// </summary>
        private void CheckForInvalidChanges(OptionOldSelectionControl ucOptionSelectionControl)
        {
            if (!_objOwner.HasGlobalErrors())
                _objOwner.HideErrorMessage();

            bool bNoErrorsFound_AllEmpty = true;
            bool bNoErrorsFound_AllFilled = true;
            foreach (ModelOptionGroupPosition objOptionPosition in _lstFinishPositionsProxies)
            {
                ISelectedOption selOpt = objOptionPosition.GetFirstSelectedOption();
                if (selOpt == null)
                {
                    bNoErrorsFound_AllFilled = false;
                    continue;
                }
                bNoErrorsFound_AllEmpty = false;

                //Going in "deep" through tree structure
                while (selOpt != null)
                {
                    // Walks down the chain of sub-selections. An option without a sub-group ends
                    // the walk without error.
                    if ((selOpt.Option == null) || (selOpt.Option.SubGroup == null))
                        break; // Optimization: Don't need to parse through it, if there is no load children known now.

                    if (selOpt.SelectedSubOption == null)
                    {
                        // The first incomplete chain shows the error and returns, skipping the
                        // mixed empty/filled check below.
                        _objOwner.ShowErrorMessage();
                        return;
                    }
                    selOpt = selOpt.SelectedSubOption;
                }
            }
            if (!bNoErrorsFound_AllEmpty && !bNoErrorsFound_AllFilled)
                _objOwner.ShowErrorMessage();
        }
        /// <summary>
        /// Limitation orders are 1-based. Example: limiter order 2 and allowed order 4 become
        /// indexes 1 and 3. The limitation applies only when iArrayIndex is 1 and the selected
        /// option's number equals the limiter's number, ignoring case. Matching limitations are
        /// grouped under key 3, and position 3 receives that list through ClearAndAddRange. Only
        /// later positions are targeted, and untargeted positions are left as they are.
        /// </summary>
        public void RefreshLimitations(ModelOptionGroupPosition objPositionGroup, int iArrayIndex, ObservableCollection<ModelOptionGroupPosition> lstPositions)
        {
            IList<IOPTION_LIMITATION> lstCurrentLimitations = _objOwner.GetCurrentLimitations();
            ISelectedOption objFinishOption = objPositionGroup.GetFirstSelectedOption();

            // With nothing selected here, nothing is passed on and later positions keep their
            // current limitations.
            if (objFinishOption == null || objFinishOption.Option == null)
                return;

            Dictionary<int, List<IOPTION_LIMITATION>> dicLimitationsToPass = new Dictionary<int, List<IOPTION_LIMITATION>>();
            for (int i = 0; i < lstCurrentLimitations.Count; i++)
            {
                IOPTION_LIMITATION limitation = lstCurrentLimitations[i];

                int iOptionLimiterPositionOrder = limitation.OptionLimiterRulePositionOrder - 1;
                int iAllowedOptionPositionOrder = limitation.AllowedOptionRulePositionOrder - 1;

                if (iOptionLimiterPositionOrder == iArrayIndex && iAllowedOptionPositionOrder > iArrayIndex && objFinishOption.Option.Number.Equals(limitation.OptionLimiter.Number, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (!dicLimitationsToPass.ContainsKey(iAllowedOptionPositionOrder))
                        dicLimitationsToPass[iAllowedOptionPositionOrder] = new List<IOPTION_LIMITATION>();
                    dicLimitationsToPass[iAllowedOptionPositionOrder].Add(limitation);
                }
            }
            if (dicLimitationsToPass.Count > 0)
            {
                // Keys are processed in ascending order; keys beyond the end of lstPositions are
                // skipped.
                IList<int> lstKeys = dicLimitationsToPass.Keys.OrderBy(iKey => iKey).ToList();
                foreach (int iKey in lstKeys)
                {
                    if (lstPositions.Count > iKey)
                    {
                        ModelOptionGroupPosition objImpactedPositionGroup = lstPositions[iKey];
                        objImpactedPositionGroup.ClearAndAddRange(dicLimitationsToPass[iKey]);
                    }
                }
            }
        }
        private void OptionSelectionControl_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The cast throws if the sender is not an OptionOldSelectionControl.
            OptionOldSelectionControl ucOptionSelectionControl = (OptionOldSelectionControl)sender;

            // Update current selection
            ModelOptionGroupPosition objPositionGroup = ucOptionSelectionControl.PositionGroup;
            // Positions not in this list are ignored.
            int iArrayIndex = _lstFinishPositionsProxies.IndexOf(objPositionGroup);
            if (iArrayIndex < 0)
                return;

            // Refresh the position in the list
            _lstFinishPositionsProxies.RemoveAt(iArrayIndex);
            // Removing and re-inserting the same object raises collection change notifications, so
            // the grid redraws that row.
            _lstFinishPositionsProxies.Insert(iArrayIndex, objPositionGroup);
            _objOwner.SetChanges(iArrayIndex);

            // Check if we have any invalid rules
            CheckForInvalidChanges(ucOptionSelectionControl);

            // Check if this change will impact any other positions (Positions with index greater than this)
            RefreshLimitations(objPositionGroup, iArrayIndex, _lstFinishPositionsProxies);
            _objOwner.EnableApply();
            
            // Layout is updated and pending messages processed first, so the widths read below
            // reflect the new selection.
            this.UpdateLayout();
            System.Windows.Forms.Application.DoEvents();

            ComboBox cmbOptions = (ComboBox)e.OriginalSource;
            // Uses the first ScrollViewer found inside the grid. If the control's group list is
            // wider than the scrollable width, the view scrolls right by that width.
            ScrollViewer scrollViewer = (ScrollViewer)GetScrollViewer(dgPositions);
            if (ucOptionSelectionControl.lvGroups.ActualWidth > scrollViewer.ScrollableWidth)
            {
                scrollViewer.ScrollToHorizontalOffset(ucOptionSelectionControl.lvGroups.ActualWidth);
            }
        }
        /// <summary>
        /// Depth-first search in child order. It returns o itself when o is a ScrollViewer, the
        /// first match among descendants otherwise, or null when there is none.
        /// </summary>
        public static DependencyObject GetScrollViewer(DependencyObject o)
        {
            if (o is ScrollViewer) 
            { 
                return o; 
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(o); i++)
            {
                var child = VisualTreeHelper.GetChild(o, i);
                var result = GetScrollViewer(child);

                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }
        public Brush RuleControlBackground
        {
            get { return (Brush)GetValue(RuleControlBackgroundProperty); }
            set { SetValue(RuleControlBackgroundProperty, value); }
        }
    }
}
