/*
 * Runs a dialog for finding and inserting product graphics, either from a local tree of locations,
 * authors, libraries, classifications, shared folders and smart searches, or from online authors
 * and their libraries. Tree selection goes through SetSelectedItem into the _objSelected* fields,
 * which later searches, saves and deletions read. Products load on BackgroundWorkers into
 * ClassificationProducts. Searches run through ServiceSearch, whose events are subscribed in
 * Window_Loaded, removed on Closing, and update the result panels. Every insert path ends in
 * InsertProduct, which either raises OnInsertRequested while the window is hidden or closes with a
 * true result, and ShowDialog reopens the window until RealDialogResult is set.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Classes.UIHelpers;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Interface.Properties;
using PELRIMEX.Interface.UserControls;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Errors;
using PELRIMEX.Core.Utils;
using AnimatedImage = PELRIMEX.Common.Interface.AnimatedImage;
using ListView = System.Windows.Controls.ListView;
using MenuItem = System.Windows.Controls.MenuItem;
using TreeView = System.Windows.Controls.TreeView;
using ServiceRegistry = PELRIMEX.Interface.Services.ServiceRegistry;
#endregion
namespace PELRIMEX.Interface.UI
{
    public partial class WindowInsertProducts : Window, INotifyPropertyChanged
        {
        #region Manually added constants


        /// <summary>
        /// Confirmation and error texts for the library, author and smart search actions; the two
        /// ERROR_EDITING formats take the exception message as {0}.
        /// </summary>
        private const string CONST_S_EXCLUDE_LIBRARY_MESSAGE = "This operation will remove the library and all of its contents. This action cannot be undone.\n\nAre you sure?";
        private const string CONST_S_EXCLUDE_LIBRARY_MESSAGE_CAPTION = "Confirm Operation";
        private const string CONST_S_DELETE_AUTHOR_MESSAGE = "If you remove this author, it will also remove all libraries. This action cannot be undone.\n\nDo you want to proceed anyway?";
        private const string CONST_S_DELETE_AUTHOR_MESSAGE_CAPTION = "Remove Author";

        private const string CONST_S_LIBRARY_READ_ONLY_PERMISSION_MESSAGE = "You do not have permission to remove this library. Please contact the content manager.";
        private const string CONST_S_LIBRARY_READ_ONLY_PERMISSION_MESSAGE_CAPTION = "Permission Denied";
        private const string CONST_S_AUTHOR_READ_ONLY_PERMISSION_MESSAGE = "You do not have permission to remove this author. Please contact the content manager.";
        private const string CONST_S_AUTHOR_READ_ONLY_PERMISSION_MESSAGE_CAPTION = "Permission Denied";

        private const string CONST_S_ERROR_EDITING_SMARTSEARCH = "There was an unexpected error trying to edit the smart search. Please try again or contact the jaldefen support team at support@helpdesk.example.\n\nMessage: {0}";
        private const string CONST_S_ERROR_EDITING_SMARTSEARCH_CAPTION = "Smart Search";

        private const string CONST_S_ERROR_EDITING_SHARED_SMARTSEARCH = "There was an unexpected error trying to edit the shared smart search. Please try again or contact the jaldefen support team at support@helpdesk.example.\n\nMessage: {0}";
        private const string CONST_S_ERROR_EDITING_SHARED_SMARTSEARCH_CAPTION = "Shared Smart Search";

        #region InsertRequestedHandler

        /// <summary>
        /// Signature for OnInsertRequested subscribers, which receive the window and the graphic
        /// chosen for insertion.
        /// </summary>
        public delegate void InsertRequestedHandler(object objSender, AModelProductGraphic objSelectedProductGraphic);

        #endregion

        #endregion

        #region Events

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property, and does nothing when there are no
        /// subscribers. Callers pass literal names, so renaming a property means updating every
        /// matching string passed here.
        /// </summary>
        protected void FirePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }

        #endregion

        #region OnInsertRequested

        /// <summary>
        /// When at least one handler is attached, InsertProduct hides the window, hands the chosen
        /// graphic to the handler and then shows the window again. With no handler, the window sets
        /// a true dialog result and closes instead.
        /// </summary>
        public event InsertRequestedHandler OnInsertRequested;

        #endregion

        #endregion

        #region Attributes

        /// <summary>
        /// Re-entrancy guard for InsertProduct. It is set while an insert runs, so a second click
        /// or double click during that time is ignored. It is cleared whenever the insert is
        /// abandoned or the window is shown again after the handler.
        /// </summary>
        private bool _bAlreadyInserted = false;
        private ProductSearchContextType _enumCurrentLocalSearchContextType = ProductSearchContextType.ProductAndSmartSearch;
        /// <summary>
        /// Last local search text, kept apart from txtSearch so that switching to the online tab
        /// and back restores it. ShowDialog(string) presets it so that a search runs on load.
        /// </summary>
        private string _sLocalSearchTerm = string.Empty;

        /// <summary>
        /// Set only by Window_Loaded when a preset term starts a search; if that search finds
        /// exactly one product, the product is inserted at once. Cleared after each offline search
        /// completes.
        /// </summary>
        private bool _bShouldReturnFromSearch = false;
        private bool _bShowDisplayGraphicTypeFilter = false;
        /// <summary>
        /// Placeholder item appended after the tags in lvTags, so the new-tag form always shows at
        /// the end of the list.
        /// </summary>
        private readonly TagFormItem _objTagForm = new TagFormItem();
        private bool _bIsOnlineContext = false;
        private DisplayGraphicType _enumCurrentDisplayGraphicType;
        private DisplayGraphicType _enumDisplayGraphicTypeValues;
        private LibraryStatus _enumCurrentDisplayOnlineContentType;
        /// <summary>
        /// Visibilities of the online author and library lists, saved when an online search first
        /// replaces them so that CancelSearch can restore whichever list was showing.
        /// </summary>
        private Visibility _objOldOnlineLibrariesVisibility = Visibility.Collapsed;
        private Visibility _objOldOnlineAuthorsVisibility;

        /// <summary>
        /// Single worker reused for loading online authors; its handlers are attached for each run
        /// and detached when the run completes.
        /// </summary>
        private BackgroundWorker _objOnlineAuthorLoader;
        /// <summary>
        /// Most recently started product loader; ShowProducts cancels it if it is still busy before
        /// replacing it.
        /// </summary>
        private BackgroundWorker _objProductLoaderWorker;

        private ModelOnlineAuthor _objSelectedOnlineAuthor;
        private bool _bIsSearching = false;
        private bool _bIsRestoreWindow;

        private AModelProductGraphic _objSelectedProductGraphic;

        private ViewModelLocation _objSelectedLocation;
        private ViewModelAuthor _objSelectedAuthor;
        private ViewModelLibrary _objSelectedLibrary;
        private ViewModelSharedFolder _objSelectedSharedFolder;
        private ViewModelSharedSmartSearch _objSelectedSharedSmartSearch;

        /// <summary>
        /// Card versus list display; read from and written back to the registry through
        /// ShowItemsAsCards.
        /// </summary>
        private bool _bShowItemsAsCards = true;

        /// <summary>
        /// Backing list for ClassificationProducts; a null value clears the bound product view.
        /// </summary>
        private List<AModelProductGraphic> _lstClassificationProducts;
        private ISmartSearch _objSelectedSmartSearch;
        /// <summary>
        /// Navigation column MinWidth set aside while in online mode. Zero means the local layout
        /// is in place, which keeps each context switch from applying its width shift twice.
        /// </summary>
        private double _dNavigationCollumnMinWidth = 0;

        /// <summary>
        /// Null while the dialog should stay open. A completed insert sets it to true and the
        /// Closing handler sets it to false, which ends the loop in ShowDialog.
        /// </summary>
        private bool? _bRealDialogResult = null;

        #endregion

        #region Methods

        #region Startup and shutdown

        #region Constructors

        internal WindowInsertProducts(DisplayGraphicType enumDisplayType)
        {
            // Attached before InitializeComponent; the two callbacks restore and save the splitter
            // column widths together with the window position settings.
            DialogAutoPositioner.AttachPositionerToWindow(
                this, ServiceMain.UserSettings, OnPositionLoading, OnPositionSaving);

            InitializeComponent();
            // Read after InitializeComponent so that any WindowState set by the markup is taken
            // into account.
            IsRestoreWindow = WindowState == WindowState.Maximized;

            InitializeAttributes(enumDisplayType);

            // Both product lists share one drag selection provider, which turns the selected items
            // into a list of product graphics that trvLocations_Drop accepts.
            DragDropHandler.AddDragDrop(lvProducts, typeof(object), lvProducts_GetDragSelection);
            DragDropHandler.AddDragDrop(lvSearchResultOfflineItems, typeof(object), lvProducts_GetDragSelection);
        }

        #endregion

        #region Destructors

        /// <summary>
        /// Only writes a console message when the finalizer runs.
        /// </summary>
        ~WindowInsertProducts()
        {
            Console.Write("Unloading WindowInsertProducts");
        }

        #endregion

        #region InitializeAttributes

        /// <summary>
        /// Resets the per-window state and reads the card display preference. The online author
        /// worker is created here so that FillOnlineAuthors can check IsBusy on it.
        /// </summary>
        private void InitializeAttributes(DisplayGraphicType enumDisplayType)
        {
            _bAlreadyInserted = false;
            _enumCurrentDisplayOnlineContentType = LibraryStatus.All;
            _objSelectedProductGraphic = null;
            _objSelectedOnlineAuthor = null;
            _bIsSearching = false;
            ShowItemsAsCards = ServiceRegistry.GetInsertProductsShowAsCards();

            SetupDisplayType(enumDisplayType);

            _objOnlineAuthorLoader = new BackgroundWorker();
        }

        /// <summary>
        /// Decides whether the display type filter is shown. A value whose name is a declared
        /// member, such as DisplayGraphicType.Typical, fixes the window to that type and hides the
        /// filter. Any other value, such as a bitwise combination with no single name, becomes the
        /// allowed-types mask in DisplayGraphicTypeValues and the filter is shown.
        /// </summary>
        private void SetupDisplayType(DisplayGraphicType enumDisplayType)
        {
            string sEnumDisplayType = enumDisplayType.ToString();
            if (Enum.IsDefined(typeof(DisplayGraphicType), sEnumDisplayType))
            {
                ShowDisplayGraphicTypeFilter = false;
                CurrentDisplayGraphicType = enumDisplayType;
                DisplayGraphicTypeValues = default(DisplayGraphicType);
            }
            else
            {
                ShowDisplayGraphicTypeFilter = true;
                // Starts from the type the user last chose, which the registry keeps across
                // sessions.
                CurrentDisplayGraphicType = ServiceRegistry.GetLastDisplayGraphicType();
                DisplayGraphicTypeValues = enumDisplayType;
                // The remembered type must lie within the allowed mask. For example, a mask of
                // Typical|EmptyRFAFile and a remembered RFA give (mask & RFA) = 0, which differs
                // from RFA, so the filter falls back to All. A remembered Typical passes
                // unchanged.
                if ((DisplayGraphicTypeValues & CurrentDisplayGraphicType) != CurrentDisplayGraphicType)
                {
                    CurrentDisplayGraphicType = DisplayGraphicType.All;
                }
            }
        }

        #endregion

        #endregion

        #region Availables

        /// <summary>
        /// Asks the cache to refresh its authors before filling; FillOnlineAuthors still skips
        /// loading when the list already shows items.
        /// </summary>
        private void RefreshOnlineAuthors()
        {
            ServiceCache.RefreshAuthors();
            FillOnlineAuthors();
        }

        #endregion

        #region Online

        #region Authors

        /// <summary>
        /// Starts loading online authors in the background only when the list is empty and no load
        /// is running. It shows a loading brush and sets the busy cursor, which the completion
        /// handler restores.
        /// </summary>
        private void FillOnlineAuthors()
        {
            if (lvOnlineAuthors.Items.Count > 0 || _objOnlineAuthorLoader.IsBusy) return;
            lvOnlineAuthors.Background = FindResource("bgLoadingAuthors") as VisualBrush;

            // Handlers are attached for each run and detached in the completion handler, so
            // repeated calls do not stack duplicate handlers on the reused worker.
            _objOnlineAuthorLoader.DoWork += objOnlineAuthorLoader_DoWork;
            _objOnlineAuthorLoader.RunWorkerCompleted += objOnlineAuthorLoader_RunWorkerCompleted;
            _objOnlineAuthorLoader.RunWorkerAsync();
            Cursor = Cursors.AppStarting;
        }

        /// <summary>
        /// Runs on a worker thread. The author list reads ServiceCache.OnlineAuthors through the
        /// ItemsSource set in Window_Loaded.
        /// </summary>
        private void objOnlineAuthorLoader_DoWork(object sender, DoWorkEventArgs e)
        {
            ServiceCache.LoadAuthorsByPlatform();
        }
        /// <summary>
        /// Runs back on the UI thread. Errors are logged and reported. The background then shows
        /// the no-authors brush or the default brush, depending on whether any authors ended up in
        /// the list.
        /// </summary>
        private void objOnlineAuthorLoader_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var objWorker = (sender as BackgroundWorker);
            if (objWorker != null)
            {
                objWorker.DoWork -= objOnlineAuthorLoader_DoWork;
                objWorker.RunWorkerCompleted -= objOnlineAuthorLoader_RunWorkerCompleted;
            }

            if (e.Error != null)
            {
                ServiceLogger.LogMessage("*** ERROR trying to load online authors. See details below.");
                ServiceLogger.LogError(e.Error);
                MessageBox.Show(this, string.Format(PELRIMEX.Interface.Properties.Resources.msgUnableToListOnlineAuthors, e.Error.Message),
                    PELRIMEX.Interface.Properties.Resources.msgUnableToListOnlineAuthorsTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            if (lvOnlineAuthors.Items.Count == 0)
            {
                lvOnlineAuthors.Background = FindResource("bgNoOnlineAuthors") as VisualBrush;
            }
            else
            {
                lvOnlineAuthors.Background = FindResource("WindowDefaultBrush") as VisualBrush;
            }
            Cursor = Cursors.Arrow;
        }

        #endregion

        #region Libraries

        /// <summary>
        /// Switches the online panel from authors to the chosen author's libraries. It stops
        /// thumbnail loading for the author list and clears the old library source. DoEvents lets
        /// the loading brush paint before a new worker loads the author's libraries.
        /// </summary>
        private void FillOnlineLibraries(ModelOnlineAuthor objOnlineAuthor)
        {
            ModelOnlineThumbnailManager.Current.Stop();

            _objSelectedOnlineAuthor = objOnlineAuthor;
            FirePropertyChanged("SelectedOnlineAuthor");

            lvOnlineAuthors.Visibility = Visibility.Collapsed;
            lvOnlineLibraries.Background = FindResource("bgLoadingLibraries") as VisualBrush;

            // Clearing ItemsSource first keeps the previous author's libraries from showing while
            // the new ones load.
            lvOnlineLibraries.SetValue(ItemsControl.ItemsSourceProperty, null);
            lvOnlineLibraries.Visibility = Visibility.Visible;
            ControlHelper.DoEvents();

            var objWorker = new BackgroundWorker();
            objWorker.DoWork += objWorker_DoWork;
            objWorker.RunWorkerCompleted += objWorker_RunWorkerCompleted;
            objWorker.RunWorkerAsync(objOnlineAuthor);
        }
        /// <summary>
        /// Loads the libraries on a worker thread and passes the author on as the result for the
        /// completion handler.
        /// </summary>
        private void objWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var objAuthor = e.Argument as ModelOnlineAuthor;
            objAuthor.LoadLibraries();
            e.Result = objAuthor;
        }
        /// <summary>
        /// On error, it logs and only resets the background, leaving the list empty. Otherwise it
        /// binds the loaded author's libraries through ShowOnlineLibrary.
        /// </summary>
        private void objWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var objWorker = (sender as BackgroundWorker);
            if (objWorker != null)
            {
                objWorker.DoWork -= objWorker_DoWork;
                objWorker.RunWorkerCompleted -= objWorker_RunWorkerCompleted;
            }
            if (e.Error != null)
            {
                ServiceLogger.LogMessage("*** ERROR trying to load online libraries. See details below.");
                ServiceLogger.LogError(e.Error);
                lvOnlineLibraries.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                return;
            }
            var objOnlineAuthor = e.Result as ModelOnlineAuthor;
            ShowOnlineLibrary(objOnlineAuthor);
        }

        /// <summary>
        /// Binds the library list to one of the author's collections, chosen by the content filter.
        /// Available maps to LibrariesAvailableToInstall, Outdated to LibrariesAvailableToUpdate,
        /// Installed to LibrariesInstalled, and any other status, including All, to Libraries. The
        /// path resolves against the author set as DataContext.
        /// </summary>
        private void ShowOnlineLibrary(ModelOnlineAuthor objOnlineAuthor)
        {
            Cursor = Cursors.AppStarting;
            try
            {
                var objBinding = new Binding();
                switch (CurrentDisplayOnlineContentType)
                {
                    case LibraryStatus.Available:
                        objBinding.Path = new PropertyPath("LibrariesAvailableToInstall");
                        break;
                    case LibraryStatus.Outdated:
                        objBinding.Path = new PropertyPath("LibrariesAvailableToUpdate");
                        break;
                    case LibraryStatus.Installed:
                        objBinding.Path = new PropertyPath("LibrariesInstalled");
                        break;
                    default:
                        objBinding.Path = new PropertyPath("Libraries");
                        break;
                }
                lvOnlineLibraries.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                lvOnlineLibraries.DataContext = objOnlineAuthor;
                lvOnlineLibraries.SetBinding(ListView.ItemsSourceProperty, objBinding);
            }
            finally
            {
                Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Rebinds the current author's libraries after the content filter changes; does nothing
        /// when no author is selected.
        /// </summary>
        private void ReshowOnlineLibrary()
        {
            var objSelectedItem = lvOnlineAuthors.SelectedItem as ModelOnlineAuthor;
            if (objSelectedItem != null)
            {
                ShowOnlineLibrary(objSelectedItem);
            }
        }

        #endregion

        #region ChangeContext

        /// <summary>
        /// Switches to the local tab and restores the local UI state: the saved search term, the
        /// navigation MinWidth set aside by online mode, and the navigation column itself if it was
        /// removed. The mode is saved in the registry for the next opening.
        /// </summary>
        private void ChangeContextToLocalMode()
        {
            ModelOnlineThumbnailManager.Current.Stop();

            tiLocal.IsSelected = true;
            Cursor = Cursors.Arrow;

            txtSearch.EmptyLabelText = PELRIMEX.Interface.Properties.Resources.lblLocalSearch;
            txtSearch.Text = _sLocalSearchTerm;

            // Reverses the shift made in online mode. For example, a stored 200 returns the
            // navigation MinWidth to 200 and takes 200 back off the content column; the stored
            // value is then reset to zero.
            if (_dNavigationCollumnMinWidth > 0)
            {
                colNavigationLocal.MinWidth = _dNavigationCollumnMinWidth;
                colContentLocal.MinWidth -= _dNavigationCollumnMinWidth;
            }
            _dNavigationCollumnMinWidth = 0;

            if (!pnlContentLocal.ColumnDefinitions.Contains(colNavigationLocal))
            {
                pnlContentLocal.ColumnDefinitions.Insert(0, colNavigationLocal);
            }

            pnlSmartSearches.Visibility = Visibility.Visible;

            ControlHelper.DoEvents();
            txtSearch.Focus();
            IsOnlineContext = false;
            ServiceRegistry.SetLastProductOnlineMode(false);
        }

        /// <summary>
        /// Switches to the online tab. It requeues author thumbnails when the author list is
        /// already showing, starts loading authors if needed, hides smart searches and moves the
        /// navigation MinWidth onto the content column.
        /// </summary>
        private void ChangeContextToOnlineMode()
        {
            if (lvOnlineAuthors.Visibility == Visibility.Visible && lvOnlineAuthors.Items.Count > 0)
            {
                ModelOnlineThumbnailManager.Current.AddToQueue((ServiceCache.OnlineAuthors.Cast<IModelThumbnailAncestor>()).ToList());
            }

            tiOnline.IsSelected = true;
            FillOnlineAuthors();

            txtSearch.EmptyLabelText = PELRIMEX.Interface.Properties.Resources.lblOnlineSearch;

            // Runs only when the stored value is zero, so a repeated switch does not move the
            // width twice. For example, a navigation MinWidth of 200 and a content MinWidth of 400
            // become 0 and 600, with 200 kept for ChangeContextToLocalMode.
            if (_dNavigationCollumnMinWidth == 0)
            {
                _dNavigationCollumnMinWidth = colNavigationLocal.MinWidth;
                colNavigationLocal.MinWidth = 0;
                colContentLocal.MinWidth += _dNavigationCollumnMinWidth;
            }

            pnlSmartSearches.Visibility = Visibility.Collapsed;

            ControlHelper.DoEvents();
            txtSearch.Focus();
            IsOnlineContext = true;
            ServiceRegistry.SetLastProductOnlineMode(true);
        }

        #endregion

        #region Searching

        /// <summary>
        /// Runs the search for the active context using the text in txtSearch; empty text does
        /// nothing.
        /// </summary>
        private void DoSearch()
        {
            if (string.IsNullOrEmpty(txtSearch.Text)) return;
            if (IsOnlineContext)
            {
                // Preparing for a new search
                if (pnlOnlineSearchResults.Visibility != Visibility.Visible)
                {
                    // Saved only on the first search, while the results panel is still hidden, so
                    // later searches do not overwrite the saved values with Collapsed.
                    _objOldOnlineAuthorsVisibility = lvOnlineAuthors.Visibility;
                    _objOldOnlineLibrariesVisibility = lvOnlineLibraries.Visibility;
                    lvOnlineAuthors.Visibility = Visibility.Collapsed;
                    lvOnlineLibraries.Visibility = Visibility.Collapsed;
                    pnlOnlineSearchResults.Visibility = Visibility.Visible;
                    pnlOnlineSearchFilters.Visibility = Visibility.Visible;
                }
            
                // Resetting customized messages
                lvSearchResultOnlineLibraries.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                lvSearchResultOnlineItems.Background = FindResource("WindowDefaultBrush") as VisualBrush;

                StartOnlineSearch(txtSearch.Text);
            }
            else
            {
                // Keeps the term so that switching tabs and coming back restores it.
                _sLocalSearchTerm = txtSearch.Text;

                lvProducts.Visibility = Visibility.Collapsed;
                pnlOfflineSearchResults.Visibility = Visibility.Visible;
                
                if (pnlAdvancedLocalSearch.Visibility == Visibility.Collapsed)
                {
                    pnlAdvancedLocalSearch.Visibility = Visibility.Visible;
                }

                // A plain search closes the advanced popup and shows the default command bar,
                // whose left and right buttons open the advanced form and save the search.
                HideAllAdvancedSearchForms();
                ucAdvancedSearchCommands.Visibility = Visibility.Visible;
                ucAdvancedSearchCommands.LeftButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedCommand_Advanced;
                ucAdvancedSearchCommands.RightButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Save;
                ucSmartSearchCommands.Visibility = Visibility.Collapsed;
                ucSharedSmartCommands.Visibility = Visibility.Collapsed;

                // The searching brush stays until ServiceSearch_OnSearchOfflineCompleted replaces
                // it.
                lvSearchResultOfflineItems.Background = FindResource("bgSearching") as VisualBrush;

                StartLocalSearch(txtSearch.Text);
                // The selection changes along with the new results, so the tag list is rebuilt.
                UpdateUserTagsSource();
                ControlHelper.DoEvents();
            }
        }

        /// <summary>
        /// Expands both result sections before starting; IsSearching and the result backgrounds are
        /// then updated by the online search events.
        /// </summary>
        private void StartOnlineSearch(string sSearchCriteria)
        {
            expLibrariesResult.IsExpanded = true;
            expItemsResult.IsExpanded = true;

            // Set the current display type
            ServiceSearch.SearchOnline(sSearchCriteria, CurrentDisplayGraphicType);
        }

        #region Events online search
        private void SearchOnlineRunning(object sender, EventArgs e)
        {
            IsSearching = true;
        }

        /// <summary>
        /// e.Result is cast to bool, so the search must report a bool. The not-found brushes show
        /// only when that value is true and the matching list is empty; otherwise the default brush
        /// is used.
        /// </summary>
        private void SearchOnlineCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            IsSearching = false;

            if (lvSearchResultOnlineLibraries.Items.Count == 0 && (bool)e.Result)
            {
                lvSearchResultOnlineLibraries.Background = FindResource("bgNoLibrariesFound") as VisualBrush;
            }
            else
            {
                lvSearchResultOnlineLibraries.Background = FindResource("WindowDefaultBrush") as VisualBrush;
            }

            if (lvSearchResultOnlineItems.Items.Count == 0 && (bool)e.Result)
            {
                lvSearchResultOnlineItems.Background = FindResource("bgNoItemsFound") as VisualBrush;
            }
            else
            {
                lvSearchResultOnlineItems.Background = FindResource("WindowDefaultBrush") as VisualBrush;
            }
        }
        #endregion

        #region Search Offline
        /// <summary>
        /// Limits the search to the selected location, author and library. All is replaced by the
        /// allowed-types mask built in SetupDisplayType, so a filtered window searches only its
        /// allowed types.
        /// </summary>
        private void StartLocalSearch(string sSearchCriteria)
        {
            // Set the current display type
            DisplayGraphicType enumDisplayType = CurrentDisplayGraphicType;
            if (enumDisplayType == DisplayGraphicType.All)
            {
                enumDisplayType = DisplayGraphicTypeValues;
            }

            ServiceSearch.SearchOffline(SelectedLocation, SelectedAuthor, SelectedLibrary, sSearchCriteria, CurrentLocalSearchContextType, enumDisplayType);
        }
        #endregion

        #region StopSearch
        /// <summary>
        /// Stops only the search that belongs to the current context.
        /// </summary>
        private void StopSearch()
        {
            if (IsOnlineContext)
            {
                ServiceSearch.StopSearchOnline();
            }
            else
            {
                ServiceSearch.StopSearchOffline();
            }
        }
        #endregion

        #region CancelSearch
        /// <summary>
        /// Stops the search and returns to browsing. Online mode restores the author or library
        /// list saved by DoSearch and hides the filters with Hidden, which keeps their space. Local
        /// mode shows the product list again and rebuilds the tags for it.
        /// </summary>
        private void CancelSearch()
        {
            StopSearch();
            if (IsOnlineContext)
            {
                lvOnlineAuthors.Visibility = _objOldOnlineAuthorsVisibility;
                lvOnlineLibraries.Visibility = _objOldOnlineLibrariesVisibility;
                pnlOnlineSearchResults.Visibility = Visibility.Collapsed;
                pnlOnlineSearchFilters.Visibility = Visibility.Hidden;
            }
            else
            {
                lvProducts.Visibility = Visibility.Visible;
                pnlOfflineSearchResults.Visibility = Visibility.Collapsed;
                pnlAdvancedLocalSearch.Visibility = Visibility.Collapsed;
                HideAllAdvancedSearchForms();
                UpdateUserTagsSource();
            }
        }
        #endregion

        #region Events offline search
        private void ServiceSearch_OnSearchOfflineRunning(object sender, EventArgs e)
        {
            IsSearching = true;
            ControlHelper.DoEvents();
        }
        /// <summary>
        /// Handles three outcomes. No results offers to repeat the search online. A single result
        /// while _bShouldReturnFromSearch is set inserts that product at once. Otherwise the
        /// default background is restored.
        /// </summary>
        private void ServiceSearch_OnSearchOfflineCompleted(object sender, EventArgs e)
        {
            IsSearching = false;
            if (lvSearchResultOfflineItems.Items.Count == 0)
            {
                lvSearchResultOfflineItems.Background = FindResource("bgNoItemsFound") as VisualBrush;
                ControlHelper.DoEvents();

                var enuResult = MessageBox.Show(this, PELRIMEX.Interface.Properties.Resources.msgOfflineSearchZeroResults, PELRIMEX.Interface.Properties.Resources.msgOfflineSearchZeroResultsTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
                // On Yes, the online tab is selected and DoSearch runs again with the text still
                // in the box. The return skips the reset below, since the flag was already
                // cleared.
                if (enuResult == MessageBoxResult.Yes)
                {
                    _bShouldReturnFromSearch = false;
                    tiOnline.IsSelected = true;
                    DoSearch();
                    return;
                }
            }
            else if (lvSearchResultOfflineItems.Items.Count == 1 && _bShouldReturnFromSearch)
            {
                lvSearchResultOfflineItems.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                // The single offline item is converted to a full graphic before insertion, which
                // may hide or close the window.
                var objGraphic = lvSearchResultOfflineItems.Items[0] as ModelOfflineProductGraphic;
                InsertProduct(objGraphic.GetModelGraphic(true));
            }
            else
            {
                lvSearchResultOfflineItems.Background = FindResource("WindowDefaultBrush") as VisualBrush;
                ControlHelper.DoEvents();
            }
            // Cleared after every completion, so only the first search of an opening can insert
            // automatically.
            _bShouldReturnFromSearch = false;
        }
        #endregion

        #region Advanced search management

        #region AdvancedSearchForms visilibty
        public void HideAllAdvancedSearchForms()
        {
            HideInstanceAdvancedSearchForms();
        }

        /// <summary>
        /// While the advanced popup is open, the tree, content, tags and footer panels are
        /// disabled, so the popup behaves as a modal form inside the window.
        /// HideInstanceAdvancedSearchForms enables them again.
        /// </summary>
        public void ShowInstanceAdvancedSearchForms()
        {
            popupAdvancedSearch.Visibility = Visibility.Visible;
            pnlLocalTree.IsEnabled = false;
            pnlLocalContent.IsEnabled = false;
            pnlLocalTags.IsEnabled = false;
            pnlFooter.IsEnabled = false;
        }

        public void HideInstanceAdvancedSearchForms()
        {
            popupAdvancedSearch.Visibility = Visibility.Collapsed;
            pnlLocalTree.IsEnabled = true;
            pnlLocalContent.IsEnabled = true;
            pnlLocalTags.IsEnabled = true;
            pnlFooter.IsEnabled = true;
        }
        #endregion

        #region Open
        /// <summary>
        /// Opens the given advanced form in search mode. It needs a selected location because
        /// SetSourceConditions reads its Location. The OKButtonText set here is what the OK
        /// handlers compare to choose between search and save.
        /// </summary>
        private void OpenInstanceAdvancedFromDefaultSearch(AdvancedSearchControl objAdvancedControl)
        {
            if (SelectedLocation == null) return;
            ConfigureDefaultAdvancedSearch(objAdvancedControl);
            objAdvancedControl.OKButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Search;
            objAdvancedControl.EditFormVisibility = Visibility.Collapsed;
        }
        #endregion

        #region Do search
        /// <summary>
        /// Picks the advanced control that matches whichever command bar is visible, refreshes its
        /// conditions and runs its search again. ReshowProducts uses this when results are on
        /// screen. Nothing runs if none of the three bars is visible.
        /// </summary>
        private void DoInstanceAdvancedSearch()
        {
            if (ucAdvancedSearchCommands.Visibility == Visibility.Visible)
            {
                SetSourceConditions(ucAdvancedSearch);
                DoInstanceAdvancedSearch(ucAdvancedSearch);
            }
            else if (ucSmartSearchCommands.Visibility == Visibility.Visible)
            {
                SetSourceConditions(ucSmartAdvancedSearch);
                DoInstanceAdvancedSearch(ucSmartAdvancedSearch);
            }
            else if (ucSharedSmartCommands.Visibility == Visibility.Visible)
            {
                SetSourceConditions(ucSharedSmartAdvancedSearch);
                DoInstanceAdvancedSearch(ucSharedSmartAdvancedSearch);
            }
        }

        /// <summary>
        /// Reads the conditions from the control and stops when there are none or the first term is
        /// empty. Otherwise it switches to the results view and runs the conditions against the
        /// selected location.
        /// </summary>
        private void DoInstanceAdvancedSearch(AdvancedSearchControl objAdvancedControl)
        {
            IList<SearchCondition> lstConditions = objAdvancedControl.GetConditions();

            //If the search is empty, doesn't create or change the current condition
            if (lstConditions.Count == 0 ||
                string.IsNullOrEmpty(lstConditions[0].OriginalTerm.ToString())) return;

            ConfigureUISearch();

            // Search locally
            StartInstanceAdvancedLocalSearch(lstConditions);
            UpdateUserTagsSource();
        }

        /// <summary>
        /// Applies the same All-to-mask substitution as StartLocalSearch, but runs the condition
        /// list against the selected location only.
        /// </summary>
        private void StartInstanceAdvancedLocalSearch(IList<SearchCondition> lstConditions)
        {
            // Set the current display type
            DisplayGraphicType enumDisplayType = CurrentDisplayGraphicType;
            if (enumDisplayType == DisplayGraphicType.All)
            {
                enumDisplayType = DisplayGraphicTypeValues;
            }

            ServiceSearch.SearchAdvancedOffline(SelectedLocation, lstConditions, enumDisplayType);
        }
        #endregion

        #region Save
        /// <summary>
        /// Opens the given advanced form in save mode, with the name field shown, filled and
        /// focused. Like search mode, it needs a selected location.
        /// </summary>
        private void SaveAdvancedSearch(AdvancedSearchControl objAdvancedControl, string sSaveName)
        {
            if (SelectedLocation == null) return;
            ConfigureDefaultAdvancedSearch(objAdvancedControl);
            objAdvancedControl.OKButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Save;
            objAdvancedControl.EditFormVisibility = Visibility.Visible;
            objAdvancedControl.EditFormNameValue = sSaveName;
            objAdvancedControl.SetNameFocus();
        }
        #endregion

        #region Common
        private void ConfigureDefaultAdvancedSearch(AdvancedSearchControl objAdvancedControl)
        {
            // Show the popup
            ShowInstanceAdvancedSearchForms();
            SetSourceConditions(objAdvancedControl);
            objAdvancedControl.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Seeds the control with the conditions held by ServiceSearch, or with a new condition
        /// built from the search text when there are none. The conditions are scoped to the
        /// selected location, which must not be null here.
        /// </summary>
        private void SetSourceConditions(AdvancedSearchControl objAdvancedControl)
        {
            // Set the conditions to configure the search
            IList<SearchCondition> lstConditions = ServiceSearch.Conditions;
            if ((ServiceSearch.Conditions == null) ||
                (ServiceSearch.Conditions.Count == 0))
            {
                lstConditions = ServiceSearch.CreateNewCondition(txtSearch.Text);
            }

            objAdvancedControl.SetSourceConditions(SelectedLocation.Location, lstConditions);
        }
        #endregion

        #region SmartSearch events

        #region Search
        /// <summary>
        /// Runs a saved smart search. It stores the search and points the selected location at the
        /// search's own location, found by number. It runs the stored conditions and shows the
        /// smart command bar while hiding the plain and shared ones. The location field is set
        /// without a change notice; the caller follows up with SetSelectedItem.
        /// </summary>
        private void DoInstanceSmartSearch(ISmartSearch objSmartSearch)
        {
            ConfigureUISearch();

            _objSelectedSmartSearch = objSmartSearch;
            _objSelectedLocation = ServiceCache.GetLocationViewModel(SelectedSmartSearch.Location.Number);

            StartInstanceAdvancedLocalSearch(objSmartSearch.Search.Conditions);

            // Configure the interface for smart search edit and search
            ucSmartSearchCommands.Visibility = Visibility.Visible;
            ucSmartSearchCommands.LeftButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedCommand_Advanced;
            ucSmartSearchCommands.RightButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedCommand_Edit;
            ucAdvancedSearch.Visibility = Visibility.Collapsed;
            ucAdvancedSearchCommands.Visibility = Visibility.Collapsed;
            ucSharedSmartAdvancedSearch.Visibility = Visibility.Collapsed;
            ucSharedSmartCommands.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region ShardeSmartSearch events
        /// <summary>
        /// Works like DoInstanceSmartSearch for a shared smart search chosen in the locations tree.
        /// It shows the shared command bar instead and restores the cursor set by
        /// trvLocations_SelectedItemChanged.
        /// </summary>
        private void DoInstanceSharedSmartSearch(ISmartSearch objSmartSearch)
        {
            ConfigureUISearch();

            _objSelectedSmartSearch = objSmartSearch;
            _objSelectedLocation = ServiceCache.GetLocationViewModel(SelectedSmartSearch.Location.Number);

            StartInstanceAdvancedLocalSearch(objSmartSearch.Search.Conditions);

            // Configure the interface for smart search edit and search
            ucSharedSmartCommands.Visibility = Visibility.Visible;
            ucSharedSmartCommands.LeftButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedCommand_Advanced;
            ucSharedSmartCommands.RightButtonText = PELRIMEX.Interface.Properties.Resources.AdvancedCommand_Edit;
            ucAdvancedSearchCommands.Visibility = Visibility.Collapsed;
            ucAdvancedSearch.Visibility = Visibility.Collapsed;
            ucSmartSearchCommands.Visibility = Visibility.Collapsed;
            ucSmartAdvancedSearch.Visibility = Visibility.Collapsed;

            Cursor = Cursors.Arrow;
        }
        #endregion

        /// <summary>
        /// Shows the offline results panel in place of the product list, with the searching brush.
        /// Every advanced and smart search start uses this.
        /// </summary>
        private void ConfigureUISearch()
        {
            lvProducts.Visibility = Visibility.Collapsed;
            pnlOfflineSearchResults.Visibility = Visibility.Visible;

            if (pnlAdvancedLocalSearch.Visibility == Visibility.Collapsed)
            {
                pnlAdvancedLocalSearch.Visibility = Visibility.Visible;
            }

            lvSearchResultOfflineItems.Background = FindResource("bgSearching") as VisualBrush;
        }
        #endregion

        #region SaveSmartSearch
        /// <summary>
        /// Saves a new smart search under the given name through the given location's manager and
        /// appends it to that location's smart search nodes.
        /// </summary>
        private void DoSaveSmartSearch(ISearch objSearch, string sSaveName, ViewModelLocation objViewModelLocation)
        {
            // Save the Smart Search
            if (string.IsNullOrEmpty(sSaveName)) return;
            ISmartSearch objSmartSearch = objViewModelLocation.Location.Manager.SmartSearchServices.SaveNewSearch(objSearch, sSaveName);

            objViewModelLocation.ChildrenSmartSearches.Add(objSmartSearch);
        }

        private void DoSaveSmartSearchFromEdit(string sSaveName, IList<SearchCondition> lstConditions)
        {
            // If there is no name or conditions, doesn't save the smart search
            if (string.IsNullOrEmpty(sSaveName)) return;
            if (string.IsNullOrEmpty(lstConditions[0].OriginalTerm.ToString())) return;

            // The index is read before removal so that the node can be put back where it was.
            int nSelectedIndex = SelectedLocation.ChildrenSmartSearches.IndexOf(SelectedSmartSearch);

            // Remove to force a full update on the UI
            SelectedLocation.ChildrenSmartSearches.Remove(SelectedSmartSearch);

            SelectedSmartSearch.Name = sSaveName;
            // The old conditions are cleared before the new ones are added, so the saved search
            // holds exactly the edited list.
            SelectedSmartSearch.Search.ClearCondition();

            foreach (SearchCondition objCondition in lstConditions)
            {
                SelectedSmartSearch.Search.AddCondition(objCondition);
            }

            // Persists the renamed search with its new conditions through the selected location's
            // smart search services.
            SelectedLocation.Location.Manager.SmartSearchServices.Post(SelectedSmartSearch);

            // Put the item in its original position
            SelectedLocation.ChildrenSmartSearches.Insert(nSelectedIndex, SelectedSmartSearch);
        }

        /// <summary>
        /// Applies the edited name and conditions to the selected smart search and posts it through
        /// the selected shared folder, together with the selected shared smart search node.
        /// lstConditions must hold at least one item, since the first item is read.
        /// </summary>
        private void DoSaveSharedSmartSearchFromEdit(string sSaveName, IList<SearchCondition> lstConditions)
        {
            // If there is no name or conditions, doesn't save the smart search
            if (string.IsNullOrEmpty(sSaveName)) return;
            if (string.IsNullOrEmpty(lstConditions[0].OriginalTerm.ToString())) return;

            int nSelectedIndex = SelectedLocation.ChildrenSmartSearches.IndexOf(SelectedSmartSearch);

            // Remove to force a full update on the UI
            SelectedLocation.ChildrenSmartSearches.Remove(SelectedSmartSearch);

            SelectedSmartSearch.Name = sSaveName;
            SelectedSmartSearch.Search.ClearCondition();

            foreach (SearchCondition objCondition in lstConditions)
            {
                SelectedSmartSearch.Search.AddCondition(objCondition);
            }

            SelectedSharedFolder.PostSharedSmartSearch(_objSelectedSharedSmartSearch, SelectedSmartSearch);
        }
        #endregion

        #region Smart search management

        /// <summary>
        /// Removes the search from the selected location's store and then from that location's tree
        /// nodes.
        /// </summary>
        private void DoDeleteSmartSearch(ISmartSearch objSmartSearch)
        {
            SelectedLocation.Location.Manager.SmartSearchServices.Remove(objSmartSearch);
            SelectedLocation.ChildrenSmartSearches.Remove(objSmartSearch);
        }

        #endregion

        #endregion

        #region Locations management

        /// <summary>
        /// Both trees bind to the same cached list of locations.
        /// </summary>
        private void FillLocations()
        {
            trvLocations.ItemsSource = ServiceCache.Locations;
            trvSmartSearches.ItemsSource = ServiceCache.Locations;
        }

        #region SetSelectedItem
        /// <summary>
        /// Derives the location, author, library, shared folder and shared smart search from the
        /// kind of tree node selected, and clears the rest. For example, a library node gives
        /// library = the node, author = its parent and location = its grandparent. Shared items
        /// find their location by number through ServiceCache. Any other node, including null,
        /// clears all five. A change notice is raised for each afterwards.
        /// </summary>
        private void SetSelectedItem(TreeViewItemViewModel objSelectedItem)
        {
            if (objSelectedItem is ViewModelLocation)
            {
                _objSelectedLocation = (objSelectedItem as ViewModelLocation);
                _objSelectedAuthor = null;
                _objSelectedLibrary = null;
                _objSelectedSharedFolder = null;
                _objSelectedSharedSmartSearch = null;
            }
            else if (objSelectedItem is ViewModelAuthor)
            {
                _objSelectedLocation = (objSelectedItem.Parent as ViewModelLocation);
                _objSelectedAuthor = (objSelectedItem as ViewModelAuthor);
                _objSelectedLibrary = null;
                _objSelectedSharedFolder = null;
                _objSelectedSharedSmartSearch = null;
            }
            else if (objSelectedItem is ViewModelLibrary)
            {
                _objSelectedLocation = (objSelectedItem.Parent.Parent as ViewModelLocation);
                _objSelectedAuthor = (objSelectedItem.Parent as ViewModelAuthor);
                _objSelectedLibrary = (objSelectedItem as ViewModelLibrary);
                _objSelectedSharedFolder = null;
                _objSelectedSharedSmartSearch = null;
            }
            else if (objSelectedItem is ViewModelProductClassification)
            {
                var objClassification = (objSelectedItem as ViewModelProductClassification);
                // Classification nodes reach their library through ParentLibrary and climb to the
                // author and location from there.
                _objSelectedLocation = (objClassification.ParentLibrary.Parent.Parent as ViewModelLocation);
                _objSelectedAuthor = (objClassification.ParentLibrary.Parent as ViewModelAuthor);
                _objSelectedLibrary = objClassification.ParentLibrary;
                _objSelectedSharedFolder = null;
                _objSelectedSharedSmartSearch = null;
            }
            else if (objSelectedItem is ViewModelSharedFolder)
            {
                var objSharedFolder = (objSelectedItem as ViewModelSharedFolder);
                _objSelectedSharedFolder = objSharedFolder;
                _objSelectedLocation = ServiceCache.GetLocationViewModel(objSharedFolder.SharedFolder.Location.Number);
                _objSelectedAuthor = null;
                _objSelectedLibrary = null;
                _objSelectedSharedSmartSearch = null;
            }
            else if (objSelectedItem is ViewModelSharedSmartSearch)
            {
                var objSharedSmartSearch = (objSelectedItem as ViewModelSharedSmartSearch);
                _objSelectedSharedFolder = (objSharedSmartSearch).Parent as ViewModelSharedFolder;
                _objSelectedLocation = ServiceCache.GetLocationViewModel(objSharedSmartSearch.SharedSmartSearch.Location.Number);
                _objSelectedAuthor = null;
                _objSelectedLibrary = null;
                _objSelectedSharedSmartSearch = objSharedSmartSearch;
            }
            else if (objSelectedItem is ViewModelRootSharedFolder)
            {
                _objSelectedLocation = (objSelectedItem.Parent as ViewModelLocation);
                _objSelectedAuthor = null;
                _objSelectedLibrary = null;
                _objSelectedSharedFolder = null;
                _objSelectedSharedSmartSearch = null;
            }
            else
            {
                _objSelectedLocation = null;
                _objSelectedAuthor = null;
                _objSelectedLibrary = null;
                _objSelectedSharedFolder = null;
                _objSelectedSharedSmartSearch = null;
            }
            FirePropertyChanged("SelectedLocation");
            FirePropertyChanged("SelectedAuthor");
            FirePropertyChanged("SelectedLibrary");
            FirePropertyChanged("SelectedSharedFolder");
            FirePropertyChanged("HasSelectedSharedFolder");
            FirePropertyChanged("SelectedSharedSmartSearch");
        }
        #endregion

        #region RefreshTreeViewItem
        /// <summary>
        /// Refreshes the node. For a classification it also reloads what is shown, since its
        /// product list may have changed.
        /// </summary>
        private void RefreshTreeViewItem(TreeViewItemViewModel objModel)
        {
            if (objModel != null)
            {
                objModel.Refresh();
            }
            if (objModel is ViewModelProductClassification)
            {
                ReshowProducts();
            }
        }

        /// <summary>
        /// While search results are showing, runs the active advanced search again; otherwise
        /// reloads products for the selected classification or shared folder. Other kinds of node
        /// leave the view unchanged.
        /// </summary>
        private void ReshowProducts()
        {
            if (lvProducts.Visibility == Visibility.Collapsed && lvSearchResultOfflineItems.Visibility == Visibility.Visible)
            {
                DoInstanceAdvancedSearch();
                return;
            }
            var objItem = trvLocations.SelectedItem;
            if (objItem is ViewModelProductClassification)
            {
                ShowProducts(objItem as ViewModelProductClassification);
            }
            else if (objItem is ViewModelSharedFolder)
            {
                ShowProducts(objItem as ViewModelSharedFolder);
            }
        }

        /// <summary>
        /// Cancels any running load and starts a new worker for the classification. The cancelled
        /// worker still completes later through its own handler.
        /// </summary>
        private void ShowProducts(ViewModelProductClassification objProductClassification)
        {
            if (_objProductLoaderWorker != null && _objProductLoaderWorker.IsBusy)
            {
                _objProductLoaderWorker.CancelAsync();
            }
            // WorkerSupportsCancellation must be true for CancelAsync to be allowed on this worker
            // later.
            _objProductLoaderWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _objProductLoaderWorker.DoWork += objLoadProductsWorker_DoWork;
            _objProductLoaderWorker.RunWorkerCompleted += objLoadProductsWorker_RunWorkerCompleted;
            _objProductLoaderWorker.RunWorkerAsync(objProductClassification);
        }

        /// <summary>
        /// Same as the classification overload, but wired to the shared folder handlers.
        /// </summary>
        private void ShowProducts(ViewModelSharedFolder objSharedFolder)
        {
            if (_objProductLoaderWorker != null && _objProductLoaderWorker.IsBusy)
            {
                _objProductLoaderWorker.CancelAsync();
            }
            _objProductLoaderWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
            _objProductLoaderWorker.DoWork += objLoadProductsSharedFolderWorker_DoWork;
            _objProductLoaderWorker.RunWorkerCompleted += objLoadProductsSharedFolderWorker_RunWorkerCompleted;
            _objProductLoaderWorker.RunWorkerAsync(objSharedFolder);
        }

        /// <summary>
        /// Runs on a worker thread and checks for cancellation before and after the lookup, leaving
        /// e.Result unset when cancelled. The display type picks one of the classification's
        /// prepared lists. All asks for every type in the allowed mask, and any unmatched type
        /// gives an empty list.
        /// </summary>
        private void objLoadProductsWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var objWorker = (sender as BackgroundWorker);
            if (objWorker.CancellationPending) return;
            var objProductClassification = (e.Argument as ViewModelProductClassification);
            List<AModelProductGraphic> lstProducts = null;

            switch (CurrentDisplayGraphicType)
            {
                case DisplayGraphicType.All:
                    lstProducts = objProductClassification.GetProductAllGraphics(DisplayGraphicTypeValues);
                    break;
                case DisplayGraphicType.EmptyRFAFile:
                    lstProducts = objProductClassification.ProductEmptyGraphics;
                    break;
                case DisplayGraphicType.RFA:
                    lstProducts = objProductClassification.ProductRFAGraphics;
                    break;
                case DisplayGraphicType.RvtFile:
                    lstProducts = objProductClassification.ProductRVTGraphics;
                    break;
                case DisplayGraphicType.Revit:
                    lstProducts = objProductClassification.ProductRevitGraphics;
                    break;
                case DisplayGraphicType.AutoCAD2D:
                    lstProducts = objProductClassification.ProductDWG2DGraphics;
                    break;
                case DisplayGraphicType.AutoCAD3D:
                    lstProducts = objProductClassification.ProductDWG3DGraphics;
                    break;
                case DisplayGraphicType.AutoCAD2D3D:
                    lstProducts = objProductClassification.ProductDWG2D3DGraphics;
                    break;
                case DisplayGraphicType.Typical:
                    lstProducts = objProductClassification.ProductTypicalGraphics;
                    break;
                default:
                    lstProducts = new List<AModelProductGraphic>();
                    break;
            }
            if (objWorker.CancellationPending) return;
            // ToList hands the view a separate list rather than the classification's own.
            e.Result = lstProducts.ToList();
        }

        /// <summary>
        /// Makes the same selection as objLoadProductsWorker_DoWork, but from the shared folder's
        /// lists; here the list is passed on as it is, without a copy.
        /// </summary>
        private void objLoadProductsSharedFolderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            var objWorker = (sender as BackgroundWorker);
            if (objWorker.CancellationPending) return;
            var objModel = (e.Argument as ViewModelSharedFolder);
            List<AModelProductGraphic> lstProducts = null;

            switch (CurrentDisplayGraphicType)
            {
                case DisplayGraphicType.All:
                    lstProducts = objModel.SharedFolder.GetProductAllGraphics(DisplayGraphicTypeValues);
                    break;
                case DisplayGraphicType.EmptyRFAFile:
                    lstProducts = objModel.SharedFolder.ProductEmptyGraphics;
                    break;
                case DisplayGraphicType.RFA:
                    lstProducts = objModel.SharedFolder.ProductRFAGraphics;
                    break;
                case DisplayGraphicType.RvtFile:
                    lstProducts = objModel.SharedFolder.ProductRVTGraphics;
                    break;
                case DisplayGraphicType.Revit:
                    lstProducts = objModel.SharedFolder.ProductRevitGraphics;
                    break;
                case DisplayGraphicType.AutoCAD2D:
                    lstProducts = objModel.SharedFolder.ProductDWG2DGraphics;
                    break;
                case DisplayGraphicType.AutoCAD3D:
                    lstProducts = objModel.SharedFolder.ProductDWG3DGraphics;
                    break;
                case DisplayGraphicType.AutoCAD2D3D:
                    lstProducts = objModel.SharedFolder.ProductDWG2D3DGraphics;
                    break;
                case DisplayGraphicType.Typical:
                    lstProducts = objModel.SharedFolder.ProductTypicalGraphics;
                    break;
                default:
                    lstProducts = new List<AModelProductGraphic>();
                    break;
            }
            if (objWorker.CancellationPending) return;
            e.Result = lstProducts;
        }

        /// <summary>
        /// Publishes the loaded list to the view and restores the cursor set when the node was
        /// selected. It logs any error and detaches the worker's handlers.
        /// </summary>
        private void objLoadProductsWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The list is null after cancellation or an error, which empties the bound list.
            _lstClassificationProducts = e.Error == null ? (e.Result as List<AModelProductGraphic>) : null;
            // The change notice tells bindings to read ClassificationProducts again.
            FirePropertyChanged("ClassificationProducts");
            Cursor = Cursors.Arrow;

            if (e.Error != null)
            {
                ServiceLogger.LogMessage("*** ERROR trying to get product from the classification. See details below.");
                ServiceLogger.LogError(e.Error);
            }

            var objWorker = (sender as BackgroundWorker);
            if (objWorker != null)
            {
                objWorker.DoWork -= objLoadProductsWorker_DoWork;
                objWorker.RunWorkerCompleted -= objLoadProductsWorker_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Shared folder counterpart of objLoadProductsWorker_RunWorkerCompleted; a null result
        /// also empties the view.
        /// </summary>
        private void objLoadProductsSharedFolderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _lstClassificationProducts = e.Error == null ? (e.Result as List<AModelProductGraphic>) : null;
            FirePropertyChanged("ClassificationProducts");
            Cursor = Cursors.Arrow;

            if (e.Error != null)
            {
                ServiceLogger.LogMessage("*** ERROR trying to get product from the shared folder. See details below.");
                ServiceLogger.LogError(e.Error);
            }

            var objWorker = (sender as BackgroundWorker);
            if (objWorker != null)
            {
                objWorker.DoWork -= objLoadProductsSharedFolderWorker_DoWork;
                objWorker.RunWorkerCompleted -= objLoadProductsSharedFolderWorker_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Asks the main location, not the selected one, whether the author is read-only.
        /// </summary>
        private bool CheckIsReadOnly(ModelAuthor objAuthor)
        {
            return ServiceCache.MainLocation.CheckIsAuthorReadOnly(objAuthor.Author);
        }

        /// <summary>
        /// Removes the library through its view model and does nothing for null. Any exception is
        /// logged and reported with the library permission message.
        /// </summary>
        private void RemoveLibrary(ViewModelLibrary objSelectedLibrary)
        {
            if (objSelectedLibrary == null) return;

            try
            {
                objSelectedLibrary.RemoveLibrary();
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage("*** ERROR trying to delete library. See details below.");
                ServiceLogger.LogError(ex);
                MessageBox.Show(CONST_S_LIBRARY_READ_ONLY_PERMISSION_MESSAGE, CONST_S_LIBRARY_READ_ONLY_PERMISSION_MESSAGE_CAPTION, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Removes the author through the selected location's author services. Any exception is
        /// logged and reported with the author permission message.
        /// </summary>
        private void RemoveAuthor(ViewModelAuthor objSelectedAuthor)
        {
            if (objSelectedAuthor == null) return;
            
            try
            {
                SelectedLocation.Location.Manager.AuthorServices.RemoveAuthor(objSelectedAuthor.Author.Author);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage("*** ERROR trying to delete author. See details below.");
                ServiceLogger.LogError(ex);
                MessageBox.Show(CONST_S_AUTHOR_READ_ONLY_PERMISSION_MESSAGE, CONST_S_AUTHOR_READ_ONLY_PERMISSION_MESSAGE_CAPTION, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        #endregion

        #region Inserts of products

        /// <summary>
        /// Inserts the selected product from whichever list is visible. When nothing is selected
        /// and the list holds exactly one item, that item is selected and used. Offline search
        /// items are converted to full graphics first. When no product results, the user is asked
        /// to select one.
        /// </summary>
        private void InsertSelectedProduct()
        {
            AModelProductGraphic objProductGraphic = null;
            if (lvProducts.Visibility == Visibility.Visible)
            {
                if (lvProducts.SelectedItem == null && lvProducts.Items.Count == 1)
                {
                    lvProducts.SelectedItem = lvProducts.Items[0];
                }
                objProductGraphic = lvProducts.SelectedItem as AModelProductGraphic;
            }
            else if (pnlOfflineSearchResults.Visibility == Visibility.Visible)
            {
                if (lvSearchResultOfflineItems.SelectedItem == null && lvSearchResultOfflineItems.Items.Count == 1)
                {
                    lvSearchResultOfflineItems.SelectedItem = lvSearchResultOfflineItems.Items[0];
                }
                var modelProductGraphic = lvSearchResultOfflineItems.SelectedItem as ModelOfflineProductGraphic;
                if (modelProductGraphic != null)
                {
                    objProductGraphic = modelProductGraphic.GetModelGraphic(true);
                }
            }
            if (objProductGraphic == null)
            {
                MessageBox.Show(this, PELRIMEX.Interface.Properties.Resources.msgSelectProductFirst, PELRIMEX.Interface.Properties.Resources.msgSelectProductFirstTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }
            InsertProduct(objProductGraphic);
        }

        /// <summary>
        /// Central insert path for every button, double click and automatic insert. It checks the
        /// graphic file, offering a retry that calls this method again, and records the use. For
        /// typical items it checks for missing libraries. It then hands the graphic to
        /// OnInsertRequested with the window hidden, or closes the window with a true result.
        /// </summary>
        private void InsertProduct(AModelProductGraphic objProductGraphic)
        {
            if (_bAlreadyInserted) return;
            _bAlreadyInserted = true;

            if (!objProductGraphic.CheckGraphicFilename())
            {
                // Cleared before the prompt so the retry call is not blocked by the guard.
                _bAlreadyInserted = false;
                if (MessageBox.Show(
                    String.Format(PELRIMEX.Interface.Properties.Resources.msgUnableDownloadProduct, objProductGraphic.PartNumber),
                    PELRIMEX.Interface.Properties.Resources.msgUnableDownloadProductTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    InsertProduct(objProductGraphic);
                }
                return;
            }

            // Records the use with the OLDINSERT tag before the insert goes on.
            objProductGraphic.TryLoggingContentUseAsync("OLDINSERT");

            // Exposed through SelectedProductGraphic so callers can read it after the dialog
            // returns.
            _objSelectedProductGraphic = objProductGraphic;
            if (objProductGraphic.IsTypical)
            {
                var objLibraryList = new List<PELRIMEXLibrary>();
                var objGraphic = objProductGraphic as ModelProductGraphicTypical;
                // Collects each library used by the typical item's products once, for the missing
                // libraries check.
                foreach (PELRIMEXProduct objItem in objGraphic.ModelLibraryTypical.Items)
                {
                    if (!objLibraryList.Contains(objItem.Library))
                    {
                        objLibraryList.Add(objItem.Library);
                    }
                }

                var dlgLibraries = new WindowTypicalMissingLibraries();
                dlgLibraries.FillLibraryInfo(objLibraryList);
                dlgLibraries.Owner = this;
                // The dialog is shown only when the check found a problem; cancelling it clears
                // the guard and abandons the insert.
                if (dlgLibraries.HasProblem && !dlgLibraries.ShowDialog().Value)
                {
                    _bAlreadyInserted = false;
                    return;
                }
            }

            if (OnInsertRequested != null)
            {
                // The window is hidden rather than closed while the handler works, so it can be
                // shown again afterwards. The finally block runs Show and the guard reset even
                // when the handler throws.
                Hide();
                try
                {
                    OnInsertRequested(this, objProductGraphic);
                }
                finally
                {
                    try
                    {
                        Show();
                        _bAlreadyInserted = false;
                    }
                    catch (InvalidOperationException)
                    {
                        // Ignores, because sometimes, the dialog is closed before this command
                        // is executed. This will cause an exception because the window (hide, not closed)
                        // cannot be shown as it is not created
                        ServiceLogger.LogMessage("*** WARNING: the system was not able to Show the WindowInsertProduct dialog because is was previously closed, not hidden.");
                    }
                }
            }
            else
            {
                try
                {
                    // Setting DialogResult throws when the window was not shown modally; that case
                    // is ignored, and RealDialogResult still ends the ShowDialog loop.
                    DialogResult = true;
                }
                catch (InvalidOperationException)
                {
                    // Ignores, because sometimes, the dialog is closed before this command
                    // is executed. This will cause an exception because the dialog is not being "opened"
                    // as modal.
                }
                // ShowDialog only tests RealDialogResult for non-null, and what the caller
                // receives comes from DialogResult.
                RealDialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Returns the selected items of whichever product list is visible, converting offline
        /// search items. The list is empty when neither panel is visible or nothing is selected.
        /// </summary>
        private IList<AModelProductGraphic> GetSelectedItems()
        {
            IList<AModelProductGraphic> lstReturn = new List<AModelProductGraphic>();
            if (lvProducts.Visibility == Visibility.Visible)
            {
                foreach (AModelProductGraphic objItem in lvProducts.SelectedItems)
                {
                    lstReturn.Add(objItem);
                }
            }
            else if (pnlOfflineSearchResults.Visibility == Visibility.Visible)
            {
                foreach (ModelOfflineProductGraphic objItem in lvSearchResultOfflineItems.SelectedItems)
                {
                    lstReturn.Add(objItem.GetModelGraphic(false));
                }
            }
            return lstReturn;
        }
        #endregion

        #region UserTags

        /// <summary>
        /// Builds the tags to show for the current selection. Several items give only the tags
        /// their products share and disable the main insert button. One item gives its product's
        /// own tags and enables the button. No selection gives null and leaves the button as it
        /// was.
        /// </summary>
        private ReadOnlyObservableCollection<IModelItemTag> GetSelectedItemsTags()
        {
            ReadOnlyObservableCollection<IModelItemTag> objReturn = null;
            var objSelectedItems = GetSelectedItems();

            if (objSelectedItems.Count > 1)
            {
                var models = new List<ModelProduct>();
                foreach (AModelProductGraphic objGraphic in objSelectedItems)
                {
                    models.Add(objGraphic.ProductOwner);
                }

                var tags = new ObservableCollection<IModelItemTag>();
                ModelProduct.LoadCommonTags(models, tags);

                objReturn = new ReadOnlyObservableCollection<IModelItemTag>(tags);
                btnMainInsert.IsEnabled = false;
            }
            else if (objSelectedItems.Count == 1)
            {
                objReturn = objSelectedItems[0].ProductOwner.ReadOnlyModelTags;
                btnMainInsert.IsEnabled = true;
            }

            return objReturn;
        }

        /// <summary>
        /// Adds the typed tag to the product of every selected item, then clears and hides the form
        /// and rebuilds the tag list. An empty value does nothing, and any exception is swallowed.
        /// </summary>
        private void AddNewUserTag(object objSenderControl)
        {
            var objSenderButton = (objSenderControl as Control);
            // The form is the TagFormItem placeholder that UpdateUserTagsSource appends, reached
            // through the button's DataContext.
            var objForm = (objSenderButton.DataContext as TagFormItem);

            try
            {
                var sTagValue = objForm.Value;
                if (string.IsNullOrEmpty(sTagValue)) return;

                var objSelectedItems = GetSelectedItems();

                foreach (AModelProductGraphic objGraphic in objSelectedItems)
                {
                    objGraphic.ProductOwner.AddNewTag(sTagValue);
                }

                objForm.Value = string.Empty;
                objForm.UpdateVisibility(false);
                UpdateUserTagsSource();
            }
            catch { }
        }

        /// <summary>
        /// Clears and hides the tag form reached through the control's DataContext, without saving
        /// anything.
        /// </summary>
        private void CancelNewUserTag(object sender)
        {
            var objSenderControl = (sender as Control);
            var objForm = (objSenderControl.DataContext as TagFormItem);
            objForm.Value = string.Empty;
            objForm.UpdateVisibility(false);
        }

        /// <summary>
        /// The button's Tag holds the tag input control. DoEvents lets the form become visible
        /// first, since WPF does not give focus to a collapsed element.
        /// </summary>
        private void ShowNewUserTagForm(Button btnShowNewUserTagForm, TagFormItem objForm)
        {
            objForm.UpdateVisibility(true);
            ControlHelper.DoEvents();

            var objNewTag = btnShowNewUserTagForm.Tag as Control;
            objNewTag.Focus();
        }

        /// <summary>
        /// Removes the tag with the clicked tag's name from the product of every selected item and
        /// rebuilds the tag list; exceptions are swallowed.
        /// </summary>
        private void RemoveUserTag(object sender)
        {
            var objSenderControl = (sender as Control);
            var modelTag = (objSenderControl.DataContext as ModelUserTag);
            try
            {
                var objSelectedItems = GetSelectedItems();

                // Remove the tag from all items
                foreach (AModelProductGraphic objGraphic in objSelectedItems)
                {
                    objGraphic.ProductOwner.RemoveTag(modelTag.Name);
                }

                UpdateUserTagsSource();
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds lvTags from the selection's tags plus the form placeholder, assigning a new
        /// list each time; a null tag set clears the view.
        /// </summary>
        private void UpdateUserTagsSource()
        {
            var objTags = GetSelectedItemsTags();
            if (objTags == null)
            {
                lvTags.ItemsSource = null;
                return;
            }

            var objTagsItems = new List<object>(objTags.Cast<object>().ToList());
            // Adding the the contorl form item in the end of the list so it 
            // will always last in its position.
            objTagsItems.Add(_objTagForm);

            lvTags.ItemsSource = objTagsItems;
        }
        #endregion

        /// <summary>
        /// Closes the popup that contains the sender; does nothing when no popup ancestor is found.
        /// </summary>
        private void ClosePopupAndFlip(DependencyObject sender, ListBox objList)
        {
            var objParentPopup = ControlHelper.FindLogicalAncestor<Popup>(sender);
            if (objParentPopup == null) return;
            objParentPopup.IsOpen = false;
        }

        #region SharedFolders

        /// <summary>
        /// Adds a shared folder under the selected root shared folder node, or otherwise under the
        /// selected shared folder node.
        /// </summary>
        private void AddNewSharedFolder()
        {
            var objRootSharedFolderModel = trvLocations.SelectedItem as ViewModelRootSharedFolder;
            if (objRootSharedFolderModel != null)
            {
                objRootSharedFolderModel.AddNewSharedFolder();
            }
            else
            {
                var objSharedFolderModel = trvLocations.SelectedItem as ViewModelSharedFolder;
                objSharedFolderModel.AddNewSharedFolder();
            }
        }

        /// <summary>
        /// Removing a folder that still has contents raises FolderNotEmptyException, which is
        /// reported to the user instead of propagating.
        /// </summary>
        private void RemoveSharedFolder()
        {
            try
            {
                var objSharedFolderModel = trvLocations.SelectedItem as ViewModelSharedFolder;
                objSharedFolderModel.RemoveSharedFolder();
            }
            catch (FolderNotEmptyException)
            {
                MessageBox.Show(PELRIMEX.Interface.Properties.Resources.msgSharedFolderNotEmpty, PELRIMEX.Interface.Properties.Resources.msgSharedFolderNotEmptyTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
        /// Starts renaming the selected shared folder node.
        /// </summary>
        private void RenameSharedFolder()
        {
            var objSharedFolderModel = trvLocations.SelectedItem as ViewModelSharedFolder;
            objSharedFolderModel.Rename();
        }
        /// <summary>
        /// Adds the graphics to the target folder and refreshes its node. A null target, as when a
        /// drop misses every shared folder, does nothing.
        /// </summary>
        private void AddItemSharedFolder(ViewModelSharedFolder objSharedFolderModel, IList<AModelProductGraphic> lstGraphics)
        {
            if (objSharedFolderModel == null) return;

            objSharedFolderModel.AddItemLibrary(lstGraphics);
            objSharedFolderModel.Refresh();
        }

        private void CopySmartSearchToSharedFolder(ViewModelSharedFolder objSharedFolderModel, ISmartSearch objSmartSearchToCopy)
        {
            objSharedFolderModel.CopySmartSearch(objSmartSearchToCopy);
        }

        /// <summary>
        /// Moves a shared smart search by drag, and requires the selected node to be the shared
        /// smart search being dragged. The model moves it between folders and a new node is added
        /// under the target. The old node is found in SelectedSharedFolder by Equals on its search
        /// and removed.
        /// </summary>
        private void MoveSharedSmartSearch(ViewModelSharedFolder objSharedFolderModel, ModelSharedSmartSearch objSmartSearchToMove)
        {
            if (!(trvLocations.SelectedItem is ViewModelSharedSmartSearch)) return;

            var objSharedSmartSearch = trvLocations.SelectedItem as ViewModelSharedSmartSearch;
            var objSharedFolder = objSharedSmartSearch.Parent as ViewModelSharedFolder;

            objSharedFolderModel.MoveSmartSearch(objSmartSearchToMove, objSharedFolder.SharedFolder, objSharedFolderModel.SharedFolder);
            objSharedSmartSearch = new ViewModelSharedSmartSearch(objSharedFolderModel, objSmartSearchToMove);
            objSharedFolderModel.Children.Add(objSharedSmartSearch);

            // Removing this node
            objSharedSmartSearch = SelectedSharedFolder.Children.Where(objChild =>
                                                    (objChild is ViewModelSharedSmartSearch &&
                                                    (objChild as ViewModelSharedSmartSearch).SharedSmartSearch.Equals(objSmartSearchToMove)))
                                                    .FirstOrDefault() as ViewModelSharedSmartSearch;

            if (objSharedSmartSearch != null)
            {
                SelectedSharedFolder.Children.Remove(objSharedSmartSearch);
            }
        }

        private void RemoveSharedSmartSearch()
        {
            SelectedSharedFolder.RemoveSmartSearch(SelectedSharedSmartSearch);
        }

        #endregion

        #endregion

        #region Shows

        /// <summary>
        /// Hides the base ShowDialog. WPF opens only a hidden window modally, so Hide comes first.
        /// The loop reopens the dialog whenever the modal call returns while RealDialogResult is
        /// still null. It returns DialogResult once an insert or the Closing handler has set
        /// RealDialogResult.
        /// </summary>
        public bool? ShowDialog()
        {
            while (RealDialogResult == null)
            {
                Hide();
                base.ShowDialog();
            }
            return DialogResult;
        }

        /// <summary>
        /// Presets the local search term, so Window_Loaded switches to local mode and searches for
        /// it; a single hit is inserted at once.
        /// </summary>
        public bool? ShowDialog(string sSearchTerm)
        {
            _sLocalSearchTerm = sSearchTerm;
            return ShowDialog();
        }

        #endregion

        #endregion
        #endregion

        #region EventHandlers

        #region Window events

        #region OnPositionLoading
        /// <summary>
        /// Restores the splitter widths saved by OnPositionSaving. All four settings must be
        /// present and parse; otherwise the markup widths stay. For example, type "Star" with value
        /// "2" gives new GridLength(2, GridUnitType.Star). Enum.IsDefined compares the names
        /// case-sensitively.
        /// </summary>
        private void OnPositionLoading(DialogAutoPositioner.WindowPositionSettings objSettings)
        {
            var sNavigationColumnWidthType = objSettings.GetProperty("NavigationWidth_Type");
            var sNavigationColumnWidthValue = objSettings.GetProperty("NavigationWidth_Value");
            var sContentColumnWidthType = objSettings.GetProperty("ContentWidth_Type");
            var sContentColumnWidthValue = objSettings.GetProperty("ContentWidth_Value");
            double dNavigationColumnWidthValue = 0;
            double dContentColumnWidthValue = 0;
            if (!string.IsNullOrEmpty(sNavigationColumnWidthType) &&
                Enum.IsDefined(typeof(GridUnitType), sNavigationColumnWidthType) &&
                double.TryParse(sNavigationColumnWidthValue, out dNavigationColumnWidthValue) &&
                !string.IsNullOrEmpty(sContentColumnWidthType) &&
                Enum.IsDefined(typeof(GridUnitType), sContentColumnWidthType) &&
                double.TryParse(sContentColumnWidthValue, out dContentColumnWidthValue))
            {
                colContentLocal.Width = new GridLength(dContentColumnWidthValue, (GridUnitType)Enum.Parse(typeof(GridUnitType), sContentColumnWidthType));
                colNavigationLocal.Width = new GridLength(dNavigationColumnWidthValue, (GridUnitType)Enum.Parse(typeof(GridUnitType), sNavigationColumnWidthType));
            }
        }
        #endregion

        #region OnPositionSaving
        /// <summary>
        /// Saves each column's unit type by enum name and its numeric value, in the format
        /// OnPositionLoading parses.
        /// </summary>
        private void OnPositionSaving(DialogAutoPositioner.WindowPositionSettings objSettings)
        {
            objSettings.SetProperty("NavigationWidth_Type", Enum.GetName(typeof(GridUnitType), colNavigationLocal.Width.GridUnitType));
            objSettings.SetProperty("NavigationWidth_Value", colNavigationLocal.Width.Value);
            objSettings.SetProperty("ContentWidth_Type", Enum.GetName(typeof(GridUnitType), colContentLocal.Width.GridUnitType));
            objSettings.SetProperty("ContentWidth_Value", colContentLocal.Width.Value);
        }
        #endregion

        #region Window_Loaded
        /// <summary>
        /// Binds the lists to the search and cache collections and subscribes to the search events,
        /// then picks the starting mode. A preset term searches locally; otherwise the last mode
        /// saved in the registry is used. The content filter is read before any libraries are
        /// shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lvOnlineAuthors.ItemsSource = ServiceCache.OnlineAuthors;
            lvSearchResultOnlineLibraries.ItemsSource = ServiceSearch.SearchResultsOnlineLibraries;
            lvSearchResultOnlineItems.ItemsSource = ServiceSearch.SearchResultOnlineProductGraphics;
            lvSearchResultOfflineItems.ItemsSource = ServiceSearch.SearchResultsOffline;

            // These are removed again in WindowInsertProduct_Closing, so the search service stops
            // calling into the window after it closes.
            ServiceSearch.OnSearchOnlineCompleted += SearchOnlineCompleted;
            ServiceSearch.OnSearchOnlineRunning += SearchOnlineRunning;
            ServiceSearch.OnSearchOfflineRunning += ServiceSearch_OnSearchOfflineRunning;
            ServiceSearch.OnSearchOfflineCompleted += ServiceSearch_OnSearchOfflineCompleted;
            FillLocations();

            CurrentDisplayOnlineContentType = ServiceRegistry.GetLastDisplayOnlineContentType();
            
            if (!string.IsNullOrEmpty(_sLocalSearchTerm) && _sLocalSearchTerm.Trim().Length > 0)
            {
                _bShouldReturnFromSearch = true;
                // When nothing is selected yet, the last used location scopes the search.
                if (_objSelectedLocation == null)
                {
                    _objSelectedLocation = ServiceCache.GetLastSelectedLocation();
                }
                // Local mode is entered before DoSearch because it copies _sLocalSearchTerm into
                // txtSearch, which DoSearch reads.
                ChangeContextToLocalMode();
                DoSearch();
            }
            else if (ServiceRegistry.GetLastProductOnlineMode())
            {
                ChangeContextToOnlineMode();
            }
            else
            {
                ChangeContextToLocalMode();
            }
        }
        #endregion

        #region btnClose_Click
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        #region WindowInsertProduct_Closing
        /// <summary>
        /// Unsubscribes from the search events and sets RealDialogResult to false, which ends the
        /// ShowDialog loop.
        /// </summary>
        private void WindowInsertProduct_Closing(object sender, CancelEventArgs e)
        {
            ServiceSearch.OnSearchOnlineCompleted -= SearchOnlineCompleted;
            ServiceSearch.OnSearchOnlineRunning -= SearchOnlineRunning;
            ServiceSearch.OnSearchOfflineRunning -= ServiceSearch_OnSearchOfflineRunning;
            ServiceSearch.OnSearchOfflineCompleted -= ServiceSearch_OnSearchOfflineCompleted;
            RealDialogResult = false;
        }
        #endregion

        #region pnlFooter_MouseLeftButtonUp
        private void pnlFooter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the footer while holding Left Shift shows objMelnoNiaControl.
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                objMelnoNiaControl.Visibility = Visibility.Visible;
            }
        }
        #endregion
        #endregion

        #region OnlinePanel events

        #region Install
        /// <summary>
        /// Install button in a library row. The row holds either a library or a search result
        /// wrapping one, and both cases install the library.
        /// </summary>
        private void btnInstallLibrary_Click(object sender, RoutedEventArgs e)
        {
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            if (objListViewItem.DataContext is ModelOnlineLibrary)
            {
                var objLibrary = objListViewItem.DataContext as ModelOnlineLibrary;
                objLibrary.Install();
            }
            else if (objListViewItem.DataContext is ModelOnlineLibrarySearchResult)
            {
                var objLibrary = (objListViewItem.DataContext as ModelOnlineLibrarySearchResult).Library;
                objLibrary.Install();
            }
        }
        /// <summary>
        /// Installs every listed library whose status is Available or Outdated, and installs
        /// nothing when the global settings deny library installation. The list holds whatever the
        /// content filter currently shows; items of other types are skipped.
        /// </summary>
        private void btnInstallAll_Click(object sender, RoutedEventArgs e)
        {
            var objGlobalSettings = ServiceCorporate.LoadGlobalSettings();
            if (!objGlobalSettings.HasPermissionInstallLibrary)
            {
                return;
            }

            foreach (var itemContent in lvOnlineLibraries.Items.Cast<AModelAncestor>())
            {
                ModelOnlineLibrary currentLibrary;
                if (itemContent is ModelOnlineLibrary)
                {
                    currentLibrary = itemContent as ModelOnlineLibrary;
                }
                else if (itemContent is ModelOnlineLibrarySearchResult)
                {
                    currentLibrary = (itemContent as ModelOnlineLibrarySearchResult).Library;
                }
                else
                {
                    continue;
                }
                
                if (currentLibrary.CurrentLibraryStatus == LibraryStatus.Available || currentLibrary.CurrentLibraryStatus == LibraryStatus.Outdated)
                {
                    currentLibrary.Install();
                }
            }
        }

        /// <summary>
        /// Fires the reinstall as a reply from the library status toggle button context menu
        /// </summary>
        private void btnReinstall_Click(object sender, RoutedEventArgs e)
        {
            // The button lives in a popup, so the library comes from the popup's DataContext
            // rather than from a list row.
            var objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            if (objPopup == null) return;
            if (objPopup.DataContext is ModelOnlineLibrary)
            {
                var objLibrary = objPopup.DataContext as ModelOnlineLibrary;
                objLibrary.Install();
            }
            else if (objPopup.DataContext is ModelOnlineLibrarySearchResult)
            {
                var objLibrary = (objPopup.DataContext as ModelOnlineLibrarySearchResult).Library;
                objLibrary.Install();
            }
        }
        #endregion

        #region Flip
        private void btnLibraryBackInfo_Click(object sender, RoutedEventArgs e)
        {
            ClosePopupAndFlip(sender as DependencyObject, lvOnlineLibraries);
        }
        #endregion

        #region Remove
        /// <summary>
        /// Asks for confirmation, with No as the default, then removes the library from the main
        /// location. Rows holding other types are ignored.
        /// </summary>
        private void btnRemoveLibrary_Click(object sender, RoutedEventArgs e)
        {
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);

            ModelOnlineLibrary objSelectedLibrary;
            if (objListViewItem.DataContext is ModelOnlineLibrary)
            {
                objSelectedLibrary = objListViewItem.DataContext as ModelOnlineLibrary;
            }
            else if (objListViewItem.DataContext is ModelOnlineLibrarySearchResult)
            {
                objSelectedLibrary = (objListViewItem.DataContext as ModelOnlineLibrarySearchResult).Library;
            }
            else
            {
                return;
            }

            if (MessageBox.Show(this, string.Format(PELRIMEX.Interface.Properties.Resources.msgConfirmLibraryRemoval, objSelectedLibrary.Name), PELRIMEX.Interface.Properties.Resources.msgConfirmLibraryRemovalTitle, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                objSelectedLibrary.Remove(ServiceCache.MainLocation);
            }
        }
        #endregion

        #region Library thumbnails
        /// <summary>
        /// Fallback chain for library thumbnails. A failing library image is replaced by its
        /// author's thumbnail, and the handler is swapped so a second failure goes to
        /// imgAuthorThumb_ImageFailed instead of coming back here.
        /// </summary>
        private void imgLibrarythumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var objImage = sender as Image;
            if (objImage == null) return;
            var model = objImage.DataContext as ModelOnlineLibrary;
            if (model == null) return;

            // Seting the image directly. If we set the URL directly in ThumbnailUrl, creates an 
            // endless loop trying to get an image if the webservice doesn't returns anything
            var objThumbnail = new BitmapImage();
            objThumbnail.BeginInit();
            objThumbnail.UriSource = new Uri(model.AuthorThumbnailUrl, UriKind.Absolute);
            objThumbnail.CacheOption = BitmapCacheOption.Default;
            objThumbnail.CreateOptions = BitmapCreateOptions.None;
            objThumbnail.EndInit();

            objImage.Source = objThumbnail;
            objImage.ImageFailed -= imgLibrarythumb_ImageFailed;
            objImage.ImageFailed += imgAuthorThumb_ImageFailed;
        }

        /// <summary>
        /// Search result counterpart of imgLibrarythumb_ImageFailed; it uses the result's author
        /// URL and ignores the image cache.
        /// </summary>
        private void imgOnlineLibrarythumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var objSearchResult = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            if (objSearchResult == null) return;
            var model = objSearchResult.Content as ModelOnlineLibrarySearchResult;
            if (model == null) return;

            // Seting the image directly. If we set the URL directly in ThumbnailUrl, creates an 
            // endless loop trying to get an image if the webservice doesn't returns anything
            var objImage = sender as Image;
            var objThumbnail = new BitmapImage();
            objThumbnail.BeginInit();
            objThumbnail.UriSource = new Uri(model.Author.ThumbnailUrl, UriKind.Absolute);
            objThumbnail.CacheOption = BitmapCacheOption.Default;
            objThumbnail.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            objThumbnail.EndInit();

            objImage.Source = objThumbnail;
            objImage.ImageFailed -= imgOnlineLibrarythumb_ImageFailed;
            objImage.ImageFailed += imgAuthorThumb_ImageFailed;
        }

        /// <summary>
        /// Last step of the chain. It shows the packaged default author image and detaches itself,
        /// so a failure here does not loop.
        /// </summary>
        private void imgAuthorThumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var objImage = sender as Image;
            var objThumbnail = new BitmapImage();
            objThumbnail.BeginInit();
            // This pack-style relative URI points to an image resource inside
            // PELRIMEX.Common.Interface.
            objThumbnail.UriSource = new Uri("/PELRIMEX.Common.Interface;component/Resources/imgAuthorDefault.png", UriKind.Relative);
            objThumbnail.CacheOption = BitmapCacheOption.Default;
            objThumbnail.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            objThumbnail.EndInit();
            objImage.Source = objThumbnail;
            objImage.ImageFailed -= imgAuthorThumb_ImageFailed;
        }
        #endregion

        #region lvOnlineAuthors and lvOnlineLibraries
        /// <summary>
        /// Returns from an author's libraries to the author list. It requeues author thumbnails and
        /// clears the selection, so picking the same author again raises SelectionChanged. It
        /// raises IsOnlineLibraryContext because that property depends on the library list's
        /// visibility.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            ModelOnlineThumbnailManager.Current.AddToQueue((ServiceCache.OnlineAuthors.Cast<IModelThumbnailAncestor>()).ToList());
            lvOnlineAuthors.SelectedItems.Clear();
            lvOnlineAuthors.Visibility = Visibility.Visible;
            lvOnlineLibraries.Visibility = Visibility.Collapsed;

            FirePropertyChanged("IsOnlineLibraryContext");
        }

        /// <summary>
        /// Choosing an author loads its libraries; a cleared selection does nothing.
        /// </summary>
        private void lvOnlineAuthors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lvOnlineAuthors.SelectedItem is ModelOnlineAuthor)
            {
                var objAuthor = lvOnlineAuthors.SelectedItem as ModelOnlineAuthor;
                FillOnlineLibraries(objAuthor);
            }
        }
        #endregion
        #endregion

        #region ContentSelector and Locations events

        #region TabControl events
        /// <summary>
        /// Ignored until the window has loaded, since Window_Loaded picks the starting context
        /// itself.
        /// </summary>
        private void tcSelection_Changed(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            if (tiLocal.IsSelected)
            {
                ChangeContextToLocalMode();
            }
            else if (tiOnline.IsSelected)
            {
                ChangeContextToOnlineMode();
            }
        }
        #endregion

        #region DisplayGraphicTypeRadioButtons
        /// <summary>
        /// Reacts to the display type radio buttons only after loading and only when the filter is
        /// shown. An unchanged type just raises the property again so the buttons resync. A new
        /// type is saved in the registry and the products reload.
        /// </summary>
        private void grpDisplayType_Click(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;

            if (!ShowDisplayGraphicTypeFilter)
            {
                return;
            }

            if (ServiceRegistry.GetLastDisplayGraphicType() == CurrentDisplayGraphicType)
            {
                FirePropertyChanged("CurrentDisplayGraphicType");
                return;
            }
            ServiceRegistry.SetLastDisplayGraphicType(CurrentDisplayGraphicType);
            ReshowProducts();
        }
        #endregion

        #region ContentTypeRadioButtons
        private void rbDisplayContentType_Click(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            // Each content type button carries its LibraryStatus in CommandParameter; the property
            // setter saves it in the registry and rebinds the libraries.
            CurrentDisplayOnlineContentType = (LibraryStatus)(sender as ButtonBase).CommandParameter;
        }
        #endregion

        #region SearchBox
        /// <summary>
        /// Starts the search based on the current search context
        /// </summary>
        /// <remarks>
        /// The current search context is set in TextBox events
        /// </remarks>
        public void txtSearch_SearchRequested(object sender, SearchFieldControl.SearchRequestedRoutedEventArgs e)
        {
            DoSearch();
        }

        /// <summary>
        /// Cancels the current search
        /// </summary>
        public void txtSearch_SearchCancelled(object sender, RoutedEventArgs e)
        {
            CancelSearch();
        }
        #endregion

        #region OnlineSearchResults
        #region OnlineLibraryPopup
        private void btnLibrarySearchResultsBackInfo_Click(object sender, RoutedEventArgs e)
        {
            ClosePopupAndFlip(sender as DependencyObject, lvSearchResultOnlineLibraries);
        }
        #endregion
        #endregion

        #region StopSearch
        private void btnStopSearch_Click(object sender, RoutedEventArgs e)
        {
            StopSearch();
        }
        #endregion

        #region OnlineSearchResults
        #region InsertOnlineProducts
        /// <summary>
        /// Inserts the online product in the clicked row after converting it to a full graphic;
        /// nothing happens when the conversion gives null.
        /// </summary>
        private void btnInsertOnlineProduct_Click(object sender, RoutedEventArgs e)
        {
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            var objOnlineGraphic = objListViewItem.DataContext as ModelOnlineProductGraphic;
            if (objOnlineGraphic == null) return;
            AModelProductGraphic objGraphic = objOnlineGraphic.GetModelGraphic();
            if (objGraphic != null)
            {
                InsertProduct(objGraphic);
            }
        }
        #endregion

        #region lvSearchResultOnlineItems
        private void lvSearchResultOnlineItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double clicks on a scroll bar or outside any row are ignored, so they do not insert
            // anything.
            var objScrollBar = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
            if (objScrollBar != null) return;
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            if (objListViewItem == null) return;

            var objOnlineGraphic = objListViewItem.DataContext as ModelOnlineProductGraphic;
            AModelProductGraphic objGraphic = objOnlineGraphic.GetModelGraphic();

            if (objGraphic != null)
            {
                InsertProduct(objGraphic);
            }
        }
        #endregion
        #endregion

        #region OfflineSearchResult
        #region lvProductsSearchResult
        private void lvProductsSearchResult_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same filtering as the online double click, applied to offline search rows.
            var objScrollBar = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
            if (objScrollBar != null) return;
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            if (objListViewItem == null) return;

            var objOfflineGraphic = objListViewItem.DataContext as ModelOfflineProductGraphic;
            if (objOfflineGraphic == null) return;
            AModelProductGraphic objGraphic = objOfflineGraphic.GetModelGraphic(true);

            if (objGraphic != null)
            {
                InsertProduct(objGraphic);
            }
        }
        #endregion
        #endregion

        #region SearchMessages
        #region TextChanged
        /// <summary>
        /// Acts only in local mode. Blank text hides the advanced panel and its command bar; any
        /// other text shows the panel.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsOnlineContext) return;
            if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
            {
                pnlAdvancedLocalSearch.Visibility = Visibility.Collapsed;
                ucAdvancedSearchCommands.Visibility = Visibility.Collapsed;
            }
            else
            {
                pnlAdvancedLocalSearch.Visibility = Visibility.Visible;
            }
        }
        #endregion

        /// <summary>
        /// Grows the enclosing grid from 175 to 320 and swaps the show-more link for show-less;
        /// lnkShowLess_Click reverses both.
        /// </summary>
        private void lnkShowMore_Click(object sender, RoutedEventArgs e)
        {
            var pnlLastSearchText = ControlHelper.FindLogicalAncestor<Grid>(sender as DependencyObject);
            pnlLastSearchText.Height = 320;
            var lnkShowMore = pnlLastSearchText.FindName("lnkShowMore") as TextBlock;
            var lnkShowLess = pnlLastSearchText.FindName("lnkShowLess") as TextBlock;
            lnkShowMore.Visibility = Visibility.Collapsed;
            lnkShowLess.Visibility = Visibility.Visible;
        }

        private void lnkShowLess_Click(object sender, RoutedEventArgs e)
        {
            var pnlLastSearchText = ControlHelper.FindLogicalAncestor<Grid>(sender as DependencyObject);
            pnlLastSearchText.Height = 175;
            var lnkShowMore = pnlLastSearchText.FindName("lnkShowMore") as TextBlock;
            var lnkShowLess = pnlLastSearchText.FindName("lnkShowLess") as TextBlock;
            lnkShowMore.Visibility = Visibility.Visible;
            lnkShowLess.Visibility = Visibility.Collapsed;
        }
        #endregion
        #endregion

        #region Locations events
        #region tvLocations events
        /// <summary>
        /// Shows the busy cursor, leaves any local search, records the selection and clears the
        /// product view before loading the new node. Classifications and shared folders load
        /// products, a shared smart search runs its search, and other nodes restore the cursor.
        /// </summary>
        private void trvLocations_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            Cursor = Cursors.AppStarting;
            ControlHelper.DoEvents();
            var objSenderTree = (sender as TreeView);
            var objSelectedItemModel = objSenderTree.SelectedItem as TreeViewItemViewModel;

            // While _bShouldReturnFromSearch is set, the search started on load is left running so
            // its single result can still be inserted.
            if (!_bShouldReturnFromSearch && !IsOnlineContext)
            {
                CancelSearch();
            }

            SetSelectedItem(objSelectedItemModel);
            _lstClassificationProducts = null;
            FirePropertyChanged("ClassificationProducts");
            ControlHelper.DoEvents();

            var objProdClassModel = (objSelectedItemModel as ViewModelProductClassification);
            var objSharedFolderModel = (objSelectedItemModel as ViewModelSharedFolder);
            var objSharedSmartSearchModel = (objSelectedItemModel as ViewModelSharedSmartSearch);
            if (objProdClassModel != null)
            {
                ShowProducts(objProdClassModel);
            }
            else if (objSharedFolderModel != null)
            {
                ShowProducts(objSharedFolderModel);
            }
            else if (objSharedSmartSearchModel != null)
            {
                DoInstanceSharedSmartSearch(objSharedSmartSearchModel.SharedSmartSearch);
            }
            else
            {
                Cursor = Cursors.Arrow;
            }
        }
        #endregion

        #region tvSmartSearches events
        /// <summary>
        /// In MVVM model, the selected event fires on every node selecction.
        /// You have to check if the selected item is null, before getting the 
        /// value.
        /// </summary>
        private void trvSmartSearches_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Runs the selected smart search, then calls SetSelectedItem with the location it set.
            // That clears the author, library and shared fields and raises the change notices that
            // DoInstanceSmartSearch skipped.
            var objSenderTree = (sender as TreeView);
            var objSelectedSmartSearch = objSenderTree.SelectedItem as ISmartSearch;
            if (objSelectedSmartSearch == null) return;

            DoInstanceSmartSearch(objSelectedSmartSearch);
            SetSelectedItem(SelectedLocation);
        }

        /// <summary>
        /// F3, F4 and F6 each open a color dialog seeded with the current color of the window's
        /// default background, text or border brush; on OK, that resource is replaced with a new
        /// solid brush. F2 and Delete then edit or delete the smart search, but only when one is
        /// selected.
        /// </summary>
        private void trvSmartSearches_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F3)
            {
                var objColorDialog = new System.Windows.Forms.ColorDialog();
                if (Resources["WindowDefaultBrush"] is SolidColorBrush)
                {
                    var objColor = (Resources["WindowDefaultBrush"] as SolidColorBrush).Color;
                    objColorDialog.Color = System.Drawing.Color.FromArgb(objColor.A, objColor.R, objColor.G, objColor.B);
                }
                if (objColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Resources["WindowDefaultBrush"] = new SolidColorBrush(System.Windows.Media.Color.FromArgb(objColorDialog.Color.A, objColorDialog.Color.R, objColorDialog.Color.G, objColorDialog.Color.B));
                }
            }
            if (e.Key == Key.F4)
            {
                var objColorDialog = new System.Windows.Forms.ColorDialog();
                if(Resources["WindowDefaultTextBrush"] is SolidColorBrush)
                {
                    var objColor = (Resources["WindowDefaultTextBrush"] as SolidColorBrush).Color;
                    objColorDialog.Color = System.Drawing.Color.FromArgb(objColor.A, objColor.R, objColor.G, objColor.B);
                }
                if (objColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Resources["WindowDefaultTextBrush"] = new SolidColorBrush(System.Windows.Media.Color.FromArgb(objColorDialog.Color.A, objColorDialog.Color.R, objColorDialog.Color.G, objColorDialog.Color.B));
                }
            }
            if (e.Key == Key.F6)
            {
                var objColorDialog = new System.Windows.Forms.ColorDialog();
                if (Resources["WindowDefaultBorderBrush"] is SolidColorBrush)
                {
                    var objColor = (Resources["WindowDefaultBorderBrush"] as SolidColorBrush).Color;
                    objColorDialog.Color = System.Drawing.Color.FromArgb(objColor.A, objColor.R, objColor.G, objColor.B);
                }
                if (objColorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    Resources["WindowDefaultBorderBrush"] = new SolidColorBrush(System.Windows.Media.Color.FromArgb(objColorDialog.Color.A, objColorDialog.Color.R, objColorDialog.Color.G, objColorDialog.Color.B));
                }
            }
            var objSelectedSmartSearch = (sender as TreeView).SelectedItem as ISmartSearch;
            if (objSelectedSmartSearch == null) return;

            if (e.Key == Key.F2)
            {
                btnEditSmartSearch_Click(sender, e);
            }
            else if (e.Key == Key.Delete)
            {
                // Deletes SelectedSmartSearch, the one last run, which the tree selection handler
                // has set to the selected node.
                DoDeleteSmartSearch(SelectedSmartSearch);
            }
        }
        #endregion
        #endregion

        #region Context menus

        #region Common
        /// <summary>
        /// A right click focuses the item so it becomes selected before its context menu opens.
        /// Marking the event handled stops parent items from taking focus as the event bubbles.
        /// </summary>
        private void TreeView_MouseRightButtonDown(object sender, MouseEventArgs e)
        {
            var objSenderTreeItem = sender as TreeViewItem;
            //WORKAROUND: to select the item with a right click
            if (objSenderTreeItem != null)
            {
                objSenderTreeItem.Focus();
                e.Handled = true;
            }
        }
        private void tvItemContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Holding Left Shift while the menu opens reveals the mniShowInExplorer item; the
            // Closed handler hides it again.
            if (!Keyboard.IsKeyDown(Key.LeftShift)) return;
            var objContextMenu = sender as ContextMenu;
            foreach (MenuItem objMenuItem in objContextMenu.Items)
            {
                if (objMenuItem.Name.Equals("mniShowInExplorer", StringComparison.InvariantCultureIgnoreCase))
                {
                    objMenuItem.Visibility = Visibility.Visible;
                }
            }
        }
        private void tvItemContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            var objContextMenu = sender as ContextMenu;
            foreach (MenuItem objMenuItem in objContextMenu.Items)
            {
                if (objMenuItem.Name.Equals("mniShowInExplorer", StringComparison.InvariantCultureIgnoreCase))
                {
                    objMenuItem.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void mniRefreshNode_Click(object sender, RoutedEventArgs e)
        {
            // The context menu's DataContext is the node the menu was opened on.
            var objParentMenu = (ControlHelper.FindAncestor<ContextMenu>(sender as DependencyObject));
            var objSelectedItem = (objParentMenu.DataContext as TreeViewItemViewModel);
            RefreshTreeViewItem(objSelectedItem);
        }
        #endregion

        #region Authors
        private void mniExcludeAuthor_Click(object sender, RoutedEventArgs e)
        {
            // Goes on only when CheckIsReadOnly returns true for the selected author; otherwise
            // the permission message is shown. After confirmation, the selected author node is
            // removed and its location is refreshed.
            if (!CheckIsReadOnly(SelectedAuthor.Author))
            {
                MessageBox.Show(CONST_S_AUTHOR_READ_ONLY_PERMISSION_MESSAGE, CONST_S_AUTHOR_READ_ONLY_PERMISSION_MESSAGE_CAPTION, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (MessageBox.Show(CONST_S_DELETE_AUTHOR_MESSAGE, CONST_S_DELETE_AUTHOR_MESSAGE_CAPTION, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                RemoveAuthor(trvLocations.SelectedItem as ViewModelAuthor);
                SelectedLocation.Refresh(); // Refreshing the authors list
            }
        }
        #endregion

        #region Libraries
        private void mniExcludeLibrary_Click(object sender, RoutedEventArgs e)
        {
            // Applies the same check to the selected library's author. After confirmation, the
            // library is removed and the view reloads.
            if (!CheckIsReadOnly(SelectedAuthor.Author))
            {
                MessageBox.Show(CONST_S_LIBRARY_READ_ONLY_PERMISSION_MESSAGE, CONST_S_LIBRARY_READ_ONLY_PERMISSION_MESSAGE_CAPTION, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            if (MessageBox.Show(CONST_S_EXCLUDE_LIBRARY_MESSAGE, CONST_S_EXCLUDE_LIBRARY_MESSAGE_CAPTION, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                RemoveLibrary(trvLocations.SelectedItem as ViewModelLibrary);
                ReshowProducts();
            }
        }
        #endregion

        #region Classifications
        private void mniRefreshNode_KeyUp(object sender, KeyEventArgs e)
        {
            // Handles keys on the locations tree. F5 refreshes the node. Delete removes a shared
            // folder that is not being renamed, or removes a shared smart search. F2 renames a
            // shared folder.
            switch (e.Key)
            {
                case Key.F5:
                    var objSelectedItem = (trvLocations.SelectedItem as TreeViewItemViewModel);
                    RefreshTreeViewItem(objSelectedItem);
                    break;
                case Key.Delete:
                    //Delete shared folder
                    if (trvLocations.SelectedItem is ViewModelSharedFolder && !(trvLocations.SelectedItem as ViewModelSharedFolder).IsEditing)
                        RemoveSharedFolder();
                    //Delete shared smart search
                    if (trvLocations.SelectedItem is ViewModelSharedSmartSearch)
                        RemoveSharedSmartSearch();
                    break;
                case Key.F2:
                    //Rename shared folder
                    if (trvLocations.SelectedItem is ViewModelSharedFolder)
                        RenameSharedFolder();
                    break;
            }
        }
        #endregion

        #region ShowInExplorer
        private void mniShowInExplorer_Click(object sender, RoutedEventArgs e)
        {
            var objParentMenu = ControlHelper.FindAncestor<ContextMenu>(sender as DependencyObject);
            var objSelectedItem = objParentMenu.DataContext as TreeViewItemViewModel;
            // Only author and library nodes act on this item; other nodes do nothing.
            if (objSelectedItem is ViewModelAuthor)
            {
                (objSelectedItem as ViewModelAuthor).ShowInWindowsExplorer();
            }
            else if (objSelectedItem is ViewModelLibrary)
            {
                (objSelectedItem as ViewModelLibrary).ShowInWindowsExplorer();
            }
        }
        #endregion

        #region Smart Search
        private void mniDeleteSmartSearch_Click(object sender, RoutedEventArgs e)
        {
            DoDeleteSmartSearch(SelectedSmartSearch);
        }
        #endregion

        #endregion

        #region InfoAndFlip
        #region ItemInfo
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            // Opens the info popup found inside the clicked row's visual tree.
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            var objLegend = ControlHelper.FindVisualChild<Popup>(objListViewItem);
            objLegend.IsOpen = true;
        }
        #endregion

        #region ItemLessInfo
        private void btnLessInfo_Click(object sender, RoutedEventArgs e)
        {
            // Closes the popup that contains the button.
            var objLegend = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            objLegend.IsOpen = false;
        }
        #endregion

        #region Item CardNumber
        private void CardNumber_Click(object sender, RoutedEventArgs e)
        {
            AModelProductGraphic objSelectedGraphic = null;
            // Since the button also includes the image and the element that it has the data
            // context for insert the product from card is the list view item, we have to select
            // the item based on the current mouse point
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            if (objListViewItem == null) return;
            if (objListViewItem.DataContext is AModelProductGraphic)
            {
                objSelectedGraphic = objListViewItem.DataContext as AModelProductGraphic;
            }
            else if (objListViewItem.DataContext is ModelOfflineProductGraphic)
            {
                var objModelOfflineProductGraphic = objListViewItem.DataContext as ModelOfflineProductGraphic;
                objSelectedGraphic = objModelOfflineProductGraphic.GetModelGraphic(true);
            }
            else if (objListViewItem.DataContext is ModelOnlineProductGraphic)
            {
                var objModelOnlineProductGraphic = objListViewItem.DataContext as ModelOnlineProductGraphic;
                objSelectedGraphic = objModelOnlineProductGraphic.GetModelGraphic();                
            }
            if (objSelectedGraphic != null)
            {
                InsertProduct(objSelectedGraphic);
            }
        }
        #endregion

        #region MorePopupInfo
        private void popMoreInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marks mouse-downs inside the popup as handled, so they do not bubble on to the list
            // behind it.
            e.Handled = true;
        }
        #endregion

        #region Classifications
        private void btnProductBackInfo_Click(object sender, RoutedEventArgs e)
        {
            ClosePopupAndFlip(sender as DependencyObject, lvProducts);
        }
        #endregion

        #region SearchResults
        private void btnProductBackSearchResultInfo_Click(object sender, RoutedEventArgs e)
        {
            var objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            objPopup.IsOpen = false;
        }
        #endregion
        #endregion

        #region FavotiteImage
        private void imgFavorite_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the favourite flag on the graphic bound to the clicked element.
            var objGraphic = (sender as FrameworkElement).DataContext as AModelProductGraphic;
            objGraphic.IsFavorite = !objGraphic.IsFavorite;
        }

        private void imgFavoriteSearchResults_Click(object sender, RoutedEventArgs e)
        {
            // Search result rows hold offline graphics, so the flag is toggled on the row's own
            // data.
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            var objGraphic = objListViewItem.DataContext as ModelOfflineProductGraphic;
            objGraphic.IsFavorite = !objGraphic.IsFavorite;
        }
        #endregion

        #region Insert Products Drop and Drag
        /// <summary>
        /// Gets the drag source of the products
        /// </summary>
        private object lvProducts_GetDragSelection(ListBox lstItems, ListBoxItem objCurrentItem)
        {
            // Supplies the selected items as a list of product graphics for DragDropHandler.
            return ConvertListViewToModelProcut(lstItems);
        }
        #endregion

        #region btnInsertProduct
        private void btnInsertProduct_Click(object sender, RoutedEventArgs e)
        {
            InsertSelectedProduct();
        }
        #endregion

        #region btnInsertProductFromCard
        private void btnInsertProductFromCard_Click(object sender, RoutedEventArgs e)
        {
            // The button may sit in a row or in a popup outside the row. With no row ancestor, the
            // popup's DataContext supplies the graphic.
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            var objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            AModelProductGraphic objGraphic = null;
            if (objListViewItem != null)
            {
                objGraphic = objListViewItem.DataContext as AModelProductGraphic;
            }
            else
            {
                objGraphic = objPopup.DataContext as AModelProductGraphic;
            }
            InsertProduct(objGraphic);
        }
        #endregion

        #region Double clicks
        #region lvProducts
        private void lvProducts_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Inserts the double-clicked row's graphic, skipping clicks on a scroll bar and clicks
            // outside rows.
            var objScrollBar = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
            if (objScrollBar != null) return;
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(e.OriginalSource as DependencyObject);
            if (objListViewItem == null) return;

            var objSelectedGraphic = objListViewItem.DataContext as AModelProductGraphic;
            InsertProduct(objSelectedGraphic);
        }
        #endregion

        #region lvSearchResultOfflineItems
        private void btnInsertProductFromSearchResult_Click(object sender, RoutedEventArgs e)
        {
            // Offline search version of btnInsertProductFromCard_Click; the offline item is
            // converted to a full graphic before insertion.
            var objListViewItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            var objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            ModelOfflineProductGraphic objOfflineGraphic = null;
            if (objListViewItem != null)
            {
                objOfflineGraphic = objListViewItem.DataContext as ModelOfflineProductGraphic;
            }
            else
            {
                objOfflineGraphic = objPopup.DataContext as ModelOfflineProductGraphic;
            }
            InsertProduct(objOfflineGraphic.GetModelGraphic(true));
        }
        #endregion
        #endregion

        #region MultipleSelectionContextMenu
        private void mniProducts_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete on a product list removes the selected items from the selected shared folder;
            // the key is ignored when no shared folder is selected.
            if(e.Key.Equals(Key.Delete) && SelectedSharedFolder != null)
            {
                List<AModelProductGraphic> lstGraphics = ConvertListViewToModelProcut(sender as ListView);
                DeleteItemSharedFolder(lstGraphics);
            }  
        }

        private void mniDeleteProducts_Click(object sender, RoutedEventArgs e)
        {
            if(SelectedSharedFolder != null)
            {
                List<AModelProductGraphic> lstGraphics = ConvertListViewToModelProcut(lvProducts);
                DeleteItemSharedFolder(lstGraphics);
            }
        }

        private List<AModelProductGraphic> ConvertListViewToModelProcut(ListBox lstView)
        {
            // Collects selected items that are graphics or offline search items, converting the
            // latter; items of other types are skipped.
            List<AModelProductGraphic> lstGraphics = new List<AModelProductGraphic>();
            foreach (object objItem in lstView.SelectedItems)
            {
                if (objItem is AModelProductGraphic)
                { 
                    lstGraphics.Add(objItem as AModelProductGraphic);
                }
                if (objItem is ModelOfflineProductGraphic)
                {
                    lstGraphics.Add((objItem as ModelOfflineProductGraphic).GetModelGraphic(false));
                }
            }
            return lstGraphics;
        }

        private void DeleteItemSharedFolder(List<AModelProductGraphic> lstProductGraphic)
        {
            // Removes each graphic's library item from the selected shared folder through the
            // selected location's services, then refreshes the folder node and reloads its
            // products.
            foreach (AModelProductGraphic objProductGraphic in lstProductGraphic)
            {
                SelectedLocation.Location.Manager.SharedFolderServices.RemoveItem(SelectedSharedFolder.SharedFolder, objProductGraphic.ProductOwner.LibraryItem);
            }
            SelectedSharedFolder.Refresh();
            ShowProducts(SelectedSharedFolder);
        }
        #endregion
        #region UserTags

        private void lvSearchResultOfflineItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Tags follow the selection in the search results.
            UpdateUserTagsSource();
        }

        private void lvProducts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateUserTagsSource();
        }

        private void btnAddNewUserTag_Click(object sender, RoutedEventArgs e)
        {
            AddNewUserTag(sender);
        }

        private void btnCancelNewUserTag_Click(object sender, RoutedEventArgs e)
        {
            CancelNewUserTag(sender);
        }

        private void btnRemoveUserTag_Click(object sender, RoutedEventArgs e)
        {
            RemoveUserTag(sender);
        }

        private void btnShowNewUserTagForm_Click(object sender, RoutedEventArgs e)
        {
            var objShowNewUserTagForm = sender as Button;
            // The form is the TagFormItem placeholder bound to the button.
            var objForm = objShowNewUserTagForm.DataContext as TagFormItem;
            ShowNewUserTagForm(objShowNewUserTagForm, objForm);
        }

        private void txtNewTag_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the new tag and is marked handled so it goes no further.
            if (e.Key == Key.Escape)
            {
                CancelNewUserTag(sender);
                e.Handled = true;
            }
        }

        #endregion

        #region AdvancedSearchPopup

        /// <summary>
        /// Handles the Click event of the AdvancedSearch_OK Button.
        /// It determines we should do a search ot a save operation.
        /// </summary>
        private void ucAdvancedSearch_OKClick(object sender, RoutedEventArgs e)
        {
            // The mode is read from OKButtonText, which OpenInstanceAdvancedFromDefaultSearch or
            // SaveAdvancedSearch set. Save mode copies the conditions into ServiceSearch.Search,
            // saves them under the typed name in the selected location and runs them. Both modes
            // close the popup.
            var objControl = (sender as AdvancedSearchControl);

            if (objControl.OKButtonText.Equals(PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Search))
            {
                DoInstanceAdvancedSearch(ucAdvancedSearch);
            }

            else if (objControl.OKButtonText.Equals(PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Save))
            {
                //Update the current search
                ServiceSearch.Search.ClearCondition();
                foreach (SearchCondition objCondition in objControl.GetConditions())
                {
                    ServiceSearch.Search.AddCondition(objCondition);
                }
                DoSaveSmartSearch(ServiceSearch.Search, objControl.EditFormNameValue, SelectedLocation);
                StartInstanceAdvancedLocalSearch(objControl.GetConditions());
            }
            HideInstanceAdvancedSearchForms();
        }

        /// <summary>
        /// Handles the Click event of the AdvancedSearch_Cancel Button.
        /// It just close the AdvancedSearch popup.
        /// </summary>
        private void ucAdvancedSearch_CancelClick(object sender, RoutedEventArgs e)
        {
            HideInstanceAdvancedSearchForms();
        }

        private void ucEditSmartAdvancedSearch_OKClick(object sender, RoutedEventArgs e)
        {
            // Smart search version of the OK handler. Save mode edits the selected smart search in
            // place, then runs its stored conditions.
            var objControl = (sender as AdvancedSearchControl);
            if (objControl.OKButtonText.Equals(PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Search))
            {
                DoInstanceAdvancedSearch(ucSmartAdvancedSearch);
            }
            else if (objControl.OKButtonText.Equals(PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Save))
            {
                //Update the current search
                ServiceSearch.Search.ClearCondition();
                foreach (SearchCondition objCondition in objControl.GetConditions())
                {
                    ServiceSearch.Search.AddCondition(objCondition);
                }

                DoSaveSmartSearchFromEdit(objControl.EditFormNameValue, objControl.GetConditions());
                StartInstanceAdvancedLocalSearch(SelectedSmartSearch.Search.Conditions);
            }
            HideInstanceAdvancedSearchForms();
        }

        /// <summary>
        /// Handles the Click event of the btnAdvancedSearch Button.
        /// </summary>
        private void btnAdvancedSearch_Click(object sender, RoutedEventArgs e)
        {
            // Opens the plain advanced form in search mode and hides the other two forms.
            OpenInstanceAdvancedFromDefaultSearch(ucAdvancedSearch);

            ucSmartAdvancedSearch.Visibility = Visibility.Collapsed;
            ucSharedSmartAdvancedSearch.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Click event of the btnSmartSearch Button.
        /// Opens the SmartAdvancedSearprch popup.
        /// </summary>
        private void btnSmartSearch_Click(object sender, RoutedEventArgs e)
        {
            OpenInstanceAdvancedFromDefaultSearch(ucSmartAdvancedSearch);

            ucAdvancedSearch.Visibility = Visibility.Collapsed;
            ucSharedSmartAdvancedSearch.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Click event of the btnSaveAdvancedSearch Button.
        /// </summary>
        private void btnSaveAdvancedSearch_Click(object sender, RoutedEventArgs e)
        {
            SaveAdvancedSearch(ucAdvancedSearch, txtSearch.Text);

            ucSmartAdvancedSearch.Visibility = Visibility.Collapsed;
            ucSharedSmartAdvancedSearch.Visibility = Visibility.Collapsed;
        }

        private void btnEditSmartSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the smart search form in save mode with the selected search's name; errors
                // are logged and shown with the exception message.
                SaveAdvancedSearch(ucSmartAdvancedSearch, SelectedSmartSearch.Name);

                ucAdvancedSearch.Visibility = Visibility.Collapsed;
                ucSharedSmartAdvancedSearch.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage("*** ERROR trying to edit a smart search. See details below.");
                ServiceLogger.LogError(ex);
                MessageBox.Show(string.Format(CONST_S_ERROR_EDITING_SMARTSEARCH, ex.Message), CONST_S_ERROR_EDITING_SMARTSEARCH_CAPTION, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Handles the Click event of the SharedSmartSearch_OK Button.
        /// It determines we should do a search ot a save operation.
        /// </summary>
        private void ucEditSharedSmart_OKClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shared version of the OK handler. Save mode updates the selected smart search
                // through the shared folder; any exception is logged and shown.
                var objControl = (sender as AdvancedSearchControl);
                if (objControl.OKButtonText.Equals(PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Search))
                {
                    DoInstanceAdvancedSearch(ucSharedSmartAdvancedSearch);
                }
                    // Save
                else if (objControl.OKButtonText.Equals(PELRIMEX.Interface.Properties.Resources.AdvancedSearch_Save))
                {
                    //Update the current search
                    ServiceSearch.Search.ClearCondition();
                    foreach (SearchCondition objCondition in objControl.GetConditions())
                    {
                        ServiceSearch.Search.AddCondition(objCondition);
                    }
                    DoSaveSharedSmartSearchFromEdit(objControl.EditFormNameValue, objControl.GetConditions());
                    StartInstanceAdvancedLocalSearch(SelectedSmartSearch.Search.Conditions);
                }
                HideInstanceAdvancedSearchForms();
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage("*** ERROR trying to edit a shared smart search. See details below.");
                ServiceLogger.LogError(ex);
                MessageBox.Show(string.Format(CONST_S_ERROR_EDITING_SHARED_SMARTSEARCH, ex.Message), CONST_S_ERROR_EDITING_SHARED_SMARTSEARCH_CAPTION, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Handles the Click event of the SharedSmartSearch Button.
        /// Opens the SharedSmartAdvancedSearprch popup.
        /// </summary>
        private void btnSharedSmart_Click(object sender, RoutedEventArgs e)
        {
            OpenInstanceAdvancedFromDefaultSearch(ucSharedSmartAdvancedSearch);

            ucAdvancedSearch.Visibility = Visibility.Collapsed;
            ucSmartAdvancedSearch.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Handles the Click event of the btnSaveSharedSmartSearch Button.
        /// </summary>
        private void btnEditSharedSmart_Click(object sender, RoutedEventArgs e)
        {
            SaveAdvancedSearch(ucSharedSmartAdvancedSearch, SelectedSmartSearch.Name);

            ucAdvancedSearch.Visibility = Visibility.Collapsed;
            ucSmartAdvancedSearch.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Drag & Drop events
        #region SmartSearches
        private void trvSmartSearches_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Starts a copy drag of the selected smart search while the left button is held,
            // ignoring presses on a scroll bar.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            var objScrollBar = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
            if (objScrollBar != null) return;

            if (trvSmartSearches.SelectedItem is ISmartSearch)
            {
            DragSmartSearch(e.OriginalSource as DependencyObject, (sender as TreeView).SelectedItem as ISmartSearch, DragDropEffects.Copy);
            }
        }
        private void DragSmartSearch(DependencyObject objOriginSource, ISmartSearch objDraggedSearch, DragDropEffects objDragEffects)
        {
            // The search is stored under typeof(Object), the key both drop handlers read.
            var objDataObject = new DataObject(typeof(Object), objDraggedSearch);
            DragDrop.DoDragDrop(objOriginSource, objDataObject, objDragEffects);
        }
        #endregion
        
        #region Locations
        private void trvLocations_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            var objScrollBar = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
            if (objScrollBar != null) return;

            if (trvLocations.SelectedItem is ViewModelSharedSmartSearch)
            {
                // Shared smart searches allow either copy or move; trvLocations_Drop chooses
                // between them by the Ctrl key.
                var objDragEffects = DragDropEffects.Copy | DragDropEffects.Move;
                var objSmartSearch = (trvLocations.SelectedItem as ViewModelSharedSmartSearch).SharedSmartSearch as ModelSharedSmartSearch;
                DragSmartSearch(e.OriginalSource as DependencyObject, objSmartSearch, objDragEffects);
            }
        }
        #endregion        
        #endregion

        #region Drop events
        #region SmartSearches
        private void trvSmartSearch_Drop(object sender, DragEventArgs e)
        {
            // Copies a dropped smart search into the location under the drop point and expands
            // that location. Drops with no search, no target, or onto the search's own location
            // are ignored.
            var objSmartSearch = e.Data.GetData(typeof(Object)) as ModelSmartSearch;
            var objLocation = GetLocationTargetSmartSearch(e.GetPosition(trvSmartSearches));

            if (objSmartSearch == null || objLocation == null || objSmartSearch.Location.Number.Equals(objLocation.Number)) return;

            var objSelectedLocation = ServiceCache.GetLocationViewModel(objLocation.Number);
            objSelectedLocation.IsExpanded = true;

            DoSaveSmartSearch(objSmartSearch.Search, objSmartSearch.Name, objSelectedLocation);
        }

        /// <summary>
        /// Checks if we are on an treeViewItem, before checking the location children smart searches.
        /// Search the location parent by checking the parent of the item, since are children nodes.
        /// </summary>
        private ILOCATION GetLocationTargetSmartSearch(Point objDropPoint)
        {
            ISmartSearch searchItem = null;
            ViewModelLocation locationViewModel = null;
            // Walks up the visual tree from the hit element and returns the location of the first
            // content presenter that holds a smart search or a location. When nothing matches, the
            // selected item, or else the first item, decides the target.
            DependencyObject hitTestResult = trvSmartSearches.InputHitTest(objDropPoint) as DependencyObject;
            do
            {
                if (hitTestResult is ContentPresenter)
                {
                    searchItem = (hitTestResult as ContentPresenter).Content as ISmartSearch;
                    if (searchItem != null)
                    {
                        return searchItem.Location;
                    }
                    locationViewModel = (hitTestResult as ContentPresenter).Content as ViewModelLocation;
                    if (locationViewModel != null)
                    {
                        return locationViewModel.Location.Location;
                    }
                }
                hitTestResult = VisualTreeHelper.GetParent(hitTestResult);
            } while (hitTestResult != null);
            
            // When the drop point hits no item, the target falls back to the selected item, or to
            // the first item when nothing is selected.
            if (searchItem == null)
            {
                object objFallbackItem = trvSmartSearches.SelectedItem ?? trvSmartSearches.Items[0];
                if (objFallbackItem is ViewModelLocation)
                {
                    return (objFallbackItem as ViewModelLocation).Location.Location;
                }
                searchItem = objFallbackItem as ISmartSearch;
            }
            return searchItem.Location;
        }
        #endregion

        /// <summary>
        /// Checks if we are on an treeViewItem, before checking the location shared folderss or smart searches,
        /// If it is NULL then you are hitting not in a TreeViewItem control.
        /// So the sharedfolder will be assigned sing the location attribute, if there is a location it can 
        /// be a location or shared folder can be the destination, but if you are destinatin in a shared folder
        /// only the location can handle this type of items.
        /// </summary>
        private void trvLocations_Drop(object sender, DragEventArgs e)
        {
            // Dropped product graphics go into the shared folder under the drop point. Dropped
            // smart searches must land on a shared folder whose location is the selected one.
            // Ctrl, or a search that is not a shared one, copies it; otherwise the shared search
            // is moved.
            if (e.Data == null) return;
            object objSenderData = e.Data.GetData(typeof(Object));
            
            //Convert a single product to a generic list
            if (objSenderData is AModelProductGraphic)
            {
                objSenderData = new List<AModelProductGraphic>(new AModelProductGraphic[] { objSenderData as AModelProductGraphic });
            }

            // Insert a Items to the shared Folder
            if (objSenderData is IList<AModelProductGraphic>)
            {
                var objTargetFolder = GetLocationTargetLocations(e.GetPosition(trvLocations));
                AddItemSharedFolder(objTargetFolder, objSenderData as IList<AModelProductGraphic>);
            }
            // Insert a Smart Search a the shared folder, or move the shared smart search to another
            // shared folder.
            else if (objSenderData is ISmartSearch)
            {
                var objTargetFolder = GetLocationTargetLocations(e.GetPosition(trvLocations));
                if(objTargetFolder == null)
                    return;
                var objParent = (TreeViewItemViewModel)objTargetFolder;
                // Climbs to the top-level node whose parent is a location, which gives the
                // location that owns the target folder.
                while (!(objParent.Parent is ViewModelLocation))
                {
                    objParent = objParent.Parent;
                }
                if ((objParent.Parent as ViewModelLocation) != SelectedLocation) return;

                if ((e.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey
                    || !(objSenderData is ModelSharedSmartSearch))
                {
                    CopySmartSearchToSharedFolder(objTargetFolder, objSenderData as ISmartSearch);
                }
                else
                {
                    MoveSharedSmartSearch(objTargetFolder, objSenderData as ModelSharedSmartSearch);
                }
            }
        }

        /// <summary>
        /// Checks if we are on an treeViewItem, before checking the shared folder where we are hitting.
        /// If it is a shared folder, it look for the location parent, that would be the shared folders root
        /// or another shared folder parent.
        /// If it is shared smart search, it check on his object model parent which is the shared folder.
        /// </summary>
        private ViewModelSharedFolder GetLocationTargetLocations(Point objDropPoint)
        {
            ViewModelSharedFolder sharedFolder = null;
            ViewModelSharedSmartSearch sharedSmartSearch = null;
            // Returns the shared folder under the drop point, or the folder that owns a shared
            // smart search under it; returns null when the point is over neither.
            DependencyObject hitTestResult = trvLocations.InputHitTest(objDropPoint) as DependencyObject;
            do
            {
                if (hitTestResult is ContentPresenter)
                {
                    sharedFolder = (hitTestResult as ContentPresenter).Content as ViewModelSharedFolder;
                    sharedSmartSearch = (hitTestResult as ContentPresenter).Content as ViewModelSharedSmartSearch;
                    if (sharedFolder != null)
                    {
                        return sharedFolder;
                    }
                    if (sharedSmartSearch != null)
                    {
                        return sharedSmartSearch.Parent as ViewModelSharedFolder;
                    }
                }
                hitTestResult = VisualTreeHelper.GetParent(hitTestResult);
            } while (hitTestResult != null);
            return sharedFolder;
        }
        #endregion

        #region SmartSearchEditing
        #region btnAdvancedSearch_Click on SmartSearchInfo
        private void mniNewSharedFolder_Click(object sender, RoutedEventArgs e)
        {
            AddNewSharedFolder();
        }
        #endregion
        #endregion

        #region SharedFolder
        #region btnDeleteSharedFolder
        private void mniDeleteSharedFolder_Click(object sender, RoutedEventArgs e)
        {
            RemoveSharedFolder();
        }
        #endregion
        #region btnEditSharedFolder
        private void mniEditSharedFolder_Click(object sender, RoutedEventArgs e)
        {
            RenameSharedFolder();
        }
        #endregion
        #endregion

        #region SharedSmartSearch
        private void mniDeleteSharedSmartSearch_Click(object sender, RoutedEventArgs e)
        {
            RemoveSharedSmartSearch();
        }
        #endregion
        #endregion

        #endregion

        #region Properties

        public bool IsOnlineContext
        {
            get { return _bIsOnlineContext; }
            set
            {
                // Setting the context also raises IsOnlineLibraryContext, which depends on it.
                _bIsOnlineContext = value;
                FirePropertyChanged("IsOnlineContext");
                FirePropertyChanged("IsOnlineLibraryContext");
            }
        }
        /// <summary>
        /// Derived property; it is not raised when only the library list's visibility changes, so
        /// btnBack_Click raises it by hand.
        /// </summary>
        public bool IsOnlineLibraryContext { get { return lvOnlineLibraries.Visibility == Visibility.Visible && IsOnlineContext; } }

        public bool IsSearching
        {
            get { return _bIsSearching; }
            set
            {
                // Raises a notice only when the value really changes.
                if (_bIsSearching == value) return;
                _bIsSearching = value;
                FirePropertyChanged("IsSearching");
            }
        }
        public bool ShowDisplayGraphicTypeFilter
        {
            get { return _bShowDisplayGraphicTypeFilter; }
            set 
            {
                _bShowDisplayGraphicTypeFilter = value;
                FirePropertyChanged("ShowDisplayGraphicTypeFilter");
            }
        }
        public DisplayGraphicType CurrentDisplayGraphicType
        {
            get { return _enumCurrentDisplayGraphicType; }
            set
            {
                if (_enumCurrentDisplayGraphicType == value) return;
                _enumCurrentDisplayGraphicType = value;
                FirePropertyChanged("CurrentDisplayGraphicType");
            }
        }
        public DisplayGraphicType DisplayGraphicTypeValues
        {
            get { return _enumDisplayGraphicTypeValues; }
            set
            {
                if (_enumDisplayGraphicTypeValues == value) return;
                _enumDisplayGraphicTypeValues = value;
                FirePropertyChanged("DisplayGraphicTypeValues");
            }
        }
        public LibraryStatus CurrentDisplayOnlineContentType
        {
           get { return _enumCurrentDisplayOnlineContentType; }
            set 
            {
                // A new status is saved in the registry and the libraries are rebound. The change
                // notice is raised even for an unchanged value, so the bound buttons resync.
                if (_enumCurrentDisplayOnlineContentType != value)
                {
                    _enumCurrentDisplayOnlineContentType = value;
                    ServiceRegistry.SetLastDisplayOnlineContentType(value);
                    ReshowOnlineLibrary();
                }
                FirePropertyChanged("CurrentDisplayOnlineContentType");
            }
        }
        public ProductSearchContextType CurrentLocalSearchContextType
        {
            get { return _enumCurrentLocalSearchContextType; }
            set
            {
                if (_enumCurrentLocalSearchContextType == value) return;
                _enumCurrentLocalSearchContextType = value;
                FirePropertyChanged("CurrentLocalSearchContextType");
            }
        }

        #region Tree views items

        public ModelOnlineAuthor SelectedOnlineAuthor { get { return _objSelectedOnlineAuthor; } }

        public AModelProductGraphic SelectedProductGraphic { get { return _objSelectedProductGraphic; } }
        
        /// <summary>
        /// Set by SetSelectedItem and by running smart searches; searches, saves and deletions
        /// scoped to a location read it.
        /// </summary>
        public ViewModelLocation SelectedLocation { get { return _objSelectedLocation ; } }
        public ViewModelAuthor SelectedAuthor { get { return _objSelectedAuthor ; } }
        public ViewModelLibrary SelectedLibrary { get { return _objSelectedLibrary; } }
        /// <summary>
        /// Set when a smart search or shared smart search runs; the edit and delete handlers act on
        /// it.
        /// </summary>
        public ISmartSearch SelectedSmartSearch { get { return _objSelectedSmartSearch; } }
        public ViewModelSharedFolder SelectedSharedFolder { get { return _objSelectedSharedFolder; } }
        public ViewModelSharedSmartSearch SelectedSharedSmartSearch { get { return _objSelectedSharedSmartSearch; } }
        public bool HasSelectedSharedFolder { get { return SelectedSharedFolder != null; } }

        public List<AModelProductGraphic> ClassificationProducts { get { return _lstClassificationProducts; } }

        /// <summary>
        /// Plain property with no change notice; only its null or non-null state controls the
        /// ShowDialog loop.
        /// </summary>
        public bool? RealDialogResult
        {
            get { return _bRealDialogResult; }
            set { _bRealDialogResult = value; }
        }

        public bool ShowItemsAsCards
        {
            get { return _bShowItemsAsCards; }
            set
            {
                // A new value is written to the registry at once.
                if (_bShowItemsAsCards == value) return;
                _bShowItemsAsCards = value;
                ServiceRegistry.SetInsertProductsShowAsCards(value);
                FirePropertyChanged("ShowItemsAsCards");
            }
        }
        
        public bool IsRestoreWindow
        {
            get { return _bIsRestoreWindow; }
            set
            {
                // Set in the constructor from whether the window starts maximized.
                _bIsRestoreWindow = value;
                FirePropertyChanged("IsRestoreWindow");
            }
        }
        #endregion

        #endregion
    }
}
