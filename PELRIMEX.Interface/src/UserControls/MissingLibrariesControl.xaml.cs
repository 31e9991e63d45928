/*
 * Checks each entry in Libraries against the local cache and then the web service, and sorts the
 * failures into two observable lists. CheckLibrary reports its result by returning (the library is
 * in the cache) or by throwing one of two private exception types. FillInvalidLibrariesList
 * catches those exceptions and builds PELRIMEXInvalidLibraryInfo rows for the data grid.
 * CheckLibrariesConsistence then sets the error label, the install button and the grid visibility
 * from the list counts. The install button makes sure a session exists, then calls Install on
 * every row. Each row that later reports "Installed" raises the bubbling InvalidLibrary routed
 * event.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using PELRIMEX.Interface.Classes;
using PELRIMEX.Interface.Localization;

using PELRIMEX.Common.Interface;
using PELRIMEXLibraryService = PELRIMEX.Common.Interface.PELRIMEXLibraryService;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.FinishedProduct;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for MissingLibrariesControl.xaml
    /// </summary>
    public partial class MissingLibrariesControl : UserControl
    {
        /// <summary>
        /// Bubbling routed event raised when any invalid-library row reports a change to its
        /// Installed property; ancestors subscribe through the InvalidLibrary wrapper below.
        /// </summary>
        public static readonly RoutedEvent InvalidLibraryEvent = EventManager.RegisterRoutedEvent("InvalidLibrary", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MissingLibrariesControl));
        /// <summary>
        /// Placeholder shown when the local entry gives no author name or no library name.
        /// </summary>
        private const string CONST_S_UNKNOWN = " - unknown -";

        /// <summary>
        /// Libraries to check; it must be assigned before FillInvalidLibrariesList, which
        /// enumerates it directly.
        /// </summary>
        private PELRIMEXLibrary[] _lstLibraries;
        private ObservableCollection<PELRIMEXInvalidLibraryInfo> _lstInvalidLibraries = new ObservableCollection<PELRIMEXInvalidLibraryInfo>();
        /// <summary>
        /// Ids of libraries found neither in the cache nor online; any entry here disables
        /// installation.
        /// </summary>
        private ObservableCollection<string> _lstUnresolvedLibraries = new ObservableCollection<string>();

        /// <summary>
        /// Thrown by CheckLibrary when the cache misses but the web service returns a record; it
        /// carries that record so a row can be built with author and install data.
        /// </summary>
        private class LibraryNotDownloadedError : Exception
        {
            private ILibraryStatus _objErrorType;
            private PELRIMEXLibraryService.ContentCommunityLibrary _objContent;
            public LibraryNotDownloadedError(PELRIMEXLibraryService.ContentCommunityLibrary objContent) : base(LibraryNotDownloadedStatus.SingleInstance.GetStatusTitle()) 
            {
                _objContent = objContent;
                _objErrorType = LibraryNotDownloadedStatus.SingleInstance;
            }
            public PELRIMEXLibraryService.ContentCommunityLibrary Content { get { return _objContent; } }
            public ILibraryStatus ErrorType { get { return _objErrorType; } }
        }
        /// <summary>
        /// Thrown when neither the cache nor the web service yields the library, including when the
        /// web lookup itself throws.
        /// </summary>
        private class LibraryNotFoundError : Exception
        {
            private ILibraryStatus _objErrorType;
            public LibraryNotFoundError() : base(LibraryNotFoundStatus.SingleInstance.GetStatusTitle())
            {
                _objErrorType = LibraryNotFoundStatus.SingleInstance;
            }
            public ILibraryStatus ErrorType { get { return _objErrorType; } }
        }


        public MissingLibrariesControl()
        {
            this.InitializeComponent();
            // The grid is bound once to this collection instance, which is cleared and refilled in
            // place so the binding stays live.
            dgInvalidLibraries.ItemsSource = _lstInvalidLibraries;
            this.lblError.Visibility = System.Windows.Visibility.Hidden;
        }
        ~MissingLibrariesControl()
        {
            // Detaches the handler that FillInvalidLibrariesList attached to each row.
            _lstInvalidLibraries.ToList().ForEach(objInvalidLibrary => objInvalidLibrary.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(objInvalidLibrary_PropertyChanged));
        }

        public PELRIMEXLibrary[] Libraries
        {
            get { return _lstLibraries; }
            set { _lstLibraries = value; }
        }
        public ObservableCollection<PELRIMEXInvalidLibraryInfo> InvalidLibraries { get { return _lstInvalidLibraries; } }
        public ObservableCollection<string> UnresolvedLibraries { get { return _lstUnresolvedLibraries; } }

        public string MsgError { set { lblError.Text = value; } }
        public string MsgWarning { set { lblWarning.Content = value; } }

        public event RoutedEventHandler InvalidLibrary
        {
            add { AddHandler(InvalidLibraryEvent, value); }
            remove { RemoveHandler(InvalidLibraryEvent, value); }
        }
        /// <summary>
        /// Both parameters are ignored; fresh args are raised from this control, so handlers see
        /// the control itself as the source.
        /// </summary>
        private void RaiseInvalidLibraryEvent(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs args = new RoutedEventArgs(MissingLibrariesControl.InvalidLibraryEvent);
            RaiseEvent(args);
        }

        public void FillInvalidLibrariesList()
        {
            // Both lists are emptied first, so calling this again rebuilds the state instead of
            // appending to it.
            _lstInvalidLibraries.Clear();
            _lstUnresolvedLibraries.Clear();
            foreach (PELRIMEXLibrary entInvalidLibrary in this.Libraries)
            {
                try
                {
                    // Returns normally only on a cache hit; otherwise the thrown exception type
                    // selects one of the two catch branches.
                    CheckLibrary(entInvalidLibrary.AuthorId, entInvalidLibrary.Id);
                    entInvalidLibrary.Resolved = true;
                }
                catch (LibraryNotDownloadedError errorLibraryNotDownloaded)
                {
                    // A second web call fetches the author record that the row needs.
                    PELRIMEXLibraryService.ContentCommunityAuthor objAuthor = ServiceWeb.GetAuthorByNumber(errorLibraryNotDownloaded.Content.AuthorNumber);

                    PELRIMEXInvalidLibraryInfo objInvalidLibraryInfo = new PELRIMEXInvalidLibraryInfo(objAuthor, errorLibraryNotDownloaded.Content, errorLibraryNotDownloaded.ErrorType);
                    // Subscribing here is what lets a later Installed change bubble up as
                    // InvalidLibrary.
                    objInvalidLibraryInfo.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objInvalidLibrary_PropertyChanged);
                    _lstInvalidLibraries.Add(objInvalidLibraryInfo);
                }
                catch (LibraryNotFoundError)
                {
                    // Recording the id makes CheckLibrariesConsistence show the error and disable
                    // installation.
                    _lstUnresolvedLibraries.Add(entInvalidLibrary.Id);

                    string sAuthorName = (entInvalidLibrary.Author != null && !String.IsNullOrEmpty(entInvalidLibrary.Author.Name))
                        ? entInvalidLibrary.Author.Name
                        : CONST_S_UNKNOWN;
                    string sLibraryName = (!String.IsNullOrEmpty(entInvalidLibrary.Name))
                        ? entInvalidLibrary.Name
                        : CONST_S_UNKNOWN;
                    // With no web record, the library number cannot be known.
                    string sLibraryNumber = "?"; // Unknown Number at this point.

                    PELRIMEXInvalidLibraryInfo objInvalidLibraryInfo = new PELRIMEXInvalidLibraryInfo(sAuthorName, sLibraryName, sLibraryNumber, LibraryNotFoundStatus.SingleInstance);
                    objInvalidLibraryInfo.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(objInvalidLibrary_PropertyChanged);
                    _lstInvalidLibraries.Add(objInvalidLibraryInfo);
                }
            }
            // Runs once after the loop, so the UI reflects the final counts of both lists.
            CheckLibrariesConsistence();
        }
        /// <summary>
        /// The cache is searched by library number alone; the author number is used only in the web
        /// call. Example: a cache hit returns; a cache miss with a web record throws
        /// LibraryNotDownloadedError; a null web result or a web exception throws
        /// LibraryNotFoundError.
        /// </summary>
        private static void CheckLibrary(string sAuthorNumber, string sLibraryNumber)
        {
            ILIBRARY libraryCache = ServiceCache.SearchLibraryInAllLocations(sLibraryNumber);
            if (libraryCache != null)
                return;

            PELRIMEXLibraryService.ContentCommunityLibrary objLibraryWeb = null;
            try
            {
                objLibraryWeb = ServiceWeb.GetLibraryByNumber(sAuthorNumber, sLibraryNumber);
            }
            catch (Exception ex)
            {
                // The web failure is logged and turned into a not-found result, so the caller
                // never sees the original exception.
                ServiceLogger.LogMessage("***ERROR trying to look for the library number " + sLibraryNumber + " online. See details below.");
                ServiceLogger.LogError(ex);
                throw new LibraryNotFoundError();
            }
            if (objLibraryWeb != null)
                throw new LibraryNotDownloadedError(objLibraryWeb);
            else
                throw new LibraryNotFoundError();
        }
        /// <summary>
        /// Example: 1 unresolved and 3 invalid gives a visible error and a disabled button, with
        /// title and grid visibility left as they were. 0 unresolved and 2 invalid shows the title,
        /// grid and install panel and enables the button. 0 and 0 hides all three.
        /// </summary>
        private void CheckLibrariesConsistence()
        {
            if (this.UnresolvedLibraries.Count > 0)
            {
                this.lblError.Visibility = System.Windows.Visibility.Visible;
                this.btnInstalling.IsEnabled = false;
            }
            else
            {
                this.lblError.Visibility = System.Windows.Visibility.Hidden;
                this.btnInstalling.IsEnabled = true;
                if (this.InvalidLibraries.Count > 0)
                {
                    this.lblTitle.Visibility = System.Windows.Visibility.Visible;
                    this.dgInvalidLibraries.Visibility = System.Windows.Visibility.Visible;
                    this.pnlInstallMissingLibraries.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.lblTitle.Visibility = System.Windows.Visibility.Hidden;
                    this.dgInvalidLibraries.Visibility = System.Windows.Visibility.Hidden;
                    this.pnlInstallMissingLibraries.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void objInvalidLibrary_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Property names are matched case-insensitively, and other property changes are
            // ignored. Restoring the arrow undoes the busy cursor set by the install click.
            if (e.PropertyName.Equals("Installed", StringComparison.InvariantCultureIgnoreCase))
            {
                this.Cursor = Cursors.Arrow;
                RaiseInvalidLibraryEvent(sender, null);
            }
        }

        private void btnInstallMissingLibraries_Click(object sender, RoutedEventArgs e)
        {
            if (_lstInvalidLibraries.Count == 0)
                return;

            // Installation needs a client session. Without one, a login dialog is shown, owned by
            // the nearest ancestor window or by an ownerless wrapper, and the click is abandoned
            // unless the dialog returns OK.
            if (JaldeFen.NET.Client.NETClientController.Current == null || JaldeFen.NET.Client.NETClientController.Current.SessionInfo == null)
            {
                System.Windows.Window w = this.Parent.FindAncestor<Window>();
                WindowOwner win;
                if (w != null)
                    win = new WindowOwner(w);
                else
                    win = new WindowOwner();

                if (JaldeFen.NET.Client.NETInterfaceController.DoLogin(win, ServiceLogger.Logger) != System.Windows.Forms.DialogResult.OK)
                    return;
            }

            // Install is called on every row, including not-found rows. Completion is reported
            // back through each row's Installed property change.
            _lstInvalidLibraries.ToList().ForEach(objLibrary => objLibrary.Install());

            (sender as Button).IsEnabled = false;
            // The busy cursor stays until a row reports Installed; the sending button remains
            // disabled.
            this.Cursor = Cursors.AppStarting;
        }
        /// <summary>
        /// Hides the error label, title, grid and install panel; the install button and warning
        /// label are left unchanged.
        /// </summary>
        public void HideControls()
        {
            this.lblError.Visibility = System.Windows.Visibility.Hidden;
            this.lblTitle.Visibility = System.Windows.Visibility.Hidden;
            this.dgInvalidLibraries.Visibility = System.Windows.Visibility.Hidden;
            this.pnlInstallMissingLibraries.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
