/*
 * A WPF dialog that lists a project's products in a list view, lets the user narrow the list by
 * search terms and select rows, and passes the selection to host code through events for finishes,
 * highlight, erase, export, go-box, BOM, replace and group. Each action first returns if no
 * handler is subscribed, then calls CheckSelection, then hands the handler either the selected
 * products or a cloned project that holds only them. When erase, replace, finishes or group
 * succeed, the window updates the main project, the search project if one is set, and the
 * displayed collection itself. The action buttons' visibility comes from the controller given at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using System.ComponentModel;
using System.Collections.ObjectModel;

using PELRIMEX.IO.File.Data;

using System.Windows.Interop;

using PELRIMEX.Warehouse.Core;

using PELRIMEX.Core.FinishedProduct;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.Interface.UI
{
    /// <summary>
    /// Interaction logic for WindowProjectItemFinder.xaml
    /// </summary>
    public partial class WindowProjectItemFinder : Window, INotifyPropertyChanged
    {
        ////Localized constants
        private const string CONST_S_PRODUCT_NOT_FOUND_MESSAGE = "Your search did not match any items. Make sure all words are spelled correctly or try different keywords.";
        private const string CONST_S_PRODUCT_NOT_FOUND_CAPTION = "Search result";
        /// <summary>
        /// Shown by DoErase before the handler is called; the dialog's default answer is No.
        /// </summary>
        private const string CONST_S_CONFIRM_ERASE = "Are you sure you want to erase the selected items?";
        private const string CONST_S_CONFIRM_ERASE_TITLE = "Erase Items";
        private const string CONST_S_NO_SELECTION = "There are no items selected. Would you like to select all items?";
        private const string CONST_S_NO_SELECTION_TITLE = "Nothing Selected";
        private const string CONST_S_REPLACE_FAILED = "The system was not able to replace one or more items, and cancelled the whole operation. Please try again.";
        private const string CONST_S_REPLACE_FAILED_TITLE = "Replace Failed";
        private const string CONST_S_ERASE_FAILED = "The system was not able to erase one or more items, and cancelled the whole operation. Please try again.";
        private const string CONST_S_ERASE_FAILED_TITLE = "Erase Failed";

        #region Events & Delegates

        /// <summary>
        /// The handler gets the finished-product list by ref and may replace it; returning true
        /// makes DoFinishes copy option data from that list back onto matching products.
        /// </summary>
        public delegate bool FinishesStarting(IntPtr iParentHwnd, PELRIMEXProject objSelectionProject, ref List<ModelFinishedProduct> lstFinishedProducts);
        /// <summary>
        /// On true, DoExport writes the selection project, not the returned one, to the Filename of
        /// the project returned here.
        /// </summary>
        public delegate bool ExportStarting(IntPtr iParentHwnd, PELRIMEXProject objProjectToExport, out PELRIMEXProject objProjectExported);
        /// <summary>
        /// DoOpenGoBox calls this but ignores the returned documents.
        /// </summary>
        public delegate Document[] GoBoxStarting(IntPtr iParentHwnd, PELRIMEXProject objProject);
        public delegate void HighlightStarting(IntPtr iParentHwnd, PELRIMEXProduct[] arrProductsToHighlight);
        /// <summary>
        /// Returning true makes the window remove the products from its own lists; false shows the
        /// erase failure message and leaves them in place.
        /// </summary>
        public delegate bool EraseStarting(IntPtr iParentHwnd, PELRIMEXProduct[] arrProductsToErase);
        public delegate bool BOMStarting(IntPtr iParentHwnd, PELRIMEXProject objSelectionProject);
        /// <summary>
        /// The product returned through the out parameter is the template that each selected
        /// product is cloned from.
        /// </summary>
        public delegate bool ReplaceStarting(IntPtr iParentHwnd, out PELRIMEXProduct objReplaceWithProduct, PELRIMEXProduct[] arrProductsToReplace);
        public delegate void FinishesChanged(List<ModelFinishedProduct> lstFinishedProducts);
        /// <summary>
        /// Receives a clone of the project whose product list holds only the regrouped products.
        /// </summary>
        public delegate void GroupChanged(PELRIMEXProject objProject);

        public event FinishesStarting OnFinishesClicked;
        public event ExportStarting OnExportClicked;
        public event GoBoxStarting OnGoBoxClicked;
        public event HighlightStarting OnHighlightClicked;
        public event EraseStarting OnEraseClicked;
        public event BOMStarting OnBOMClicked;
        public event ReplaceStarting OnReplaceClicked;
        public event FinishesChanged OnFinishesChanged;
        public event GroupChanged OnGroupChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by the CurrentProducts setter so bindings pick up a newly assigned collection;
        /// with no subscriber nothing is raised.
        /// </summary>
        protected void FirePropertyChanged(String sPropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion

        #region Private Variables

        /// <summary>
        /// The project given at construction; actions change its product list in place, and the
        /// Project property returns it.
        /// </summary>
        private PELRIMEXProject _objPELRIMEXProject = null;
        /// <summary>
        /// Assigned by DoSearch, even when nothing matches, and set back to null when the search is
        /// cancelled; while non-null, erase, replace and finishes also update it.
        /// </summary>
        private PELRIMEXProject _objPELRIMEXProjectSearch = null;
        /// <summary>
        /// Backing field of CurrentProducts, the collection shown in the list view.
        /// </summary>
        private ObservableCollection<PELRIMEXProduct> _lstCurrentProducts = null;
        /// <summary>
        /// Owner handle given at construction and passed to every event handler except
        /// OnReplaceClicked.
        /// </summary>
        private IntPtr _iParentHandle = IntPtr.Zero;
        /// <summary>
        /// This window's handle as read in Initialize; only DoReplaceItems passes it on.
        /// </summary>
        private IntPtr _iHandle = IntPtr.Zero;

        #endregion

        /// <summary>
        /// Constructors a new project item finder window using the default UI controller.
        /// </summary>
        public WindowProjectItemFinder(PELRIMEXProject objPELRIMEXProject, IntPtr iOwner)
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);

            this.InitializeComponent();

            // The default controller decides which action buttons are visible.
            this.Initialize(objPELRIMEXProject, iOwner, new DefaultItemFinderController());
        }

        /// <summary>
        /// Constructors a new project item finder window using a custom UI controller.
        /// </summary>
        public WindowProjectItemFinder(PELRIMEXProject objPELRIMEXProject, IntPtr iOwner, IProjectItemFinderController objUIController)
        {
            DialogAutoPositioner.AttachPositionerToWindow(this);

            this.InitializeComponent();

            this.Initialize(objPELRIMEXProject, iOwner, objUIController);
        }

        /// <summary>
        /// Project and handle are stored first because FillAuthorLibraryData and
        /// FillPELRIMEXProducts both read them through the Project property.
        /// </summary>
        private void Initialize(PELRIMEXProject objPELRIMEXProject, IntPtr iParentHandle, IProjectItemFinderController objUIController)
        {
            _objPELRIMEXProject = objPELRIMEXProject;
            _iParentHandle = iParentHandle;
            _iHandle = new WindowInteropHelper(this).Handle;

            this.FillButtonVisibility(objUIController);
            this.FillAuthorLibraryData();

            this.FillPELRIMEXProducts(this.Project.GetProducts());
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Show the whole project when the user cancels the search.
        /// </summary>
        public void txtSearch_SearchCancelled(object sender, RoutedEventArgs e)
        {
            // With the search project cleared, later actions update only the main project, and the
            // full product list is shown again.
            _objPELRIMEXProjectSearch = null;
            this.FillPELRIMEXProducts(this.Project.GetProducts());
        }

        public void txtSearch_SearchRequested(object sender, SearchFieldControl.SearchRequestedRoutedEventArgs e)
        {
            this.DoSearch();
        }

        private void btnAll_Click(object sender, RoutedEventArgs e)
        {
            this.DoSelectAllItems();
        }

        private void btnNone_Click(object sender, RoutedEventArgs e)
        {
            this.DoDeselectAllItems();
        }

        private void btnInverse_Click(object sender, RoutedEventArgs e)
        {
            this.DoSelectInverseItems();
        }

        private void btnFinishes_Click(object sender, RoutedEventArgs e)
        {
            this.DoFinishes();
        }

        private void btnHighlight_Click(object sender, RoutedEventArgs e)
        {
            this.DoHighlight();
        }

        private void btnErase_Click(object sender, RoutedEventArgs e)
        {
            this.DoErase();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            this.DoExport();
        }

        private void btnGoBox_Click(object sender, RoutedEventArgs e)
        {
            this.DoOpenGoBox();
        }

        private void btnBOM_Click(object sender, RoutedEventArgs e)
        {
            this.DoOpenBOM();
        }

        private void btnReplace_Click(object sender, RoutedEventArgs e)
        {
            this.DoReplaceItems();
        }

        private void btnGroup_Click(object sender, RoutedEventArgs e)
        {
            this.DoChangeGroup();
        }

        #region Initializers
        
        /// <summary>
        /// Each action button gets the visibility its controller method returns.
        /// </summary>
        private void FillButtonVisibility(IProjectItemFinderController objUIController)
        {
            this.btnFinishes.Visibility = objUIController.ButtonFinishesVibility();
            this.btnHighlight.Visibility = objUIController.ButtonHighlightVibility();
            this.btnErase.Visibility = objUIController.ButtonEraseVibility();
            this.btnExport.Visibility = objUIController.ButtonExportVibility();
            this.btnGoBox.Visibility = objUIController.ButtonGoBoxVibility();
            this.btnBOM.Visibility = objUIController.ButtonBOMVibility();
            this.btnReplace.Visibility = objUIController.ButtonReplaceVibility();
            this.btnGroup.Visibility = objUIController.ButtonGroupVibility();
        }

        private void FillAuthorLibraryData()
        {
            ServiceCache.FillAuthorLibraryData(Project);
        }

        private void FillPELRIMEXProducts(PELRIMEXProduct[] arrProducts)
        {
            // The list shows the given products followed by each one's sub-products, so sub-items
            // appear as their own rows and can be selected on their own. Sub-products are added
            // only one level deep, and one already listed is not added again.
            List<PELRIMEXProduct> lstAllProducts = new List<PELRIMEXProduct>(arrProducts);

            // Except compares against the list as it grows, so a sub-product shared by two parents
            // is added once; e.g. A with subs X,Y and B with sub Y gives A,B,X,Y.
            arrProducts.ToList().ForEach(delegate(PELRIMEXProduct objProduct)
            {
                //Take care of sub products.
                lstAllProducts.AddRange(objProduct.GetSubProducts().Except(lstAllProducts));
            });

            // Assigning through the property raises PropertyChanged, so the bound list shows the
            // new collection.
            this.CurrentProducts = new ObservableCollection<PELRIMEXProduct>(lstAllProducts);
        }

        #endregion

        #region Core Functions

        /// <summary>
        /// Cloning keeps the project's own data while the product list is cleared and refilled with
        /// only the selected rows; the main project is not changed.
        /// </summary>
        private PELRIMEXProject GetProjectWithItemsSelected()
        {
            PELRIMEXProject objPELRIMEXProject = PELRIMEXProject.Clone(Project);
            objPELRIMEXProject.Products.Clear();

            foreach (PELRIMEXProduct objProduct in this.GetSelectedItems())
            {
                objPELRIMEXProject.AddProduct(objProduct);
            }
            return objPELRIMEXProject;
        }

        /// <summary>
        /// Copies the selection into a new array, so later changes to the selection do not alter
        /// what callers received.
        /// </summary>
        private PELRIMEXProduct[] GetSelectedItems()
        {
            List<PELRIMEXProduct> lstProductsSelected = new List<PELRIMEXProduct>();

            foreach (PELRIMEXProduct objProduct in lvProducts.SelectedItems)
            {
                lstProductsSelected.Add(objProduct);
            }

            return lstProductsSelected.ToArray();
        }

        /// <summary>
        /// Returns true at once when any row is selected; otherwise it asks, and on Yes selects all
        /// rows and returns true only if the list has any rows, so an empty list gives false.
        /// </summary>
        private bool CheckSelection()
        {
            if (lvProducts.SelectedItems.Count > 0) { return true; }

            if (MessageBox.Show(CONST_S_NO_SELECTION, CONST_S_NO_SELECTION_TITLE
                , MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) { return false; }
            this.DoSelectAllItems();

            return (lvProducts.SelectedItems.Count > 0);
        }

        private void DoSelectAllItems()
        {
            lvProducts.SelectAll();
        }

        private void DoDeselectAllItems()
        {
            lvProducts.SelectedItems.Clear();
        }

        /// <summary>
        /// Toggles each row: with rows A,B,C and only B selected, A and C end up selected.
        /// </summary>
        private void DoSelectInverseItems()
        {
            foreach (PELRIMEXProduct objProduct in lvProducts.Items)
            {
                if (this.lvProducts.SelectedItems.Contains(objProduct))
                {
                    this.lvProducts.SelectedItems.Remove(objProduct);
                }
                else
                {
                    this.lvProducts.SelectedItems.Add(objProduct);
                }
            }
        }

        /// <summary>
        /// Builds finished-product models from the selected products, lets the handler edit them,
        /// and on success writes the chosen options back onto the matching products.
        /// </summary>
        private void DoFinishes()
        {
            if (OnFinishesClicked == null) { return; }
            if (!this.CheckSelection()) { return; }

            // The marquee stays up while the models are built and is hidden before the handler is
            // called.
            MarqueeWindow.ShowIndeterminate();

            List<ModelFinishedProduct> lstFinishedProducts = new List<ModelFinishedProduct>();
            PELRIMEXProject objSelectionPELRIMEXProject = this.GetProjectWithItemsSelected();

            foreach (PELRIMEXProduct product in objSelectionPELRIMEXProject.Products)
            {
                try 
                {
                    // A product whose model throws NullReferenceException while being built is
                    // left out of the list, and the rest are still processed.
                    lstFinishedProducts.Add(new ModelFinishedProduct(
                        product.Handle, product.LibraryNumber, product.ProductPartNumber, product.OptionsNumber));

                }
                catch (NullReferenceException)
                { 
                    //Don't need to worry about this one, just product did not load.
                }
            }

            MarqueeWindow.HideIndeterminate();

            // The handler may replace the list through ref; the list it leaves behind drives the
            // updates below.
            if (OnFinishesClicked(this._iParentHandle, objSelectionPELRIMEXProject, ref lstFinishedProducts))
            {
                // A product matches a model when handle, part number, author number and library
                // number are all equal, ignoring case under the current culture.
                foreach (ModelFinishedProduct objFinishedProduct in lstFinishedProducts)
                {
                    //If filtered, need to update the search results (for Table view).
                    if (this._objPELRIMEXProjectSearch != null)
                    {
                        foreach (PELRIMEXProduct objProduct in this._objPELRIMEXProjectSearch.Products)
                        {
                            if (objFinishedProduct.Handle.Equals(objProduct.Handle, StringComparison.CurrentCultureIgnoreCase) &&
                                objFinishedProduct.Product.PartNumber.Equals(objProduct.ProductPartNumber, StringComparison.CurrentCultureIgnoreCase) &&
                                objFinishedProduct.ProductModel.Author.Number.Equals(objProduct.AuthorNumber, StringComparison.CurrentCultureIgnoreCase) &&
                                objFinishedProduct.ProductModel.Library.Number.Equals(objProduct.LibraryNumber, StringComparison.CurrentCultureIgnoreCase))
                            {
                                objProduct.OptionsDescription = objFinishedProduct.SelectedOptionsDisplayNumber;
                                objProduct.OptionsNumber = objFinishedProduct.GenerateStringIdentifier(false);
                            }
                        }
                    }

                    // The main project is updated whether or not a search is active; matching
                    // products get the display description and the identifier built with false.
                    foreach (PELRIMEXProduct objProduct in this.Project.Products)
                    {
                        if (objFinishedProduct.Handle.Equals(objProduct.Handle, StringComparison.CurrentCultureIgnoreCase) &&
                            objFinishedProduct.Product.PartNumber.Equals(objProduct.ProductPartNumber, StringComparison.CurrentCultureIgnoreCase) &&
                            objFinishedProduct.ProductModel.Author.Number.Equals(objProduct.AuthorNumber, StringComparison.CurrentCultureIgnoreCase) &&
                            objFinishedProduct.ProductModel.Library.Number.Equals(objProduct.LibraryNumber, StringComparison.CurrentCultureIgnoreCase))
                        {
                            objProduct.OptionsDescription = objFinishedProduct.SelectedOptionsDisplayNumber;
                            objProduct.OptionsNumber = objFinishedProduct.GenerateStringIdentifier(false);
                        }                        
                    }
                }
                // Raised only when the handler returned true, with the list as the handler left
                // it.
                if (OnFinishesChanged != null)
                {
                    OnFinishesChanged(lstFinishedProducts);
                }
            }
        }

        /// <summary>
        /// Passes the selected products to the handler and ignores its result.
        /// </summary>
        private void DoHighlight()
        {
            if (OnHighlightClicked == null) { return; }
            if (!this.CheckSelection()) { return; }

            OnHighlightClicked(this._iParentHandle, this.GetSelectedItems());
        }

        private void DoErase()
        {
            if (OnEraseClicked == null) { return; }
            if (!this.CheckSelection()) { return; }

            if (MessageBox.Show(CONST_S_CONFIRM_ERASE, CONST_S_CONFIRM_ERASE_TITLE,
                MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.No) != MessageBoxResult.Yes) { return; }

            PELRIMEXProduct[] arrProducts = this.GetSelectedItems();

            // On success each erased product is removed from the search project when one is set,
            // from the main project, and from the shown collection.
            if (OnEraseClicked(this._iParentHandle, arrProducts))
            {
                foreach (PELRIMEXProduct product in arrProducts)
                {
                    //If filtered, need to remove from there as well (for Table view).
                    if (this._objPELRIMEXProjectSearch != null)
                    {
                        this._objPELRIMEXProjectSearch.RemoveProduct(product);
                    }

                    this.Project.RemoveProduct(product);
                    this.CurrentProducts.Remove(product);
                }
            }
            else
            {
                MessageBox.Show(CONST_S_ERASE_FAILED, CONST_S_ERASE_FAILED_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// The handler gets a project holding only the selected products; on true that project is
        /// written to the file named by the project it returns.
        /// </summary>
        private void DoExport()
        {
            if (OnExportClicked == null) { return; }
            if (!this.CheckSelection()) { return; }

            PELRIMEXProject objProjectExported = null;
            PELRIMEXProject objProject = this.GetProjectWithItemsSelected();

            if (OnExportClicked(this._iParentHandle, objProject, out objProjectExported))
            {
                IO.File.Parser.PELRIMEXParser.Write(objProject, objProjectExported.Filename);
            }
        }

        /// <summary>
        /// Passes a project holding only the selected products; the returned documents are not
        /// used.
        /// </summary>
        private void DoOpenGoBox()
        {
            if (OnGoBoxClicked == null) { return; }
            if (!this.CheckSelection()) { return; }

            OnGoBoxClicked(this._iParentHandle, this.GetProjectWithItemsSelected());
        }

        /// <summary>
        /// Same pattern as go-box: the handler gets a project holding only the selected products,
        /// and its result is ignored.
        /// </summary>
        private void DoOpenBOM()
        {
            if (OnBOMClicked == null) { return; }
            if (!this.CheckSelection()) { return; }

            OnBOMClicked(this._iParentHandle, this.GetProjectWithItemsSelected());
        }

        /// <summary>
        /// On success every selected product is replaced by a clone of the returned product that
        /// keeps the original's Handle and GroupName.
        /// </summary>
        private void DoReplaceItems()
        {
            if (OnReplaceClicked == null) { return; }
            if (!this.CheckSelection()) { return; }

            PELRIMEXProduct objNewProduct = null;
            PELRIMEXProduct[] arrProductsToReplace = this.GetSelectedItems();

            if (OnReplaceClicked(this._iHandle, out objNewProduct, arrProductsToReplace))
            {
                foreach (PELRIMEXProduct objProductOriginal in arrProductsToReplace)
                {
                    PELRIMEXProduct objProductReplaced = PELRIMEXProduct.Clone(objNewProduct, objProductOriginal.Handle);
                    objProductReplaced.GroupName = objProductOriginal.GroupName;

                    //If filtered, need to remove from there as well (for Table view).
                    if (this._objPELRIMEXProjectSearch != null)
                    {
                        this._objPELRIMEXProjectSearch.RemoveProduct(objProductOriginal);
                        this._objPELRIMEXProjectSearch.AddProduct(objProductReplaced);
                    }

                    this.Project.RemoveProduct(objProductOriginal);
                    this.Project.AddProduct(objProductReplaced);
                    // The replacement is appended rather than put in the original's place: with
                    // rows A,B,C, replacing B gives A,C,B'.
                    this.CurrentProducts.Remove(objProductOriginal);
                    this.CurrentProducts.Add(objProductReplaced);
                }
            }
            else
            {
                MessageBox.Show(CONST_S_REPLACE_FAILED, CONST_S_REPLACE_FAILED_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Lets the user pick a group for the selected products, sets it on them, and passes the
        /// handler a project holding only those products.
        /// </summary>
        private void DoChangeGroup()
        {
            if (OnGroupChanged == null) { return; }
            if (!this.CheckSelection()) { return; }

            PELRIMEXProduct[] arrProducts = this.GetSelectedItems();
            if (arrProducts.Length == 0) { return; }

            PELRIMEXProject objModifiedProject = PELRIMEXProject.Clone(this.Project);
            objModifiedProject.ClearProducts();

            // Gathers the selected products' group names for the dialog; null, empty or
            // all-whitespace names are skipped, and a repeated name is added again.
            List<string> lstExistingGroupNames = new List<string>();
            foreach (PELRIMEXProduct product in arrProducts)
            {
                if (!String.IsNullOrEmpty(product.GroupName) && product.GroupName.Trim().Length > 0)
                {
                    lstExistingGroupNames.Add(product.GroupName);
                }
            }

            WindowGroup windowGroup = new WindowGroup(lstExistingGroupNames);
            // ShowDialog returns a nullable bool, so only an explicit true applies the group.
            if (windowGroup.ShowDialog() == true)
            {

                foreach (PELRIMEXProduct product in arrProducts)
                {
                    // The group name is set on the selected product objects themselves, so they
                    // already carry it when the handler is called.
                    product.GroupName = windowGroup.SelectedGroup;
                    objModifiedProject.AddProduct(product);
                }

                OnGroupChanged(objModifiedProject);
                // Products of the modified project that the main product list does not already
                // hold, by default equality, are appended straight to that list.
                this.Project.Products.AddRange(objModifiedProject.Products.Except(this.Project.Products).ToList());
            }
        }

        /// <summary>
        /// Filters the rows now shown, not the whole project, so a second search narrows the first;
        /// cancelling the search restores the full list.
        /// </summary>
        private void DoSearch()
        {
            Cursor = Cursors.Wait;
            try
            {
                _objPELRIMEXProjectSearch = PELRIMEXProject.Clone(this.Project);
                _objPELRIMEXProjectSearch.Products.Clear();

                // Terms are split on single spaces: "oak  door" gives an empty middle term, and an
                // empty term matches any product that has some non-empty attribute.
                string[] arrTerms = this.txtSearch.Text.Trim().Split(' ');
                foreach (PELRIMEXProduct objProduct in lvProducts.Items)
                {
                    if (this.ProductHasTerms(objProduct, arrTerms))
                    {
                        _objPELRIMEXProjectSearch.Products.Add(objProduct);
                    }
                }

                // When nothing matches, the shown list stays as it was while the search project
                // holds no products.
                if (_objPELRIMEXProjectSearch.Products.Count > 0)
                {
                    this.FillPELRIMEXProducts(_objPELRIMEXProjectSearch.GetProducts());
                }
                else
                {
                    MessageBox.Show(CONST_S_PRODUCT_NOT_FOUND_MESSAGE,
                        CONST_S_PRODUCT_NOT_FOUND_CAPTION,
                        MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            finally
            {
                // Runs even if the search throws, so the cursor never stays busy.
                Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Every term must match (AND), though each term may match a different attribute; "oak
        /// door" needs both "oak" and "door" somewhere in the product.
        /// </summary>
        private bool ProductHasTerms(PELRIMEXProduct objProduct, String[] arrTerms)
        {
            foreach (String sTerm in arrTerms)
            {
                if (!ProductHasTerm(objProduct, sTerm)) { return false; }
            }
            return true;
        }

        /// <summary>
        /// Attributes are tried in this order and the first one that contains the term ends the
        /// check.
        /// </summary>
        private bool ProductHasTerm(PELRIMEXProduct objProduct, String sTerm)
        {
            //Rule 1: Product PartNumber.
            if (AttributeContainTerm(objProduct.ProductPartNumber, sTerm)) { return true; }

            //Rule 2: Author Name.
            if (AttributeContainTerm(objProduct.Author.Name, sTerm)) { return true; }

            //Rule 3: Library name.
            if (AttributeContainTerm(objProduct.Library.Name, sTerm)) { return true; }

            //Rule 4: Group name.
            if (AttributeContainTerm(objProduct.GroupName, sTerm)) { return true; }

            //Rule 5: Description.
            if (AttributeContainTerm(objProduct.Description, sTerm)) { return true; }

            //Rule 6: Options number.
            if (AttributeContainTerm(objProduct.OptionsNumber, sTerm)) { return true; }

            //Rule 7: Options description
            if (AttributeContainTerm(objProduct.OptionsDescription, sTerm)) { return true; }

            return false;
        }

        /// <summary>
        /// Case-insensitive substring test: "Oak Panel" contains "PAN". A null or empty attribute
        /// never matches.
        /// </summary>
        private bool AttributeContainTerm(String sAttributeValue, String sTerm)
        {
            if (String.IsNullOrEmpty(sAttributeValue)) { return false; }
            return sAttributeValue.ToLowerInvariant().Contains(sTerm.ToLowerInvariant());
        }
        #endregion

        #region Private Properties

        /// <summary>
        /// Public despite its region name; setting it replaces the whole collection and notifies
        /// the list view.
        /// </summary>
        public ObservableCollection<PELRIMEXProduct> CurrentProducts
        {
            get { return _lstCurrentProducts; }
            set
            {
                _lstCurrentProducts = value;
                FirePropertyChanged("CurrentProducts");
            }
        }

        /// <summary>
        /// Read-only: the project reference set in Initialize never changes, only the products
        /// inside it.
        /// </summary>
        private PELRIMEXProject Project
        {
            get { return _objPELRIMEXProject; }
        }

        #endregion
    }
}
