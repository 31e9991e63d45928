/*
 * Shows a home page of collapsible item groups (suggested, recent, this project, favorites,
 * search), each a button over a Grid panel. Group buttons queue thumbnails for their items and
 * call ShowList, which uses ToggleLists to run the shared "storySwitchList" storyboard that grows
 * the chosen panel and shrinks the current one. ShowList keeps the current and previous panel,
 * button and area in step, so CancelSearch can return to the previous group. Search starts a
 * search on the data source and then either switches to the search panel or adds a full result
 * list to the page manager. The active group is read from and written to window position settings,
 * and item clicks are re-raised as a bubbling ItemClicked event.
 */
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.UserControls.Metro;
using PELRIMEX.Interface.Properties;
using PELRIMEX.Interface.UI.Metro;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace PELRIMEX.Interface.UserControls.Metro
{
    /// <summary>
    /// Interaction logic for PageHome.xaml
    /// </summary>
    public partial class PageHome : System.Windows.Controls.UserControl, IInsertPage
    {

        /// <summary>
        /// Turns a group name into a container StackPanel name, e.g. "Recent" gives
        /// "pnlRecentContainer"; OnPositionLoading relies on the XAML names following this pattern.
        /// </summary>
        private const string CONST_S_CONTAINER_PANEL_FORMAT = "pnl{0}Container";

        /// <summary>
        /// Member names are parsed from and saved to settings text, so renaming a member changes
        /// which stored value maps to it and which panel name is looked up.
        /// </summary>
        private enum Area
        {
            Suggested,
            Recent,
            ThisProject,
            Favorites,
            Search
        }

        /// <summary>
        /// Null means no active search; a repeated identical term only re-shows the search panel.
        /// </summary>
        private string _sCurrentSearch;

        /// <summary>
        /// Created in the constructor and again on each Loaded event; the newest instance is set as
        /// DataContext.
        /// </summary>
        private MetroInsertDataSource _objDataSource;

        /// <summary>
        /// Current and last button, list and area form two triples that ShowList moves together;
        /// the last triple is where ShowLastList returns.
        /// </summary>
        private Button _btnLast;
        private Button _btnCurrent;

        private Grid _objCurrentList;
        private Grid _objLastList;

        private Area _objLastArea;
        private Area _objCurrentArea;
                        
        private PageManagerControl _objPageControl;
        /// <summary>
        /// Set on every ShowList call, even when the switch animation was refused.
        /// </summary>
        private ItemListView _objCurrentItemListView;

        /// <summary>
        /// Bubbling routing lets handlers on ancestor elements receive clicks raised here.
        /// </summary>
        public static readonly RoutedEvent ItemClickedEvent = EventManager.RegisterRoutedEvent
        (
            "ItemClicked",
            RoutingStrategy.Bubble,
            typeof(ItemClickedEventHandler),
            typeof(PageHome)
        );

        public event ItemClickedEventHandler ItemClicked
        {
            add
            {
                base.AddHandler(ItemClickedEvent, value);
            }
            remove
            {
                base.RemoveHandler(ItemClickedEvent, value);
            }
        }
                
        private void RaiseItemClickedEvent(IMetroItem objItem, DoubleSource objSource)
        {
            ItemClickedEventArgs args = new ItemClickedEventArgs(objItem, objSource, ItemClickedEvent, this);

            RaiseEvent(args);
        }

        /// <summary>
        /// The page control is kept for IsCompleteSearchVisible and Search, which ask it for its
        /// current page.
        /// </summary>
        public PageHome(PageManagerControl objPageControl)
        {
            this._objPageControl = objPageControl;

            InitializeComponent();

            _objDataSource = new MetroInsertDataSource();

            DataContext = _objDataSource;
        }

        #region Apply Style        

        private void ApplyStyleLastGroupButton(Button btnTitle)
        {
            btnTitle.Style = (Style)Resources["styLastGroupButton"];
        }

        private void ApplyStyleCurrentGroupButton(Button btnTitle)
        {
            btnTitle.Style = (Style)Resources["styCurrentGroupButton"];
        }

        /// <summary>
        /// FindResource throws if the key is missing; the exception is swallowed and the font size
        /// stays as it was.
        /// </summary>
        private void ApplyFontStylesCurrentGroupButton(Button btnTitle)
        {
            try
            {
                btnTitle.FontSize = (double)FindResource("dPalleteSelectedGroupFontSize");
            }
            catch (Exception)
            {
                // Catch in case something went wrong...
            }
        }

        /// <summary>
        /// Expands the panel at once to the fixed height with no animation; used only for the
        /// start-up group.
        /// </summary>
        private void ApplyVisualCurrentGroupButton(Grid pnlItems)
        {
            try
            {
                pnlItems.Visibility = Visibility.Visible;
                pnlItems.Height = GetAreaDefaultHeight();
            }
            catch (Exception)
            {
                // Catch in case something went wrong...
            }
        }

        /// <summary>
        /// The cast throws if the resource is missing or not a double.
        /// </summary>
        private double GetAreaDefaultHeight()
        {
            return (double)Resources["dHomeAreaFixedHeight"];
        }

        #endregion

        /// <summary>
        /// Returns early if the panel is already current. Otherwise the current triple is copied
        /// first, and only when ToggleLists actually starts the animation does it become the last
        /// triple while the new panel, button and area become current; a refused switch leaves both
        /// triples unchanged.
        /// </summary>
        private void ShowList(Grid objNewControl, Button btnSender, Area objArea, ItemListView objItemListView)
        {
            if (_objCurrentList == objNewControl) { 
return;}

            Grid objCurrentListTemp = _objCurrentList;
            Button btnCurrentTemp = _btnCurrent;
            Area objCurrentAreaTemp = _objCurrentArea;

            if (ToggleLists(_objCurrentList, objNewControl, _btnCurrent, btnSender))
            {
                _objLastList = objCurrentListTemp;
                _btnLast = btnCurrentTemp;
                _objLastArea = objCurrentAreaTemp;

                _objCurrentList = objNewControl;
                _btnCurrent = btnSender;
                _objCurrentArea = objArea;
            }

            _objCurrentItemListView = objItemListView;
        }

        /// <summary>
        /// Does nothing until a first successful switch has set a previous panel; it passes the
        /// current item list view, not one tied to the previous panel.
        /// </summary>
        private void ShowLastList()
        {
            if (_objLastList == null) { return; }
            ShowList(_objLastList, _btnLast, _objLastArea, _objCurrentItemListView);
        }

        /// <summary>
        /// Returns false with no change while the storyboard's IsCompleted attached flag is false,
        /// so a switch cannot start while another is still running; otherwise it marks the
        /// storyboard as not completed, turns on completion tracking and starts it.
        /// </summary>
        private bool ToggleLists(Grid objCurrentControl, Grid objNewControl, Button btnCurrent, Button btnNew)
        {
            double dItemListViewAreaFixedHeight = GetAreaDefaultHeight();

            Storyboard objStorySwitchList = Resources["storySwitchList"] as Storyboard;

            if ((bool)objStorySwitchList.GetValue(StoryboardCompleted.IsCompletedProperty) == false)
            { 
                return false; }

            objStorySwitchList.SetValue(StoryboardCompleted.IsCompletedProperty, false);
            objStorySwitchList.SetValue(StoryboardCompleted.TrackIsCompletedProperty, true);
            // On completion the last button gets the last-group style; the handler is subscribed
            // on each successful switch.
            objStorySwitchList.Completed += new EventHandler(objStorySwitchList_Completed);

            // The storyboard resource must keep its children in this order: show list, hide list,
            // show button, hide button.
            DoubleAnimationUsingKeyFrames objAnimationShowList = objStorySwitchList.Children[0] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames objAnimationHideList = objStorySwitchList.Children[1] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames objAnimationShowBtn = objStorySwitchList.Children[2] as DoubleAnimationUsingKeyFrames;
            DoubleAnimationUsingKeyFrames objAnimationHideBtn = objStorySwitchList.Children[3] as DoubleAnimationUsingKeyFrames;

            Storyboard.SetTarget(objAnimationShowList, objNewControl);
            Storyboard.SetTarget(objAnimationHideList, objCurrentControl);
            Storyboard.SetTarget(objAnimationShowBtn, btnNew);
            Storyboard.SetTarget(objAnimationHideBtn, btnCurrent);

            Storyboard.SetTargetProperty(objAnimationShowList, new PropertyPath(FrameworkElement.HeightProperty));
            Storyboard.SetTargetProperty(objAnimationHideList, new PropertyPath(FrameworkElement.HeightProperty));

            // With a fixed height of 200 the new panel animates its Height from 0 to 200 and the
            // current one from 200 to 0.
            ControlHelper.SetEaseOutValues(objAnimationShowList, 0d, dItemListViewAreaFixedHeight);
            ControlHelper.SetEaseOutValues(objAnimationHideList, dItemListViewAreaFixedHeight, 0d);
            ControlHelper.SetEaseOutValues(objAnimationShowBtn, Double.NaN, Double.NaN);
            ControlHelper.SetEaseOutValues(objAnimationHideBtn, Double.NaN, Double.NaN);

            // The new panel starts collapsed but visible so the growth animation is seen from
            // zero.
            objNewControl.Height = 0d;
            objNewControl.Visibility = Visibility.Visible;
            ApplyStyleCurrentGroupButton(btnNew);

            BeginStoryboard(objStorySwitchList);

            return true;
        }

        internal bool IsCompleteSearchVisible()
        {
            return InsertPageManager.IsCompleteSearchResults(_objPageControl.GetCurrentPage());
        }

        /// <summary>
        /// Clears the term so a later search with the same text runs again, then returns to the
        /// previous group.
        /// </summary>
        public void CancelSearch()
        {
            _objDataSource.CancelSearch();
            _sCurrentSearch = null;
            
            ShowLastList();
        }

        public void Search(string sSearchTerm)
        {
            // Same term as the active search: only switch back to the search panel, without
            // searching again.
            if (_sCurrentSearch != null && _sCurrentSearch.Equals(sSearchTerm))
            {
                ShowList(pnlSearch, btnSearch, Area.Search, ucSearchItemListView);
                return;
            }

            _sCurrentSearch = sSearchTerm;

            _objDataSource.StartSearch(sSearchTerm);
                        
            string sFilterFormatTitle = String.Format(
                Properties.Resources.PageHome_SearchFullItemsTitleFormat, 
                sSearchTerm);

            ucSearchItemListView.MoreListTitle = sFilterFormatTitle;

            // Thumbnails for the search items are queued right after StartSearch.
            ModelThumbnailManager.Current.AddToQueue(_objDataSource.SearchedItems.FullItems);

            // When the full search results page is showing, the panel switch is skipped and, after
            // loading starts, a list element is added to the page manager with the search title
            // and RaiseItemClickedEvent as its click callback.
            bool bIsCompleteSearchResults = IsCompleteSearchVisible();

            if (!bIsCompleteSearchResults)
            { 
                ShowList(pnlSearch, btnSearch, Area.Search, ucSearchItemListView);
            }

            // Loading of the next results runs in both cases.
            _objDataSource.SearchedItems.LoadNextAsync();

            if (bIsCompleteSearchResults)
            {
                InsertPageManager.AddItemListElement(
                    _objDataSource.SearchedItems,
                    _objPageControl,
                    ucSearchItemListView.MoreListTitle,
                    ucSearchItemListView.MoreListTitleStyle,
                    new Action<IMetroItem, DoubleSource>(RaiseItemClickedEvent));
            }
        }

        private void ReloadThisProjectData()
        {
            // The reload is run through UIWorker with this control.
            UIWorker.WorkUISafeAsync(this, () => CurrentProjectListener.ReloadUniqueProducts());
        }

        /// <summary>
        /// Each Loaded event replaces the data source, so bindings move to a fresh instance.
        /// </summary>
        private void PageHome_Loaded(object sender, RoutedEventArgs e)
        {
            _objDataSource = new MetroInsertDataSource();

            DataContext = _objDataSource;
        }

        /// <summary>
        /// Attached to the start-up panel's list view; it detaches only once the DataContext is a
        /// DoubleSource, after queuing its thumbnails, so other data contexts leave it attached.
        /// </summary>
        private void lvItems_DataContextChanged_CheckThumbs(object sender, DependencyPropertyChangedEventArgs e)
        {
            // We do this just once per user control
            ItemListView objItemListView = sender as ItemListView;

            DoubleSource objDoubleSource = objItemListView.DataContext as DoubleSource;

            if (objDoubleSource != null)
            {
                ModelThumbnailManager.Current.AddToQueue(objDoubleSource.FullItems);
                objItemListView.DataContextChanged -= lvItems_DataContextChanged_CheckThumbs;
            }
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            ModelThumbnailManager.Current.AddToQueue(_objDataSource.TopForYouItems.FullItems);
            ShowList(pnlStart, sender as Button, Area.Suggested, ilvSuggested);
        }

        private void btnRecent_Click(object sender, RoutedEventArgs e)
        {
            ModelThumbnailManager.Current.AddToQueue(_objDataSource.RecentItems.FullItems);
            ShowList(pnlRecent, sender as Button, Area.Recent, ilvRecente);
        }

        private void btnThisProject_Click(object sender, RoutedEventArgs e)
        {
            // With no unique products loaded yet, a reload is started before the group is shown.
            if (CurrentProjectListener.UniqueProductsCount == 0)
            {
                ReloadThisProjectData();
            }

            ModelThumbnailManager.Current.AddToQueue(_objDataSource.ThisProjectItems.FullItems);
            ShowList(pnlThisProject, sender as Button, Area.ThisProject, ilvInThisProject);
        }

        private void btnReloadThisProject_Click(object sender, RoutedEventArgs e)
        {
            ReloadThisProjectData();
        }

        private void btnFavorites_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the other groups, no thumbnails are queued here.
            ShowList(pnlFavorites, sender as Button, Area.Favorites, ilvFavorites);
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // The search button does nothing until a search has created SearchedItems.
            if (_objDataSource.SearchedItems != null)
            {
                ShowList(pnlSearch, sender as Button, Area.Search, ucSearchItemListView);
            }
        }

        /// <summary>
        /// The new button received the current-group style at the start of the switch; the old one
        /// is restyled only when the animation ends.
        /// </summary>
        private void objStorySwitchList_Completed(object sender, EventArgs e)
        {
            ApplyStyleLastGroupButton(_btnLast);
        }

        /// <summary>
        /// Re-raises the list's click from this control so it bubbles on from here.
        /// </summary>
        private void lvItems_ItemClicked(object sender, ItemClickedEventArgs objArgs)
        {
            // Fall through down
            RaiseItemClickedEvent(objArgs.Item, objArgs.SourceList);
        }

        public void OnPositionLoading(DialogAutoPositioner.WindowPositionSettings objSettings)
        {
            try
            {
                // Defaults are set first so they stand if the setting is absent, unmatched or
                // anything below throws.
                _objCurrentList = pnlStart;
                _btnCurrent = btnStart;
                _objCurrentArea = Area.Suggested;

                string sActiveGroup = objSettings.GetProperty("ActiveGroup");

                if (sActiveGroup != null)
                {
                    // For example a stored "Favorites" looks up "pnlFavoritesContainer", whose
                    // first child must be the Button and second the Grid.
                    string sPanelName = String.Format(CONST_S_CONTAINER_PANEL_FORMAT, sActiveGroup);

                    StackPanel objStackPanel = this.FindName(sPanelName) as StackPanel;

                    if (objStackPanel != null)
                    {
                        Button objButton = objStackPanel.Children[0] as Button;

                        Grid objGrid = objStackPanel.Children[1] as Grid;

                        Area objArea = Area.Suggested;

                        // The group is taken only if the name parses to an Area and both children
                        // have the expected types.
                        if (PageHome.TryParse<Area>(sActiveGroup, true, ref objArea) && 
                            objButton != null && objGrid != null)
                        {
                            _objCurrentList = objGrid;
                            _btnCurrent = objButton;
                            _objCurrentArea = objArea;

                            // This tab is never loaded so it can't startup here. The last area will be in the _objLastArea variable
                            if (_objCurrentArea == Area.ThisProject)
                            {
                                // Fall back to the default one
                                _objCurrentList = pnlStart;
                                _btnCurrent = btnStart;
                                _objCurrentArea = Area.Suggested;
                            }
                        }
                    }                    
                }
            }
            catch (Exception)
            {
                // Catch in case something went wrong...
            }

            // This will run only the first time (when registered on the designer)
            ItemListView objItemListView = _objCurrentList.Children[0] as ItemListView;
            // The first child of the current Grid is taken as an ItemListView; this runs outside
            // the try, so a different child type throws here.
            objItemListView.DataContextChanged += lvItems_DataContextChanged_CheckThumbs;

            // The start-up group is styled and expanded directly, without the switch animation.
            ApplyStyleCurrentGroupButton(_btnCurrent);
            ApplyFontStylesCurrentGroupButton(_btnCurrent);
            ApplyVisualCurrentGroupButton(_objCurrentList);
        }

        /// <summary>
        /// Wraps Enum.Parse with bIgnore as the ignore-case flag; any exception, such as an unknown
        /// or empty name, returns false and leaves the ref value unchanged.
        /// </summary>
        private static bool TryParse<T>(String sValue, bool bIgnore, ref T objArea)
        {
            try
            {
                objArea = (T)Enum.Parse(typeof(T), sValue, bIgnore);
                return true;
            }
            catch { return false; }
        }

        public void OnPositionSaving(DialogAutoPositioner.WindowPositionSettings objSettings)
        {
            // The search area is never stored, so no ActiveGroup is written while search is
            // showing.
            if (_objCurrentArea != Area.Search)
            {
                objSettings.SetProperty("ActiveGroup", Enum.GetName(typeof(Area), _objCurrentArea));
            }
        }

        /// <summary>
        /// Exposes the page manager passed to the constructor.
        /// </summary>
        public PageManagerControl PageManager
        {
            get
            {
                return this._objPageControl;
            }
        }
    }
}
