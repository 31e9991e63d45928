/*
 * Shows one option group as two lists over the same sub-options: a visual list with texture images
 * and a text list. Only one of the two lists is visible at a time. The constructor fixes the
 * border thicknesses from the group's position. SetSource binds the group, sorts it by
 * DisplayNumber, applies the initial selection, picks the visible list and highlights the title
 * when nothing is selected. SetHandlers attaches one external selection handler to both lists. The
 * internal SelectionChanged handlers copy the selection across with that handler detached, so it
 * runs once per user change.
 */
using System;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.FinishedProduct;
using System.ComponentModel;

namespace PELRIMEX.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for OptionGroupControl.xaml
    /// </summary>
    public partial class OptionGroupControl : UserControl
    {
        private ModelOptionGroup _objGroup;
        /// <summary>
        /// Shared external handler, null until SetHandlers is called; while it is null, the two
        /// lists are not kept in sync.
        /// </summary>
        private SelectionChangedEventHandler _evItemChanged;
        private Thickness _objPanelBorderThickness;
        private Thickness _objTitleBorderThickness;

        /// <summary>
        /// Index 0 gives the title and panel a left border of 1; any other index gives 0, so only
        /// the first group draws a left edge.
        /// </summary>
        public OptionGroupControl(int iIndex)
        {
            if (iIndex == 0)
            {
                _objTitleBorderThickness = new Thickness(1, 1, 0, 0);
                _objPanelBorderThickness = new Thickness(1, 1, 0, 1);
            }
            else
            {
                _objTitleBorderThickness = new Thickness(0, 1, 0, 0);
                _objPanelBorderThickness = new Thickness(0, 1, 0, 1);
            }
            // The thicknesses are assigned before InitializeComponent, so they already hold values
            // when the markup loads.
            InitializeComponent();
        }
        ~OptionGroupControl()
        {
            if (_evItemChanged == null)
                return;
            this.lvTextGroup.SelectionChanged -= _evItemChanged;
            this.lvVisualGroup.SelectionChanged -= _evItemChanged;
        }

        public void SetHandlers(SelectionChangedEventHandler evItemChanged)
        {
            _evItemChanged = evItemChanged;
            this.lvTextGroup.SelectionChanged += _evItemChanged;
            this.lvVisualGroup.SelectionChanged += _evItemChanged;
        }
        public void SetSource(int iGroupIndex, ModelOptionGroup objGroup, ModelOption objSelectedOption, Visibility objImagesVisibility)
        {
            // Busy cursor for the whole setup; the finally block clears the override even if a
            // step throws.
            Mouse.OverrideCursor = Cursors.AppStarting;
            try
            {
                _objGroup = objGroup;
                this.DataContext = _objGroup;
                lvVisualGroup.DataContext = _objGroup;
                lvTextGroup.DataContext = _objGroup;

                // The default view is shared per collection instance, so the sort is added only
                // when none exists; repeated SetSource calls on one group do not stack duplicate
                // sorts.
                ICollectionView view = CollectionViewSource.GetDefaultView(_objGroup.SubOptions);
                if (view.SortDescriptions.Count == 0)
                {
                    SortDescription sd = new SortDescription("DisplayNumber", ListSortDirection.Ascending);
                    view.SortDescriptions.Add(sd);
                }
                // The group index is stored in Tag so the shared handler can read it from the
                // sending list.
                lvVisualGroup.Tag = iGroupIndex;
                lvTextGroup.Tag = iGroupIndex;

                SetSelection(_objGroup, objSelectedOption);
                CheckGroupsVisibility(objImagesVisibility);
                UpdateGroupStatus();
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        /// <summary>
        /// When images are hidden, the text list is always shown. When images are visible, only
        /// groups with textures show the visual list; the others still fall back to text.
        /// </summary>
        public void CheckGroupsVisibility(Visibility objImagesVisibility)
        {
            if (objImagesVisibility == System.Windows.Visibility.Visible)
            {
                if (_objGroup.HasTextures)
                {
                    lvTextGroup.Visibility = System.Windows.Visibility.Hidden;
                    lvVisualGroup.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    lvVisualGroup.Visibility = System.Windows.Visibility.Hidden;
                    lvTextGroup.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                lvVisualGroup.Visibility = System.Windows.Visibility.Hidden;
                lvTextGroup.Visibility = System.Windows.Visibility.Visible;
            }
        }
        public void ClearSelection()
        {
            lvVisualGroup.SelectedItem = null;
            lvTextGroup.SelectedItem = null;
            // With no selection, the title takes the missing-selection colour.
            UpdateGroupStatus();
        }
        private void SetSelection(ModelOptionGroup objGroup, ModelOption objSelectedOption)
        {
            if (objSelectedOption == null)
            {
                ClearSelection();
                return;
            }

            Common.Interface.ControlHelper.DoEvents();

            // Matches by Number, ignoring case. If no sub-option matches, both lists get null,
            // which leaves the group unselected and highlighted.
            FinishedOption objSelectedFinishedOption = objGroup.SubOptions.FirstOrDefault(objItem => objItem.Number.Equals(objSelectedOption.Number, StringComparison.InvariantCultureIgnoreCase));
            lvVisualGroup.SelectedItem = objSelectedFinishedOption;
            lvTextGroup.SelectedItem = objSelectedFinishedOption;

            Common.Interface.ControlHelper.DoEvents();
            UpdateGroupStatus();
        }
        /// <summary>
        /// Only the text list's index is checked, which works because the two lists are kept in
        /// step. Index -1 gives the fixed highlight brush; any selection makes the title
        /// transparent.
        /// </summary>
        private void UpdateGroupStatus()
        {
            BrushConverter bc = new BrushConverter();
            if (lvTextGroup.SelectedIndex == -1)
            {
                pnlTitle.Background = (Brush)bc.ConvertFromString("#D11E1E");
            }
            else
            {
                pnlTitle.Background = Brushes.Transparent;
            }
        }

        public Thickness PanelThickness { get { return _objPanelBorderThickness; } }
        public Thickness TitleThickness { get { return _objTitleBorderThickness; } }

        private void lvTextGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_evItemChanged == null)
                return;

            // The index is copied into the other list with the external handler detached, so it
            // fires only for the list the user changed. The sync is skipped entirely until
            // SetHandlers has run.
            lvVisualGroup.SelectionChanged -= _evItemChanged;
            lvVisualGroup.SelectedIndex = lvTextGroup.SelectedIndex;
            lvVisualGroup.SelectionChanged += _evItemChanged;
            UpdateGroupStatus();
        }
        private void lvVisualGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_evItemChanged == null)
                return;

            // Mirror of the text-list handler: it copies the visual list's index into the text
            // list while the external handler is detached.
            lvTextGroup.SelectionChanged -= _evItemChanged;
            lvTextGroup.SelectedIndex = lvVisualGroup.SelectedIndex;
            lvTextGroup.SelectionChanged += _evItemChanged;
            UpdateGroupStatus();
        }
       
        private void imgTexture_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Hides any texture image whose source fails to load.
            Image imgFailed = sender as Image;
            imgFailed.Visibility = Visibility.Hidden;
        }
    }
}
