/*
 * Lets the user pick groups of a project's products and send them to an external quoting program.
 * The constructor sorts products into group proxies, filling in missing library and author names
 * from the cache, and fills the schedule from the groups that are checked. Each group check or
 * uncheck rebuilds the schedule. Export replaces the base project's products with the scheduled
 * ones, writes the project to a temp .pelrimex file and starts the program with that file as an
 * argument. PELRIMEXScheduleItem and PELRIMEXGroupProxy are the row and group objects the two
 * lists bind to.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Parser;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.Interface.UI
{
    public partial class WindowQuickSchedule : Window
    {
        private const string DialogQuickSchedule_Author_NotFound = "- Not Found -";        
        private const string DialogQuickSchedule_Library_NotFound = "- Not Found -";
        private const string DialogQuickSchedule_UngroupedProductsName = "None";
        private const string FavoriteGroup_NewProjectItem_DefaultName = "Unnamed";

        #region Instance attributes

        private PELRIMEXProject _objBaseProject;
        private string _sProjectFileName;

        private ObservableCollection<PELRIMEXGroupProxy> _lstGroups;
        private ObservableCollection<PELRIMEXScheduleItem> _lstScheduleItems = new ObservableCollection<PELRIMEXScheduleItem>();
        /// <summary>
        /// True only when the caller enabled export and the executable path from the registry
        /// existed when the window was built.
        /// </summary>
        private bool _bIDQuoteAvailable;

        #endregion

        #region Constructors

        /// <summary>
        /// The fields are set before LoadGroupsData, which reads _objBaseProject, and
        /// LoadGroupsData runs before FillSchedule, which walks _lstGroups. Export is then enabled
        /// from _bIDQuoteAvailable alone; the item count is added to that check by later
        /// FillSchedule calls.
        /// </summary>
        public WindowQuickSchedule(PELRIMEXProject objBaseProject, string sProjectFileName, bool bEnableIDQuote)
        {
            _sProjectFileName = sProjectFileName;
            _objBaseProject = objBaseProject;

            InitializeComponent();

            LoadGroupsData();
            FillSchedule();

            lsvGroups.ItemsSource = _lstGroups;
            dgrScheduleProducts.ItemsSource = _lstScheduleItems;
            
            _bIDQuoteAvailable = bEnableIDQuote && System.IO.File.Exists(GetIDQuoteApplicationPath());
            btnExport.IsEnabled = _bIDQuoteAvailable;
        }

        #endregion

        #region Methods

        private void LoadGroupsData()
        {
            List<PELRIMEXProduct> lstProducts = _objBaseProject.GetProducts().ToList();
            string sAuthorName = DialogQuickSchedule_Author_NotFound;
            string sLibraryName = DialogQuickSchedule_Library_NotFound;

            // Case-insensitive keys, so "Doors" and "doors" share one proxy, named after the first
            // product seen.
            var dctGroups = new Dictionary<string, PELRIMEXGroupProxy>(StringComparer.InvariantCultureIgnoreCase);

            foreach (PELRIMEXProduct objItem in lstProducts)
            {
                // try to find and assign library name, if empty
                PELRIMEX.Core.Entities.ILIBRARY objLibrary = null;
                // A library name is filled only when it is empty: the cached name if the Id is
                // found, otherwise "- Not Found -".
                if (objItem.Library != null && string.IsNullOrEmpty(objItem.Library.Name))
                {
                    objLibrary = ServiceCache.SearchLibraryInAllLocations(objItem.Library.Id);
                    if (objLibrary != null)
                        objItem.Library.Name = objLibrary.Name;
                    else
                        objItem.Library.Name = sLibraryName;
                }

                // try to find and assign author name, if empty
                if ((objItem.Author != null) && (string.IsNullOrEmpty(objItem.Author.Name)) && (objLibrary != null))
                {
                    // This branch runs only when objLibrary was set above, that is, the library
                    // name was empty and the lookup succeeded. The fallback name is used only when
                    // that library has no author.
                    if (objLibrary != null && objLibrary.Author != null)
                        objItem.Author.Name = objLibrary.Author.Name;
                    else
                        objItem.Author.Name = sAuthorName;
                }

                // if the group name of this item is not empty.
                if (objItem.Group != null && !string.IsNullOrEmpty(objItem.Group.Name))
                {
                    // if does'nt exists, creates it
                    if (!dctGroups.ContainsKey(objItem.Group.Name))
                        dctGroups.Add(objItem.Group.Name, new PELRIMEXGroupProxy(objItem.Group));

                    // Each item keeps a reference to its own group proxy.
                    dctGroups[objItem.Group.Name].Items.Add(new PELRIMEXScheduleItem(dctGroups[objItem.Group.Name], objItem));
                }
                else
                {
                    // if does'nt exists, creates it
                    if (!dctGroups.ContainsKey(string.Empty))
                        dctGroups.Add(string.Empty, new PELRIMEXGroupProxy(DialogQuickSchedule_UngroupedProductsName));

                    // Products without a group name share the empty-string key and show as "None".
                    // Named groups need a non-empty name, so they never collide with this key.
                    dctGroups[string.Empty].Items.Add(new PELRIMEXScheduleItem(dctGroups[string.Empty], objItem));
                }
            }

            _lstGroups = new ObservableCollection<PELRIMEXGroupProxy>(dctGroups.Values);
        }

        private void FillSchedule()
        {
            // The schedule is rebuilt from scratch on every call instead of being patched.
            _lstScheduleItems.Clear();

            foreach (PELRIMEXGroupProxy objGroup in _lstGroups)
            {
                // Only groups whose IsChecked is true contribute; null (indeterminate) and false
                // are both skipped.
                if (objGroup.IsChecked.HasValue)
                {
                    // If it is checked, it should be considered. If not, we don't waste our time.
                    if (objGroup.IsChecked.Value == true)
                    {
                        foreach (PELRIMEXScheduleItem objItem in objGroup.Items)
                        {
                            _lstScheduleItems.Add(objItem);
                        }
                    }
                }
            }
            // Export needs both the program and at least one scheduled item.
            btnExport.IsEnabled = _bIDQuoteAvailable && (_lstScheduleItems.Count > 0);
        }

        #endregion

        #region Event handlers

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            string sIDQuoteApplicationPath = GetIDQuoteApplicationPath();
            if (sIDQuoteApplicationPath != null)
            {
                // The executable is checked again at click time; if it has gone, nothing is
                // written.
                if (!System.IO.File.Exists(sIDQuoteApplicationPath))
                    return;

                // This changes the base project itself before the temp file is written.
                PELRIMEXProject objProjectToExport = GenerateProject();
                string tempFilePath = GetTempPELRIMEXPath();
                PELRIMEXParser.Write(objProjectToExport, tempFilePath);

                SendToIDQuote(sIDQuoteApplicationPath, tempFilePath);
            }
        }

        /// <summary>
        /// Starts the program from its own folder and returns without waiting for it to exit.
        /// </summary>
        private void SendToIDQuote(string sIDQuotePath, string sPELRIMEXFilePath)
        {
            var objProcess = new System.Diagnostics.Process();
            objProcess.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(sIDQuotePath);
            objProcess.StartInfo.FileName = sIDQuotePath;
            // The path is quoted so that spaces in the temp folder survive as one argument, e.g.
            // -q:"C:\Temp\Kitchen.pelrimex".
            objProcess.StartInfo.Arguments = "-q:" + '\"' + sPELRIMEXFilePath + '\"';
            objProcess.Start();
        }

        private string GetTempPELRIMEXPath()
        {
            // The temp file takes the project's base name, so two exports of the same project
            // write to the same file. For "C:\p\Kitchen.xyz" it is "%TEMP%\Kitchen.pelrimex".
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(_sProjectFileName) + ".pelrimex");
        }
        
        private string GetIDQuoteApplicationPath()
        {
            return ServiceRegistryCommon.GetIDQuoteExecutablePath();
        }

        private PELRIMEXProject GenerateProject()
        {
            // Clears the products on the project passed to the constructor, then adds back only
            // the scheduled ones, in schedule order. The caller's project therefore loses any
            // unselected products.
            _objBaseProject.ClearProducts();

            for (int i = 0; i < _lstScheduleItems.Count; i++)
            {
                _objBaseProject.AddProduct(_lstScheduleItems[i].Product);
            }

            return _objBaseProject;
        }

        private void chkGroup_Checked(object sender, RoutedEventArgs e)
        {
            FillSchedule();
        }

        private void chkGroup_Unchecked(object sender, RoutedEventArgs e)
        {
            FillSchedule();
        }

        #endregion
    }

    /// <summary>
    /// One schedule row: its group proxy and its product, plus descriptions fixed when the row is
    /// created.
    /// </summary>
    public class PELRIMEXScheduleItem
    {
        private const string DialogQuickSchedule_EmptyOptionsDescriptionValue = "-";                
        
        private PELRIMEXGroupProxy _objGroup;
        private PELRIMEXProduct _objProduct;
        private string _sProductDescription = string.Empty;
        private string _sOptionsDescription = DialogQuickSchedule_EmptyOptionsDescriptionValue;

        public PELRIMEXScheduleItem(PELRIMEXGroupProxy objGroup, PELRIMEXProduct objProduct)
        {
            _objGroup = objGroup;
            _objProduct = objProduct;

            // Search for the model in the library.
            if (_objProduct == null || string.IsNullOrEmpty(_objProduct.Description))
            {
                // When the product has no description, it is looked up in the cache by LibraryId
                // and Id; if that fails, it stays empty.
                ModelProduct objModel = ServiceCache.SearchProduct(objProduct.LibraryId, objProduct.Id);
                if (objModel != null)
                    _sProductDescription = objModel.Description;
            }
            else
            {
                _sProductDescription = _objProduct.Description;
            }

            // Options fall back to "-" when the product gives none.
            if (!string.IsNullOrEmpty(objProduct.OptionsDescription))
                _sOptionsDescription = objProduct.OptionsDescription;
        }

        public PELRIMEXGroupProxy Group
        {
            get { return _objGroup; }
        }

        public PELRIMEXProduct Product
        {
            get { return _objProduct; }
        }

        public string ProductDescription
        {
            get { return _sProductDescription; }
        }

        public string OptionsDescription
        {
            get { return _sOptionsDescription; }
        }

    }

    /// <summary>
    /// Group row for the checkbox list. IsChecked starts true, so every group is in the schedule at
    /// first; its bool? type allows an indeterminate state, which FillSchedule treats as unchecked.
    /// </summary>
    public class PELRIMEXGroupProxy
    {
        #region Instance attributes

        private ObservableCollection<PELRIMEXScheduleItem> _lstItems = new ObservableCollection<PELRIMEXScheduleItem>();
        private string _sName = string.Empty;
        private bool? _bIsChecked = true;

        #endregion

        #region Constructors

        public PELRIMEXGroupProxy(PELRIMEXProjectGroup objOriginalGroup)
        {
            // Only the name is copied from the project group; LoadGroupsData fills Items.
            _sName = objOriginalGroup.Name;
        }

        public PELRIMEXGroupProxy(string sName)
        {
            _sName = sName;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _sName; }
            set { _sName = value; }
        }

        public bool? IsChecked
        {
            get { return _bIsChecked; }
            set { _bIsChecked = value; }
        }

        public ObservableCollection<PELRIMEXScheduleItem> Items
        {
            get { return _lstItems; }
        }
        #endregion
    }
}
