/*
 * Dialog that lists community libraries with updates, lets the user filter them by author, install
 * one or all of them, and see the selected library's change log. The constructor only stores the
 * given libraries. On load, SetupWindow wraps each library in a ModelOnlineLibrary tied to a
 * cached ModelOnlineAuthor and fills the author combo, whose selection makes PopulateLibraries set
 * the list's items. Selecting a list item fetches its change log into a field exposed through
 * ChangeLog and raises PropertyChanged so bindings refresh. A failed library image falls back
 * first to the author's thumbnail, then to a default image packed in the assembly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;
using PELRIMEX.Common.Interface.Properties;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using JaldeFen.NET.Client;

namespace PELRIMEX.Common.Interface.Dialogs
{
    /// <summary>
    /// Interaction logic for UpdateLibrariesWindow.xaml
    /// </summary>
    public partial class UpdateLibrariesWindow : Window, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Libraries passed to the constructor; only SetupWindow reads them, so they are not
        /// processed until the window loads.
        /// </summary>
        private List<ContentCommunityLibrary> _lstUpdatedLibraries = null;
        /// <summary>
        /// Author models keyed by author number, ignoring case; the empty key maps to null and
        /// stands for the all-authors entry.
        /// </summary>
        private Dictionary<string, ModelOnlineAuthor> _mapOnlineAuthors = null;
        /// <summary>
        /// Wrapped libraries in input order, used unfiltered as the list's item source when all
        /// authors are selected.
        /// </summary>
        private List<ModelOnlineLibrary> _lstOnlineLibraries = null;
        /// <summary>
        /// Change log of the currently selected library, or null; returned by ChangeLog.
        /// </summary>
        private LibraryChangeLog _objChangelog = null;

        #endregion

        #region Constructors

        public UpdateLibrariesWindow(List<ContentCommunityLibrary> lstUpdatedLibraries)
        {
            InitializeComponent();
            _lstUpdatedLibraries = lstUpdatedLibraries;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Each distinct author number triggers one GetAuthor call and later libraries reuse the
        /// cached model; for example, three libraries from two authors give two calls and three
        /// combo entries, counting the all-authors entry.
        /// </summary>
        private void SetupWindow()
        {
            _mapOnlineAuthors = new Dictionary<string, ModelOnlineAuthor>(StringComparer.InvariantCultureIgnoreCase);
            // Inserted before any author; PopulateLibraries treats combo index 0 as showing all
            // libraries.
            _mapOnlineAuthors.Add(string.Empty, null);

            _lstOnlineLibraries = new List<ModelOnlineLibrary>();

            foreach (var objLibrary in _lstUpdatedLibraries)
            {
                ModelOnlineAuthor objOnlineAuthor = null;

                if (!_mapOnlineAuthors.ContainsKey(objLibrary.AuthorNumber))
                {
                    objOnlineAuthor = new ModelOnlineAuthor(ServiceCache.MainLocation.GetAuthor(objLibrary.AuthorNumber).Author);
                    _mapOnlineAuthors.Add(objOnlineAuthor.Number, objOnlineAuthor);
                }
                else
                {
                    objOnlineAuthor = _mapOnlineAuthors[objLibrary.AuthorNumber];
                }

                var objOnlineLibrary = new ModelOnlineLibrary(objOnlineAuthor, objLibrary);
                _lstOnlineLibraries.Add(objOnlineLibrary);
            }

            cboAuthors.Items.Clear();
            {
                foreach (var objAuthor in _mapOnlineAuthors.Values)
                {
                    var objAuthorItem = new ComboBoxItem();
                    // A null Tag marks the all-authors entry, whose label comes from the
                    // resources.
                    objAuthorItem.Content = (null != objAuthor) ? objAuthor.Name : Properties.Resources.UpdateLibrariesWindow_AllAuthors;
                    objAuthorItem.Tag = objAuthor;

                    cboAuthors.Items.Add(objAuthorItem);
                }
            }

            cboAuthors.SelectedIndex = 0;
        }

        /// <summary>
        /// Index 0 shows the full list; any other index shows a new list holding only the libraries
        /// whose author number matches the selected author's, ignoring case.
        /// </summary>
        private void PopulateLibraries()
        {
            if (0 != cboAuthors.SelectedIndex)
            {
                var objAuthor = (cboAuthors.SelectedItem as ComboBoxItem).Tag as ModelOnlineAuthor;

                lvOnlineLibraries.SetValue(
                    ItemsControl.ItemsSourceProperty,
                    (from objLibrary in _lstOnlineLibraries
                     where objLibrary.Author.Number.Equals(objAuthor.Number, StringComparison.InvariantCultureIgnoreCase)
                     select objLibrary).ToList()
                );
            }
            else
            {
                lvOnlineLibraries.SetValue(ItemsControl.ItemsSourceProperty, _lstOnlineLibraries);
            }
        }

        /// <summary>
        /// Installs every library currently in the list, so with an author filter active only that
        /// author's libraries are installed. With no session it asks the user to log in, and stops
        /// if the dialog does not return OK.
        /// </summary>
        private void UpdateAllLibraries()
        {
            if (null == NETClientController.Current || null == NETClientController.Current.SessionInfo)
            {
                if (System.Windows.Forms.DialogResult.OK != NETInterfaceController.DoLogin(null, ServiceLogger.Logger))
                {
                    return;
                }
            }

            // Checked again so nothing is installed when a session still does not exist after the
            // login dialog.
            if (null == NETClientController.Current || null == NETClientController.Current.SessionInfo)
            {
                return;
            }

            foreach (ModelOnlineLibrary objLibrary in lvOnlineLibraries.Items)
            {
                objLibrary.Install();
            }
        }

        /// <summary>
        /// Closes the popup that logically contains the sender, and does nothing if there is none.
        /// </summary>
        private void ClosePopupAndFlip(DependencyObject sender, ListBox objList)
        {
            var objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender);
            if (null == objPopup) return;
            objPopup.IsOpen = false;
        }

        /// <summary>
        /// Fetches the change log for the library's author, number and version on every call. A
        /// null library or a null log collapses the column to zero width; a found log switches a
        /// zero-width column to auto sizing. ChangeLog is announced in both non-null cases so
        /// bindings show or drop the log.
        /// </summary>
        private void ShowColLibraryChangeLog(ModelOnlineLibrary objSelectedLibrary)
        {
            if (null == objSelectedLibrary)
            {
                colLibraryChangeLog.Width = new GridLength(0d);
                return;
            }

            _objChangelog = ServiceWeb.GetLibraryChangeLog(objSelectedLibrary.Author.Number, objSelectedLibrary.Number, objSelectedLibrary.Version); 

            if (null != ChangeLog)
            {
                if (0d == colLibraryChangeLog.Width.Value)
                {
                    colLibraryChangeLog.Width = new GridLength(120d, GridUnitType.Auto);
                }

                FirePropertyChanged("ChangeLog");
            }
            else
            {
                colLibraryChangeLog.Width = new GridLength(0d);
                FirePropertyChanged("ChangeLog");
            }
        }
        #endregion

        #region Private Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            SetupWindow();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cboAuthors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PopulateLibraries();
        }

        private void btnUpdateAllLibraries_Click(object sender, RoutedEventArgs e)
        {
            UpdateAllLibraries();
        }

        /// <summary>
        /// Installs the library of the list row that contains the clicked button, found through the
        /// row's data context.
        /// </summary>
        private void btnInstallLibrary_Click(object sender, RoutedEventArgs e)
        {
            var objLibraryContainer = (sender as DependencyObject).FindAncestor<ListViewItem>();
            var objLibrary = objLibraryContainer.DataContext as ModelOnlineLibrary;

            objLibrary.Install();

        }

        /// <summary>
        /// Opens the popup found in the clicked row's visual tree.
        /// </summary>
        private void btnInfo_Click(object sender, RoutedEventArgs e)
        {
            var objLibraryContainer = (sender as DependencyObject).FindAncestor<ListViewItem>();
       
            // Get the visual tree for the listviewitem
            Popup objPopup = ControlHelper.FindVisualChild<Popup>(objLibraryContainer);
            objPopup.IsOpen = true;

        }

        /// <summary>
        /// Closes the popup found among the button's logical ancestors.
        /// </summary>
        private void btnLessInfo_Click(object sender, RoutedEventArgs e)
        {
            var objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            objPopup.IsOpen = false;
        }

        /// <summary>
        /// Marks the mouse-down as handled so it stops routing up past the popup.
        /// </summary>
        private void popMoreInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void btnLibraryBackInfo_Click(object sender, RoutedEventArgs e)
        {
            ClosePopupAndFlip(sender as DependencyObject, lvOnlineLibraries);
        }

        /// <summary>
        /// Loads the change log before announcing SelectedLibrary, so bindings on both see the new
        /// selection.
        /// </summary>
        private void lvOnlineLibraries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ModelOnlineLibrary objLibrary = (sender as ListBox).SelectedItem as ModelOnlineLibrary;
            ShowColLibraryChangeLog(objLibrary);

            FirePropertyChanged("SelectedLibrary");
        }

        /// <summary>
        /// A release outside any row clears the selection and collapses the change-log column.
        /// </summary>
        private void lvOnlineLibraries_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var container = ((DependencyObject)e.OriginalSource).FindAncestor<ListViewItem>();
            if (null == container)
            {
                lvOnlineLibraries.SelectedIndex = -1;
                colLibraryChangeLog.Width = new GridLength(0d);
            }
        }

        /// <summary>
        /// First fallback for a library image: loads the author thumbnail URL, which must be
        /// absolute, and swaps this handler for imgAuthorThumb_ImageFailed so a second failure
        /// moves on to the last stage instead of repeating this one.
        /// </summary>
        private void imgLibrary_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var container = (sender as DependencyObject).FindAncestor<ListViewItem>();
            if (null == container) return;

            var objLibrary = container.Content as ModelOnlineLibrary;
            if (null == objLibrary) return;

            var element = (sender as Image);

            var defaultImageSource = new BitmapImage();
            defaultImageSource.BeginInit();
            defaultImageSource.UriSource = new Uri(objLibrary.AuthorThumbnailUrl, UriKind.Absolute);
            defaultImageSource.CacheOption = BitmapCacheOption.Default;
            // IgnoreImageCache loads the image anew rather than reusing a cached copy.
            defaultImageSource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            defaultImageSource.EndInit();

            element.Source = defaultImageSource;
            element.ImageFailed -= imgLibrary_ImageFailed;
            element.ImageFailed += imgAuthorThumb_ImageFailed;
        }

        /// <summary>
        /// Last fallback: shows the default author image packed in the assembly and removes itself,
        /// so a failure here triggers nothing further.
        /// </summary>
        private void imgAuthorThumb_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            var element = (sender as Image);

            var defaultImageSource = new BitmapImage();
            defaultImageSource.BeginInit();
            defaultImageSource.UriSource = new Uri("/PELRIMEX.Common.Interface;component/Resources/imgAuthorDefault.png", UriKind.Relative);
            defaultImageSource.CacheOption = BitmapCacheOption.Default;
            defaultImageSource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            defaultImageSource.EndInit();

            element.Source = defaultImageSource;
            element.ImageFailed -= imgAuthorThumb_ImageFailed;
        }
        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached.
        /// </summary>
        protected void FirePropertyChanged(string sPropertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion

        #region Exposed Properties

        public LibraryChangeLog ChangeLog
        {
            get { return _objChangelog; }
        }

        /// <summary>
        /// Read straight from the list's current selection; bindings learn of changes only through
        /// the notification raised in lvOnlineLibraries_SelectionChanged.
        /// </summary>
        public ModelOnlineLibrary SelectedLibrary
        {
            get
            {
                return lvOnlineLibraries.SelectedItem as ModelOnlineLibrary;
            }
        }

        #endregion
    }
}
