/*
 * A WPF dialog with a search box and a collapsible content panel that inserts catalog items.
 * Before inserting an item it installs the item's library if no cache location has it, then picks
 * one of the product's graphics using an ordered list of format priorities. The home page created
 * in the constructor calls DoInsert, which raises OnPreparingToInsert. Insert then runs the
 * download on a UIWorker background task while a progress delegate sends percentages back to the
 * UI. Resolved graphics are kept per item key, so inserting the same item again reuses the model
 * and only logs the use again. Position settings pass from DialogAutoPositioner through
 * OnPositionLoading and OnPositionSaving to the home page, and a network-online event can trigger
 * a client login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.DataSources;
using PELRIMEX.Common.Interface.DataSources.Listeners;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.ProductDownloader;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.UserControls.Metro;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Interface.Properties;
using PELRIMEX.Interface.UserControls.Metro;
using JaldeFen.NET.Client;
using System.ComponentModel;

namespace PELRIMEX.Interface.UI.Metro 
{
    /// <summary>
    /// Interaction logic for MetroWindowInsert.xaml
    /// </summary>
    public partial class MetroWindowInsert : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised at the start of DoInsert, before any download work; it is null-checked, so it may
        /// have no subscribers.
        /// </summary>
        public event Action OnPreparingToInsert;
        /// <summary>
        /// Raised from the delegate that Insert runs on its worker, and only when a graphic was
        /// resolved. It is invoked without a null check, so a subscriber must be attached before
        /// any insert runs.
        /// </summary>
        public event Action<AModelProductGraphic> OnInsertRequested;

        /// <summary>
        /// Attached in the constructor; SavePosition writes the window placement through its
        /// CurrentPosition.
        /// </summary>
        private DialogAutoPositioner _objDialogPositioner;
        /// <summary>
        /// Ordered format filters read once at construction; GetFirstAvailableGraphic walks them in
        /// order and stops at the first filter that yields a graphic.
        /// </summary>
        private ICollection<SearchGraphicFilter> _lstPriorities;
        /// <summary>
        /// Set by the constructor and by ShowDialog, but only the constructor copies it into
        /// txtSearch and starts a search.
        /// </summary>
        private string _sLocalSearchTerm;
        private bool _bShowQuitButton;
        private PageHome _objPageHome;
        /// <summary>
        /// Settings captured by OnPositionLoading, which can run before _objPageHome exists; the
        /// constructor hands them to the home page once it is created.
        /// </summary>
        private DialogAutoPositioner.WindowPositionSettings _objSettings;

        /// <summary>
        /// Cache of resolved graphics keyed by GetKey and compared case-insensitively.
        /// GetFirstAvailableGraphic fills it, only with non-null results, and it is never cleared
        /// while the window lives.
        /// </summary>
        private Dictionary<string, AModelProductGraphic> _mapModelGraphicByItem = new Dictionary<string, AModelProductGraphic>(StringComparer.InvariantCultureIgnoreCase);

        #region Construction
        /// <summary>
        /// The positioner is attached before InitializeComponent and before the home page exists.
        /// If it loads settings at once, OnPositionLoading only stores them, and the page receives
        /// them after it is created below.
        /// </summary>
        public MetroWindowInsert(string sSearchTerm)
        {
            // Inicializa la posición del formulario
            _objDialogPositioner = DialogAutoPositioner.AttachPositionerToWindow(this, ServiceMain.UserSettings, OnPositionLoading, OnPositionSaving);

            this._lstPriorities = MetroDataManager.Current.GraphicTypePriorities;
            this._sLocalSearchTerm = sSearchTerm;
            this.InitializeComponent();
            // The handler is on a static event, so it is removed on Closed and again in the
            // finalizer. Removing a handler that is no longer attached has no effect.
            InternetConnectivityListener.NetworkOnline += InternetConnectivityListener_NetworkOnline;
            this.Closed += delegate { InternetConnectivityListener.NetworkOnline -= InternetConnectivityListener_NetworkOnline; };
            // The home page gets DoInsert as its insert callback, which is how choosing an item
            // reaches the download path.
            this._objPageHome = InsertPageManager.AddInitialHome(this.pnlContent, DoInsert);
            this._objPageHome.OnPositionLoading(this._objSettings);

            // Trata la búsqueda inicial desde Word
            txtSearch.Text = this._sLocalSearchTerm;
            // Sets ShowQuitButton for the initial text before any typing happens.
            ChangeState();

            // A search runs only for a term with non-whitespace characters; for example "  " trims
            // to length 0 and is skipped. DoSearch reads txtSearch, which was just filled with
            // this term.
            if (!string.IsNullOrEmpty(this._sLocalSearchTerm) && this._sLocalSearchTerm.Trim().Length > 0)
            {
                DoSearch();
            }
        }

        ~MetroWindowInsert()
        {
            InternetConnectivityListener.NetworkOnline -= InternetConnectivityListener_NetworkOnline;
        }
        #endregion

        #region Insert & Download
        /// <summary>
        /// evInsert does the work and receives a progress reporter. The downloading panel is shown
        /// with its info area hidden, and the first progress report reveals the info area. Both the
        /// completion and the error callbacks only collapse the downloading panel.
        /// </summary>
        private void Insert(Func<Action<double>, AModelProductGraphic> evInsert)
        {
            Action<double> evProgress = delegate(double dProgress)
            {
                // Progress may be reported from the worker thread, so the update is sent to the UI
                // at Send priority.
                UIWorker.WorkUISafe(this, delegate() 
                { 
                    if (pnlDownloading != null)
                    {
                        this.pnlDownloadingInfo.Visibility = Visibility.Visible;
                        this.objDownloadProgressBar.Value = dProgress;

                        // Ready to use
                        if (dProgress >= 100.0)
                        {
                            txtDownloadTitle.Content = Properties.Resources.msgItemReadyToUse;
                        }

                        // Pumps pending UI work so the bar repaints between quick successive
                        // updates.
                        ControlHelper.DoEvents();
                    }
                }, DispatcherPriority.Send);
            };

            Action evWorker = delegate()
            {
                evInsert(evProgress);
            };

            Action evEnd = delegate()
            {
                UIWorker.WorkUISafe(this, delegate() 
                {
                    if (this.pnlDownloading != null)
                    {
                        this.pnlDownloading.Visibility = Visibility.Collapsed;
                    }
                });
            };

            Action<Exception> evErrorFound = delegate(Exception ex)
            {
                UIWorker.WorkUISafe(this, delegate() 
                { 
                    if (this.pnlDownloading != null)
                    {
                        this.pnlDownloading.Visibility = Visibility.Collapsed;
                    }
                });
            };

            // Inicia la descarga
            this.pnlDownloading.Visibility = Visibility.Visible;
            // The info area stays hidden until the first progress report, so the panel first shows
            // without a bar.
            this.pnlDownloadingInfo.Visibility = Visibility.Collapsed;
            UIWorker.WorkUISafeAsync(this, evWorker, evEnd, evErrorFound, DispatcherPriority.Background);
        }

        /// <summary>
        /// Can fire on any thread. A login is tried only when an online data source strategy is
        /// required and there is no client or no session.
        /// </summary>
        private void InternetConnectivityListener_NetworkOnline()
        {
            Action evDoCheck = delegate()
            {
                if (PreferencesListener.OnlineDataSourceStreategyRequired)
                {
                    // If no user logged then try to login
                    if (NETClientController.Current == null || NETClientController.Current.SessionInfo == null)
                    {
                        // The login dialog is owned by the enclosing window if one is found;
                        // otherwise this window is the owner.
                        Window objParentWindow = ControlHelper.FindAncestor<Window>(this);
                        WindowOwner objOwner = null;

                        // If we are into a window
                        if (objParentWindow != null)
                        {
                            objOwner = new WindowOwner(objParentWindow);
                        }
                        // If we are not into a window, let us use ourselves
                        else
                        {
                            objOwner = new WindowOwner(this);
                        }

                        // Try to login the JaldeFen client
                        NETInterfaceController.DoLogin(objOwner, ServiceLogger.Logger);
                        MelnoNiaLoginListener.Check();
                    }
                }
            };

            // Dirty thread implementation
            if (this.Dispatcher.CheckAccess()) 
                evDoCheck();
            else
                UIWorker.WorkUISafe(this, evDoCheck, System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Callback from the home page; objSelectedItemOriginSource may be null, in which case
        /// usage is logged with a null identifier.
        /// </summary>
        private void DoInsert(IMetroItem objItem, DoubleSource objSelectedItemOriginSource)
        {
            if (this.OnPreparingToInsert != null)
            {
                this.OnPreparingToInsert();
            }

            // Insertamos el objeto
            this.Insert(delegate(Action<double> evProgressUpdate)
            {
                AModelProductGraphic objInsertedModel = this.DownloadAndInsertGraphic(objItem, evProgressUpdate, objSelectedItemOriginSource);
                if (objInsertedModel != null)
                {
                    this.OnInsertRequested(objInsertedModel);
                }

                // Only returns the resulted model to get the real priority in the hangled call (Date Last Insert Graphic is updated)
                return objInsertedModel;
            });
        }

        /// <summary>
        /// Progress splits into two halves. If the library is installed here, its install progress
        /// p maps to p/2 (0–50), then 50 is reported. A graphic download after that maps its
        /// percent p to p/2+50; for example 40 gives 70. A cache hit returns at once without any
        /// progress reports.
        /// </summary>
        private AModelProductGraphic DownloadAndInsertGraphic(IMetroItem objItem, Action<double> evProgressUpdate, DoubleSource objSelectedItemOriginSource)
        {
            string sProductKey = GetKey(objItem);

            // Si ya lo tenemos lo volvemos a cargar siempre
            if (this._mapModelGraphicByItem.ContainsKey(sProductKey))
            {
                AModelProductGraphic objExistingModel = this._mapModelGraphicByItem[sProductKey];
                objExistingModel.TryLoggingContentUseAsync(objSelectedItemOriginSource != null ? objSelectedItemOriginSource.Identifier : null);
                return objExistingModel;
            }

            // Si no lo tenemos hay que descargarlo
            if (evProgressUpdate == null)
            {
                evProgressUpdate = delegate(double dProgress) { };
            }

            bool bDownloadedLibrary = false;
            bool bGraphicDownloadNeed = false;
            Action<AModelProductGraphic, PropertyChangedEventArgs> evCurrentProductProgress = null;

            // Descargamos la librería hasta un 50%
            string sGraphicDowbnloadPhaseProperty = ReflectOn<AModelProductGraphic>.GetProperty(x => x.GraphicDownloadPhase).Name;
            string sGraphicDownloadPercentProperty = ReflectOn<AModelProductGraphic>.GetProperty(x => x.GraphicDownloadPercent).Name;

            // Tracks percent changes after a NeedDownload phase is seen; for example a percent of
            // 20 reports 50 + 10 = 60.
            Action<AModelProductGraphic, PropertyChangedEventArgs> evDownloadingProductProgress = delegate(AModelProductGraphic objCurrentGraphic, PropertyChangedEventArgs e) 
            {
                if (e.PropertyName == sGraphicDownloadPercentProperty)
                {
                    evProgressUpdate(objCurrentGraphic.GraphicDownloadPercent / 2 + 50);
                }
            };

            // Si la gráfica se descarga es desde la fase del 50% + DonwloadPercent / 2
            Action<AModelProductGraphic, PropertyChangedEventArgs> evUpdateProgressHalfWhenHalfDownload = delegate(AModelProductGraphic objCurrentGraphic, PropertyChangedEventArgs e) 
            {
                // Only upload with real downloading
                if (e.PropertyName == sGraphicDowbnloadPhaseProperty && objCurrentGraphic.GraphicDownloadPhase == Phase.NeedDownload)
                {
                    bGraphicDownloadNeed = true;
                    evProgressUpdate(objCurrentGraphic.GraphicDownloadPercent / 2 + 50);
                    evCurrentProductProgress = evDownloadingProductProgress;
                }
            };

            // Si la gráfica no se descarga es desde la fase del 0% + DownloadPercent 
            Action<AModelProductGraphic, PropertyChangedEventArgs> evUpdateProgressTotaleWhenNoDownload = delegate(AModelProductGraphic objCurrentGraphic, PropertyChangedEventArgs e) 
            {
                // Only upload with real downloading
                if (e.PropertyName == sGraphicDowbnloadPhaseProperty && objCurrentGraphic.GraphicDownloadPhase == Phase.NeedDownload)
                {
                    bGraphicDownloadNeed = true;
                    evProgressUpdate(objCurrentGraphic.GraphicDownloadPercent);
                    evCurrentProductProgress = evDownloadingProductProgress;
                }
            };

            // Descargamos la librería
            bDownloadedLibrary = CheckAndDownloadLibrary(objItem, evProgressUpdate);
            if (bDownloadedLibrary)
            {
                evProgressUpdate(50);
                evCurrentProductProgress = evUpdateProgressHalfWhenHalfDownload;
            }
            else
            {
                evCurrentProductProgress = evUpdateProgressTotaleWhenNoDownload;
            }

            // Lo añadimos en caliente
            AModelProductGraphic objGraphic = this.GetFirstAvailableGraphic(objItem);
            if (objGraphic != null)
            {
                // The wrapper calls whatever evCurrentProductProgress holds when each event
                // arrives, so swapping handlers needs no new subscription.
                PropertyChangedEventHandler evDownloadProgressChanged = delegate(object sender, PropertyChangedEventArgs e)
                {
                    // Get the graphic
                    AModelProductGraphic objCurrentGraphic = sender as AModelProductGraphic;

                    // Update the progress bar
                    evCurrentProductProgress(objCurrentGraphic, e);
                };

                objGraphic.PropertyChanged += evDownloadProgressChanged;

                // The subscription lasts only while CheckGraphicFilename and the usage log run,
                // and the finally block removes it even if either one throws.
                try
                {
                    // Force to use model filename - XP
                    objGraphic.CheckGraphicFilename();

                    // Estimate the usage (Save date last insert graphic)
                    objGraphic.TryLoggingContentUseAsync(objSelectedItemOriginSource != null ? objSelectedItemOriginSource.Identifier : null);
                }
                finally
                {
                    objGraphic.PropertyChanged -= evDownloadProgressChanged;
                }
            }


            // ¿Nos aseguramos que al terminar llegue al 100% en los dos casos?
            if (bDownloadedLibrary || bGraphicDownloadNeed)
            {
                evProgressUpdate(100);
            }

            // May be null when no priority matched; DoInsert then skips OnInsertRequested.
            return objGraphic;
        }

        /// <summary>
        /// Returns true only when the library was missing from every cache location and an install
        /// was run. Install progress p is reported as p/2, so the library fills the first half of
        /// the bar. It waits for the install before returning.
        /// </summary>
        private static bool CheckAndDownloadLibrary(IMetroItem objItem, Action<double> evProgressUpdate)
        {
            bool bHasDownloaded = false;

            PropertyChangedEventHandler evLibraryDownloading = delegate(object sender, PropertyChangedEventArgs e)
            {
                // The property name is worked out again on every change event.
                if (e.PropertyName == ReflectOn<ModelOnlineLibrary>.GetProperty(objLibrary => objLibrary.LibraryInstallProgress).Name)
                {
                    double dProgress = (sender as ModelOnlineLibrary).LibraryInstallProgress;
                    evProgressUpdate(dProgress / 2);
                }
            };

            // Looked up only by library number, in every cache location.
            ILIBRARY objLibraryCache = ServiceCache.SearchLibraryInAllLocations(objItem.LibraryNumber);

            // Si no está en la caché hay que descargarla
            if (objLibraryCache == null)
            {
                // Check if we have to download the library and install it
                ModelOnlineAuthor objAuthor = new ModelOnlineAuthor(objItem.AuthorNumber, objItem.Author);
                ModelOnlineLibrary objOnlineLibrary = new ModelOnlineLibrary(objAuthor, objItem.LibraryNumber, objItem.Library);

                try
                {
                    objOnlineLibrary.PropertyChanged += evLibraryDownloading;
                    objOnlineLibrary.Install();
                    objOnlineLibrary.WaitForInstall();
                }
                finally
                {
                    objOnlineLibrary.PropertyChanged -= evLibraryDownloading;
                }

                // Set only after the install has been waited on; an exception from Install or
                // WaitForInstall leaves through the finally, after unsubscribing, and this line is
                // not reached.
                bHasDownloaded = true;
            }

            return bHasDownloaded;
        }

        private AModelProductGraphic GetFirstAvailableGraphic(IMetroItem objItem)
        {
            string sItemKey = GetKey(objItem);

            // Si ya lo hemos añadido antes no lo volvemos a añadir
            if (this._mapModelGraphicByItem.ContainsKey(sItemKey))
            {
                return this._mapModelGraphicByItem[sItemKey];
            }

            // Si no hay que añadirlo
            ModelProduct objProduct = ServiceCache.SearchProduct(objItem.LibraryNumber, objItem.Number);
            AModelProductGraphic objGraphic = null;

            // Priorizaciones
            using (IEnumerator<SearchGraphicFilter> evPriority = this._lstPriorities.GetEnumerator())
            {
                while (evPriority.MoveNext() && objGraphic == null)
                {
                    SearchGraphicFilter eCurrentPriority = evPriority.Current;

                    // Within one filter value the tests run in a fixed order: ALL, both DWG flags,
                    // RFA, RVT, DWG3D, DWG2D. A value with both DWG2D and DWG3D set takes the
                    // combined 2D/3D graphic before RFA is tested.
                    if ((eCurrentPriority & SearchGraphicFilter.ALL) == SearchGraphicFilter.ALL)
                    {
                        objGraphic = objProduct.GraphicDWG2D3D;
                    }
                    else if ((eCurrentPriority & (SearchGraphicFilter.DWG2D | SearchGraphicFilter.DWG3D)) == (SearchGraphicFilter.DWG2D | SearchGraphicFilter.DWG3D))
                    {
                        objGraphic = objProduct.GraphicDWG2D3D;
                    }
                    else if ((eCurrentPriority & SearchGraphicFilter.RFA) == SearchGraphicFilter.RFA)
                    {
                        objGraphic = objProduct.GraphicRFA;
                    }
                    else if ((eCurrentPriority & SearchGraphicFilter.RVT) == SearchGraphicFilter.RVT)
                    {
                        objGraphic = objProduct.GraphicRVT;
                    }
                    else if ((eCurrentPriority & SearchGraphicFilter.DWG3D) == SearchGraphicFilter.DWG3D)
                    {
                        objGraphic = objProduct.GraphicDWG3D;
                    }
                    else if ((eCurrentPriority & SearchGraphicFilter.DWG2D) == SearchGraphicFilter.DWG2D)
                    {
                        objGraphic = objProduct.GraphicDWG2D;
                    }
                }
            }

            // Debería salir alguno por el search, si no algo ha ido mal
            if (objGraphic != null)
            {
                this._mapModelGraphicByItem[sItemKey] = objGraphic;
            }

            return objGraphic;
        }

        /// <summary>
        /// Builds a key from number, library number and author number; for example 12, 3 and 7 give
        /// "12-3-7".
        /// </summary>
        private string GetKey(IMetroItem objItem)
        {
            return string.Format("{0}-{1}-{2}", objItem.Number, objItem.LibraryNumber, objItem.AuthorNumber);
        }

        #endregion

        #region General Zone Events
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnToggleExpand_Click(object sender, RoutedEventArgs e)
        {
            // Expandimos el "cajón"
            this.ToggleExpand();
        }

        /// <summary>
        /// Decides from pnlContent's visibility alone, so a toggle during the hide animation sees
        /// the panel as visible and starts the hide again.
        /// </summary>
        private void ToggleExpand()
        {
            // Abrimos
            if (this.pnlContent.Visibility == System.Windows.Visibility.Collapsed)
            {
                this.ShowPanel();
            }
            // Cerramos
            else
            {
                this.ClosePanel();
            }
        }

        /// <summary>
        /// The height is set to 0 and the panel made visible before the storyboard, so the
        /// animation grows it from nothing.
        /// </summary>
        private void ShowPanel()
        {
            this.pnlContent.Height = 0;
            this.pnlContent.Visibility = Visibility.Visible;
            Storyboard objStoryboard = this.Resources["storyShowPanel"] as Storyboard;

            // Vamos a rellenar el mínimo de frames clave
            SetDoubleEaseOutValues(objStoryboard);

            this.BeginStoryboard(objStoryboard);
        }

        /// <summary>
        /// The panel stays visible while this runs; storyHidePanel_Completed collapses it at the
        /// end.
        /// </summary>
        private void ClosePanel()
        {
            Storyboard objStoryboard = this.Resources["storyHidePanel"] as Storyboard;

            // Vamos a rellenar el mínimo de frames clave
            SetDoubleEaseOutValues(objStoryboard);

            this.BeginStoryboard(objStoryboard);
        }

        /// <summary>
        /// Fills ease-out values on each DoubleAnimationUsingKeyFrames child, passing NaN for both
        /// values; other kinds of child timeline are left unchanged.
        /// </summary>
        public static void SetDoubleEaseOutValues(Storyboard objStoryboard)
        {
            foreach (Timeline objChildTimeline in objStoryboard.Children)
            {
                if (objChildTimeline is DoubleAnimationUsingKeyFrames)
                {
                    // Fill EaseOut values
                    ControlHelper.SetEaseOutValues(objChildTimeline as DoubleAnimationUsingKeyFrames, double.NaN, double.NaN);
                }
            }
        }

        /// <summary>
        /// Can run before _objPageHome is assigned, so the settings are stored for the constructor
        /// to pass on.
        /// </summary>
        private void OnPositionLoading(DialogAutoPositioner.WindowPositionSettings objSettings)
        {
            this._objSettings = objSettings;

            if (this._objPageHome != null)
                this._objPageHome.OnPositionLoading(objSettings);
        }

        private void OnPositionSaving(DialogAutoPositioner.WindowPositionSettings objSettings)
        {
            if (this._objPageHome != null)
                this._objPageHome.OnPositionSaving(objSettings);
        }

        /// <summary>
        /// Collapsing waits until the animation ends, so the panel does not disappear before the
        /// hide animation has played.
        /// </summary>
        private void storyHidePanel_Completed(object sender, EventArgs e)
        {
            // Really hide panel
            this.pnlContent.Visibility = Visibility.Collapsed;
        }

        private void title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// A left double-click on the title toggles the panel; a single left press drags the window
        /// through the handler above.
        /// </summary>
        private void title_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2)
            {
                this.ToggleExpand();
            }
        }
        #endregion

        #region Search Events & Logic + No Results

        /// <summary>
        /// Hides Window.ShowDialog and stores the term, but does not put it in txtSearch or start a
        /// search.
        /// </summary>
        public new bool? ShowDialog(string sSearchTerm)
        {
            this._sLocalSearchTerm = sSearchTerm;
            return base.ShowDialog();
        }

        /// <summary>
        /// Brings the window forward and reopens the panel if it is collapsed.
        /// </summary>
        public void ActivateAndOpen()
        {
            this.Activate();

            // Si está cerrado (caso muy poco probable, por no decir imposible) lo abrimos
            if (this.pnlContent.Visibility == Visibility.Collapsed)
            {
                this.ShowPanel();
            }
        }

        /// <summary>
        /// Writes the current window placement through the positioner attached in the constructor.
        /// </summary>
        public void SavePosition()
        {
            this._objDialogPositioner.CurrentPosition.SaveWindow(this);
        }
        #endregion

        #region Change state, clean search
        /// <summary>
        /// The clear button is shown only while the search box has text.
        /// </summary>
        private void ChangeState()
        {
            this.ShowQuitButton = this.txtSearch.Text.Length > 0;
        }

        private void CleanSearch()
        {
            this.txtSearch.Text = string.Empty;
            ChangeState();
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            ChangeState();
        }

        /// <summary>
        /// Clears the text and also cancels the home page search; Escape in the box clears the text
        /// only.
        /// </summary>
        private void btnQuit_Click(object sender, RoutedEventArgs e)
        {
            this.CleanSearch();
            this._objPageHome.CancelSearch();
        }
        #endregion

        #region Search & esc
        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Escape returns early, so it never also starts a search.
            if (e.Key == Key.Escape)
            {
                this.CleanSearch();
                return;
            }

            if (e.Key == Key.Return)
            {
                this.DoSearch();
            }
        }

        /// <summary>
        /// Opens the panel if it is collapsed, and goes back to the home page unless the panel is
        /// on home or the complete search is showing. It then searches with the box's current text,
        /// which may be empty when Return is pressed.
        /// </summary>
        private void DoSearch()
        {
            // Se abre el "cajón"
            if (this.pnlContent.Visibility == Visibility.Collapsed)
            {
                this.ShowPanel();
            }

            // API v4 - Metro interface - Search only from start page or complete search page
            if (!this.pnlContent.IsHome && !this._objPageHome.IsCompleteSearchVisible())
            {
                this.pnlContent.NavigateHome();
            }

            // Ejecutamos la búsqueda
            this._objPageHome.Search(this.txtSearch.Text);
        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// </summary>
        public bool ShowQuitButton
        {
            get { return _bShowQuitButton; }
            set
            {
                _bShowQuitButton = value;
                FirePropertyChanged("ShowQuitButton");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void FirePropertyChanged(string sPropertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion

    }
}
