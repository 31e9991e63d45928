/*
 * Provides a dialog for editing the product contents of a batch of project typicals. It groups
 * typicals whose product multisets match, so one edit applies to every copy. Initialize fills
 * library data, stores the inputs and builds the groups, listed in lvTypicals. Selecting a group
 * loads its main typical's products into TypicalItems, which erase and add then change in step
 * with every typical in the group. Adding starts an offline search on the static ServiceSearch,
 * whose completion event this window subscribes to until it closes.
 */
namespace PELRIMEX.Interface.UI
{
    using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Linq;
	using System.ComponentModel;
	using System.Windows.Controls;
    using System.Collections.Generic;
    using System.Windows.Interop;
    using Microsoft.Win32;
    using System.Collections.ObjectModel;
    using System.Windows.Forms.Integration;
    using System.Windows.Controls.Primitives;
    using PELRIMEX.Common.Interface;
    using PELRIMEX.Common.Interface.DataSources;
    using PELRIMEX.Common.Interface.Models;
    using PELRIMEX.Common.Interface.Services;
    using PELRIMEX.IO.File.Data;

    /// <summary>
    /// Interaction logic for WindowEditTypical.xaml
    /// </summary>
    public partial class WindowEditTypical : Window, INotifyPropertyChanged
    {
        #region Constructors/Destructors/Initialize

        public WindowEditTypical(IntPtr iParentHwnd, List<ModelProjectTypical> lstTypicals)
        {
            Initialize(iParentHwnd, lstTypicals);
        }

        /// <summary>
        /// Positions the dialog, wires the search-completed handler and groups the typicals.
        /// GroupSameTypical must run after InitializeComponent, because it sets
        /// lvTypicals.SelectedIndex, and after _lstSourceTypicals is assigned, because it reads
        /// that list.
        /// </summary>
        private void Initialize(IntPtr iParentHwnd, List<ModelProjectTypical> lstTypicals)
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);
            InitializeComponent();

            // ServiceSearch is static, so the subscription outlives the window unless removed; the
            // Closed lambda removes it. A new delegate over the same target and method counts as
            // equal, so the -= finds the handler added here.
            ServiceSearch.OnSearchOfflineCompleted += new EventHandler(ServiceSearch_OnSearchOfflineCompleted);
            Closed += (sender, e) => ServiceSearch.OnSearchOfflineCompleted -= new EventHandler(ServiceSearch_OnSearchOfflineCompleted);

            foreach (ModelProjectTypical objTypical in lstTypicals)
            {
                // Author and library data is filled for every project before grouping or display.
                ServiceCache.FillAuthorLibraryData(objTypical.Project);
            }

            _lstSourceTypicals = lstTypicals;
            _iParentHwnd = iParentHwnd;

            IsSearching = false;
            GroupSameTypical();
        }

        /// <summary>
        /// Removes the handler once more; removing a handler that is no longer attached does
        /// nothing.
        /// </summary>
        ~WindowEditTypical()
        {
            ServiceSearch.OnSearchOfflineCompleted -= new EventHandler(ServiceSearch_OnSearchOfflineCompleted);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds TypicalList so that each entry holds one typical plus every other typical with
        /// the same products. For example, if A and C hold the same products and B differs, the
        /// result is two entries: [A, C] with Quantity 2, and [B] with Quantity 1.
        /// </summary>
        private void GroupSameTypical()
        {
            TypicalList = new ObservableCollection<EditTypicalListItem>();

            // Keyed by handle text, ignoring case, so two typicals with the same handle collapse
            // into one, and the later one in the list wins.
            Dictionary<string, ModelProjectTypical> dicTypicals = new Dictionary<string, ModelProjectTypical>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ModelProjectTypical objTypical in _lstSourceTypicals)
            {
                dicTypicals[objTypical.Handle.ToString()] = objTypical;
            }

            while (dicTypicals.Count > 0)
            {
                // Takes whichever entry the dictionary yields first as the main typical of a new
                // group; it becomes index 0 and so supplies Name and MainTypical.
                string sHandle = dicTypicals.First().Key;
                ModelProjectTypical objMainTypical = dicTypicals[sHandle];
                dicTypicals.Remove(sHandle);

                EditTypicalListItem objListItem = new EditTypicalListItem(objMainTypical);
                List<string> lstRemovedHandles = new List<string>();

                // Matches are only recorded here and removed after the loop, because removing keys
                // while enumerating the dictionary would throw.
                foreach (string sOtherTypicalHandle in dicTypicals.Keys)
                {
                    ModelProjectTypical objOtherTypical = dicTypicals[sOtherTypicalHandle];
                    if (IsSameTypical(objMainTypical, objOtherTypical) == true)
                    {
                        objListItem.Add(objOtherTypical);
                        lstRemovedHandles.Add(sOtherTypicalHandle);
                    }
                }

                foreach (string sHandleRemove in lstRemovedHandles)
                {
                    dicTypicals.Remove(sHandleRemove);
                }

                TypicalList.Add(objListItem);
            }

            // Selects the first group. TypicalsList_SelectionChanged reads the selection to set
            // _objCurrentTypical and TypicalItems.
            lvTypicals.SelectedIndex = 0;
        }

        /// <summary>
        /// Compares two typicals as multisets of products, each keyed by author, library and part
        /// number, ignoring case. Both projects are counted into dictionaries and the counts are
        /// then compared both ways. For example, main {K1×2, K2×1} against other {K1×2, K2×1} is
        /// true. Against {K1×2} it is false, because K2 is missing. Against {K1×2, K2×1, K3×1} it
        /// is false, because K3 is left over. Two empty projects compare as the same.
        /// </summary>
        private bool IsSameTypical(ModelProjectTypical objMainTypical, ModelProjectTypical objCompareTypical)
        {
            Dictionary<string, int> dicItems = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            Dictionary<string, int> dicOtherTypical = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);

            foreach (PELRIMEXProduct objItem in objMainTypical.Project.Products)
            {
                // The three numbers are joined with no separator to form the count key.
                string sKey = string.Format("{0}{1}{2}", objItem.AuthorNumber, objItem.LibraryNumber, objItem.ProductPartNumber);
                if (dicItems.ContainsKey(sKey) == true)
                {
                    ++dicItems[sKey];
                }
                else
                {
                    dicItems.Add(sKey, 1);
                }
            }

            foreach (PELRIMEXProduct objItem in objCompareTypical.Project.Products)
            {
                string sKey = string.Format("{0}{1}{2}", objItem.AuthorNumber, objItem.LibraryNumber, objItem.ProductPartNumber);
                if (dicOtherTypical.ContainsKey(sKey) == true)
                {
                    ++dicOtherTypical[sKey];
                }
                else
                {
                    dicOtherTypical.Add(sKey, 1);
                }
            }

            // Keys that match in both count and quantity are collected so they can be cleared from
            // the other dictionary afterwards; any key still left there exists only in the
            // compared typical.
            List<string> lstRemoveKeys = new List<string>();
            foreach (string sKey in dicItems.Keys)
            {
                if (!dicOtherTypical.ContainsKey(sKey))
                {
                    // Something is missing in the other option, they must not be the same.
                    return false;
                }

                if (dicItems[sKey] != dicOtherTypical[sKey])
                {
                    // Quantity was not the same, they must not be the same;
                    return false;
                }
                else
                {
                    lstRemoveKeys.Add(sKey);
                }
            }

            // Remove all items that were the same from the other dictionary.
            foreach (string sKey in lstRemoveKeys)
            {
                dicOtherTypical.Remove(sKey);
            }

            if (dicOtherTypical.Count > 0)
            {
                // Something was missed in the original typical.
                return false;
            }

            // It must be the same
            return true;
        }

        /// <summary>
        /// Erases the selected rows from every typical in the current group and from the displayed
        /// list, after a Yes/No confirmation that defaults to No.
        /// </summary>
        private void DoErase()
        {
            if (CheckSelection() == false)
            {
                // Return if there is nothing selected.
                return;
            }

            MessageBoxResult eResult = MessageBox.Show(CONST_S_CONFIRM_ERASE, CONST_S_CONFIRM_ERASE_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

            if (eResult != MessageBoxResult.Yes)
            {
                // Return if the use says no, or whatever but yes.
                return;
            }

            // We know that the user wants to remove whatever is selected, if any.
            PELRIMEXProduct[] arProducts = GetSelectedItems();
            // Works on an array copy, because removing from TypicalItems changes
            // lvTypicalItems.SelectedItems while it is being walked.
            foreach (PELRIMEXProduct objProduct in arProducts)
            {
                // The group removes by part, author and library number, not by reference, so the
                // displayed object still finds the matching instance in each typical's project.
                _objCurrentTypical.Remove(objProduct);
                TypicalItems.Remove(objProduct);
            }
        }

        /// <summary>
        /// Returns true at once when rows are selected. Otherwise it asks whether to select all; on
        /// Yes it selects every row and returns true only if the list was not empty.
        /// </summary>
        private bool CheckSelection()
        {
            if (lvTypicalItems.SelectedItems.Count > 0)
            {
                return true;
            }

            MessageBoxResult eResult = MessageBox.Show(CONST_S_NO_SELECTION, CONST_S_NO_SELECTION_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (eResult != MessageBoxResult.Yes)
            {
                return false;
            }

            lvTypicalItems.SelectAll();
            return lvTypicalItems.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Copies the current selection into an array so that callers can change the list while
        /// iterating.
        /// </summary>
        private PELRIMEXProduct[] GetSelectedItems()
        {
            List<PELRIMEXProduct> lstSelected = new List<PELRIMEXProduct>();

            foreach (PELRIMEXProduct objProduct in lvTypicalItems.SelectedItems)
            {
                lstSelected.Add(objProduct);
            }
            
            return lstSelected.ToArray();
        }

        /// <summary>
        /// Ignores empty or whitespace-only text, and ignores requests while a search is already
        /// running. The term is kept in _sSearchTerm because the completion handler passes it to
        /// the full insert dialog. Results arrive later through
        /// ServiceSearch_OnSearchOfflineCompleted.
        /// </summary>
        private void DoSearch()
        {
            if (string.IsNullOrEmpty(txtSearch.Text) == true
                || txtSearch.Text.Trim().Length == 0
                || IsSearching == true)
            {
                return;
            }

            IsSearching = true;
            _sSearchTerm = txtSearch.Text;
            ViewModelLocation objLocation = new ViewModelLocation(ServiceCache.MainLocation.Location);
            ServiceSearch.SearchStandAlone(objLocation, _sSearchTerm, MetroDataManager.Current.DisplayType);
        }

        /// <summary>
        /// Clears the searching flag first, then stops the offline search.
        /// </summary>
        private void CancelSearch()
        {
            IsSearching = false;
            ServiceSearch.StopSearchOffline();
        }

        #endregion

        #region Handler Listeners

        /// <summary>
        /// Exactly one offline result is added directly. Zero or several results open the full
        /// insert-product dialog with the same term, and its choice is added unless that dialog
        /// returns false.
        /// </summary>
        private void ServiceSearch_OnSearchOfflineCompleted(object sender, EventArgs e)
        {
            IsSearching = false;
            if (ServiceSearch.SearchResultsOffline.Count == 1)
            {
                DoAddToTypical(ServiceSearch.SearchResultsOffline[0]);
            }
            else
            {
                // Detached while the insert dialog runs, so that any completion event raised
                // meanwhile does not re-enter this handler. The finally re-attaches it even when
                // the dialog is cancelled or throws.
                ServiceSearch.OnSearchOfflineCompleted -= new EventHandler(ServiceSearch_OnSearchOfflineCompleted);

                try
                {
                    AModelProductGraphic objProduct;
                    if (WindowController.RunFullInsertProduct(_iParentHwnd, _sSearchTerm, out objProduct) == false)
                    {
                        return;
                    }

                    DoAddToTypical(objProduct);
                }
                finally
                {
                    ServiceSearch.OnSearchOfflineCompleted += new EventHandler(ServiceSearch_OnSearchOfflineCompleted);
                }
            }
        }
        
        /// <summary>
        /// A single product is turned into one new PELRIMEXProduct. Any other result is treated as
        /// a typical, and each of its items is cloned and added separately, so the source typical
        /// is not changed.
        /// </summary>
        private void DoAddToTypical(ModelOfflineProductGraphic objSelectedProduct)
        {
            if (objSelectedProduct.IsProduct == true)
            {
                PELRIMEXProduct objItem = new PELRIMEXProduct(objSelectedProduct.PartNumber, objSelectedProduct.PartNumber, objSelectedProduct.Library.Number, objSelectedProduct.Author.Number);
                objItem.Description = objSelectedProduct.Description;

                DoAddToTypical(objItem);
            }
            else
            {
                foreach (PELRIMEXProduct objItem in objSelectedProduct.Typical.Items)
                {
                    PELRIMEXProduct objClone = PELRIMEXProduct.Clone(objItem);
                    DoAddToTypical(objClone);
                }
            }
        }
        
        private void DoAddToTypical(AModelProductGraphic objSelectedProduct)
        {
            PELRIMEXProduct objItem = new PELRIMEXProduct(objSelectedProduct.PartNumber, objSelectedProduct.PartNumber, objSelectedProduct.Library.Number, objSelectedProduct.Author.Number);
            objItem.Description = objSelectedProduct.Description;

            DoAddToTypical(objItem);
        }

        /// <summary>
        /// Every product added ends up here. It fills library data, adds the product to each
        /// typical in the current group (each receives its own clone), shows the product in
        /// TypicalItems and clears the search box.
        /// </summary>
        private void DoAddToTypical(PELRIMEXProduct objProduct)
        {
            ServiceCache.FillAuthorLibraryData(objProduct);
            _objCurrentTypical.Add(objProduct);
            TypicalItems.Add(objProduct);
            txtSearch.Text = string.Empty;
        }

        /// <summary>
        /// Erase and add have already changed the projects by this point; OK and Cancel only set
        /// the dialog result that the caller reads.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Runs when the group selection changes. With no group selected, it returns early and
        /// leaves the previous TypicalItems in place. Otherwise the shown items come from the main
        /// typical only; the other typicals in the group hold matching products.
        /// </summary>
        private void TypicalsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _objCurrentTypical = lvTypicals.SelectedValue as EditTypicalListItem;
            if (_objCurrentTypical == null)
            {
                return;
            }

            _iLastIndexSelected = lvTypicals.SelectedIndex;
            TypicalItems = new ObservableCollection<PELRIMEXProduct>(_objCurrentTypical.MainTypical.Project.GetProducts());
        }

        private void btnErase_Click(object sender, RoutedEventArgs e)
        {
            DoErase();
        }

        private void txtSearch_SearchRequested(object sender, SearchFieldControl.SearchRequestedRoutedEventArgs e)
        {
            DoSearch();
        }

        private void txtSearch_SearchCancelled(object sender, RoutedEventArgs e)
        {
            CancelSearch();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each setter raises PropertyChanged so that bindings pick up a replaced collection, not
        /// just changes inside it.
        /// </summary>
        public ObservableCollection<EditTypicalListItem> TypicalList
        {
            get
            {
                return _lstTypicalList;
            }

            set
            {
                _lstTypicalList = value;
                FirePropertyChanged("TypicalList");
            }
        }

        public ObservableCollection<PELRIMEXProduct> TypicalItems
        {
            get
            {
                return _lstCurrentProducts;
            }

            set
            {
                _lstCurrentProducts = value;
                FirePropertyChanged("TypicalItems");
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return _bIsSearching;
            }

            set
            {
                if (_bIsSearching == value)
                {
                    return;
                }

                _bIsSearching = value;
                FirePropertyChanged("IsSearching");
            }
        }

        #endregion

        #region Fields

        private const string CONST_S_CONFIRM_ERASE = "Are you sure you want to erase the selected items?";
        private const string CONST_S_CONFIRM_ERASE_TITLE = "Erase Items";
        private const string CONST_S_NO_SELECTION = "There are no items selected. Would you like to select all items?";
        private const string CONST_S_NO_SELECTION_TITLE = "Nothing Selected";

        /// <summary>
        /// The typicals passed in, which are edited in place through the groups built from them.
        /// </summary>
        private List<ModelProjectTypical> _lstSourceTypicals;
        private ObservableCollection<EditTypicalListItem> _lstTypicalList;
        /// <summary>
        /// Group currently selected in lvTypicals; null until a selection is made.
        /// </summary>
        private EditTypicalListItem _objCurrentTypical;
        private ObservableCollection<PELRIMEXProduct> _lstCurrentProducts;
        /// <summary>
        /// Last term sent to the offline search, reused if the full insert dialog opens.
        /// </summary>
        private string _sSearchTerm;
        private bool _bIsSearching;

        private IntPtr _iParentHwnd;
        private int _iLastIndexSelected;

        #endregion

        #region Subclasses

        /// <summary>
        /// One group of identical typicals. The list is never empty, because the constructor adds
        /// the main typical at index 0, and Name and MainTypical read from that index. Quantity is
        /// the number of typicals in the group.
        /// </summary>
        public class EditTypicalListItem
        {
            private List<ModelProjectTypical> _lstTypicals;

            public EditTypicalListItem(ModelProjectTypical objMainTypical)
            {
                _lstTypicals = new List<ModelProjectTypical>();
                _lstTypicals.Add(objMainTypical);
            }

            public void Add(ModelProjectTypical objTypical)
            {
                _lstTypicals.Add(objTypical);
            }

            /// <summary>
            /// Adds a separate clone of the product to each typical in the group, so no two
            /// projects share one instance. The clone takes the transform of the part whose Handle
            /// matches the project's MainPartNumberHandle, ignoring case. Failing that, it takes
            /// the transform of the first product. An empty project leaves the clone's own
            /// transform unchanged.
            /// </summary>
            public void Add(PELRIMEXProduct objProduct)
            {
                foreach (ModelProjectTypical objTypical in _lstTypicals)
                {
                    PELRIMEXProduct objItem = PELRIMEXProduct.Clone(objProduct);
                    // Matches the transform 

                    PELRIMEXProduct objMainPart = objTypical.Project.Products.Where(objSubProduct => objSubProduct.Handle.Equals(objTypical.Project.MainPartNumberHandle, StringComparison.CurrentCultureIgnoreCase) == true).FirstOrDefault();
                    if (objMainPart != null)
                    {
                        objItem.Transform = objMainPart.Transform;
                    }
                    else if (objTypical.Project.Products.Count > 0)
                    {
                        // Add it at the first project's transform location if there was no main part.
                        objMainPart = objTypical.Project.Products.First();
                        objItem.Transform = objMainPart.Transform;
                    }

                    objTypical.Project.AddProduct(objItem);
                }
            }

            /// <summary>
            /// We need to remove every instance.
            /// </summary>
            /// <param name="objProduct"></param>
            public void Remove(PELRIMEXProduct objProduct)
            {
                // In each typical, removes only the first product whose part, author and library
                // numbers match, ignoring case, so one call takes out at most one instance per
                // typical. Typicals with no match are skipped.
                foreach (ModelProjectTypical objTypical in _lstTypicals)
                {
                    PELRIMEXProduct objPELRIMEXPart = null;
                    foreach (PELRIMEXProduct objPELRIMEXInstance in objTypical.Project.Products)
                    {
                        if (objPELRIMEXInstance.ProductPartNumber.Equals(objProduct.ProductPartNumber, StringComparison.CurrentCultureIgnoreCase) == true
                            && objPELRIMEXInstance.AuthorNumber.Equals(objProduct.AuthorNumber, StringComparison.CurrentCultureIgnoreCase) == true
                            && objPELRIMEXInstance.LibraryNumber.Equals(objProduct.LibraryNumber, StringComparison.CurrentCultureIgnoreCase) == true)
                        {
                            objPELRIMEXPart = objPELRIMEXInstance;
                            break;
                        }
                    }

                    if (objPELRIMEXPart != null)
                    {
                        objTypical.Project.RemoveProduct(objPELRIMEXPart);
                    }
                }
            }

            public string Name
            {
                get
                {
                    return _lstTypicals[0].Name;
                }
            }

            public int Quantity
            {
                get
                {
                    return _lstTypicals.Count;
                }
            }

            public ModelProjectTypical MainTypical
            {
                get
                {
                    return _lstTypicals[0];
                }
            }

            public List<ModelProjectTypical> Typicals
            {
                get
                {
                    return _lstTypicals;
                }
            }
        }
        #endregion
        #region INotfiy
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies nothing and checks for null, so raising with no subscribers does nothing.
        /// </summary>
        protected void FirePropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion
    }
}
