namespace PELRIMEX.Interface.UI {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Forms.Integration;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using PELRIMEX.Common.Interface;
    using PELRIMEX.Common.Interface.Models;
    using PELRIMEX.Common.Interface.Services;
    using PELRIMEX.Core.Entities;
    using PELRIMEX.Core.FinishedProduct;
    using PELRIMEX.Core.Services;
    using PELRIMEX.Core.Utils;
    using PELRIMEX.Core.DAO.XmlDAO;
    using PELRIMEX.Interface.Services;
    using PELRIMEX.Interface.UserControls;
    using Microsoft.Win32;
    using System.Text;

    /// <summary>
    /// The window that allows the user to select options from a set of products.
    /// </summary>
    public partial class WindowSelectOptions : Window, INotifyPropertyChanged {
        #region Attributes

        /// <summary>
        /// Pairs a group with the option chosen in it. It is stored in the breadcrumb text item's
        /// Tag so the item can be turned into a link later.
        /// </summary>
        private class ModelGroupOption {
            private IOPTION_GROUP _objGroup;
            private IOPTION _objOption;

            public ModelGroupOption(IOPTION_GROUP objGroup, IOPTION objOption) {
                this._objGroup = objGroup;
                this._objOption = objOption;
            }

            public IOPTION_GROUP Group {
                get {
                    return this._objGroup;
                }
            }

            public IOPTION Option {
                get {
                    return this._objOption;
                }
            }
        }

        /// <summary>
        /// One entry of the rules list: the shared positions and limitations of one option rule,
        /// and the products grouped under it.
        /// </summary>
        private class SelectionInfoAndProductPair : NotifyPropertyChangedBase {
            private const string CONST_S_ISALLFINISHES_SET = "IsAllFilled";

            private string _sTitle;
            private ObservableCollection<ModelOptionGroupPosition> _lstPositions;
            private IList<IOPTION_LIMITATION> _lstLimitations;
            private List<ModelFinishedProductGroup> _lstGroupedProducts;
            private int _iProductsCount;
            private bool _bIsSelected;
            private BackgroundWorker _objRenderWorker;
            private bool _bIsAllSet;

            /// <summary>
            /// Initializes a new instance of the <see cref="SelectionInfoAndProductPair"/> class.
            /// </summary>
            /// <param name="sTitle">the title of the group</param>
            /// <param name="lstPositions">the finished positions list</param>
            /// <param name="lstLimitations">the option limitations list</param>
            public SelectionInfoAndProductPair(string sTitle, ObservableCollection<ModelOptionGroupPosition> lstPositions, IList<IOPTION_LIMITATION> lstLimitations) {
                this._sTitle = sTitle;
                this._lstPositions = lstPositions;
                this._lstLimitations = lstLimitations;
                this._lstGroupedProducts = new List<ModelFinishedProductGroup>();
                this._iProductsCount = 0;
                // A rule with no positions has nothing left to choose, so its pair counts as
                // complete from the start.
                this._bIsAllSet = lstPositions.Count == 0;
            }

            /// <summary>
            /// Finalizes an instance of the <see cref="SelectionInfoAndProductPair"/> class.
            /// </summary>
            ~SelectionInfoAndProductPair() {
            }

            /// <summary>
            /// Gets the number of products in this instance.
            /// </summary>
            public int Count {
                get {
                    return this._iProductsCount;
                }
            }

            /// <summary>
            /// Gets the title of the group.
            /// </summary>
            public string Title {
                get {
                    return this._sTitle;
                }
            }

            /// <summary>
            /// Gets the list of products in this instance.
            /// </summary>
            public List<ModelFinishedProductGroup> FinishedProducts {
                get {
                    return this._lstGroupedProducts;
                }
            }

            /// <summary>
            /// Gets the list of position groups.
            /// </summary>
            public ObservableCollection<ModelOptionGroupPosition> Positions {
                get {
                    return this._lstPositions;
                }
            }

            /// <summary>
            /// Gets the list of option limitations of the rule.
            /// </summary>
            public IList<IOPTION_LIMITATION> Limitations {
                get {
                    return this._lstLimitations;
                }
            }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is selected.
            /// </summary>
            public bool IsSelected {
                get {
                    return this._bIsSelected;
                }
                set {
                    this._bIsSelected = value;
                    FirePropertyChanged("IsSelected");
                }
            }

            /// <summary>
            /// Gets a value indicating whether all options in all products of this instance are set.
            /// </summary>
            public bool IsAllSet {
                get {
                    return this._bIsAllSet;
                }
            }

            #region Methods

            /// <summary>
            /// Adds the product to this pair.
            /// </summary>
            /// <param name="objProduct">the product to add</param>
            public void AddProduct(ModelFinishedProduct objProduct) {
                string sKey = ModelFinishedProductGroup.GetKey(objProduct);
                // Products whose ModelFinishedProductGroup key matches (compared by exact
                // culture-invariant string) share one group. Count still increases per product, so
                // it counts products, not groups.
                var lstFound = this._lstGroupedProducts.Where(objItem => objItem.Key.Equals(sKey, StringComparison.InvariantCulture));
                if (lstFound.Count() == 0) {
                    ModelFinishedProductGroup objFinishedGroup = new ModelFinishedProductGroup(objProduct);
                    this._lstGroupedProducts.Add(objFinishedGroup);
                } else {
                    lstFound.First().AddProduct(objProduct);
                }

                this._iProductsCount++;
            }

            /// <summary>
            /// Resets the selected options of all products'first option group position on position <paramref name="iPositionIndex"/>.
            /// </summary>
            /// <param name="iPositionIndex">the index of the position</param>
            /// <param name="objSelectedOption">the new OPTION selected</param>
            public void SetFirstSelectedOption(int iPositionIndex, ModelSelectedOption objSelectedOption) {
                IEnumerable<ModelFinishedProductGroup> lstSelected = this._lstGroupedProducts.Where(objItem => objItem.IsSelected);
                // Only product groups selected in the products list take the new option. With none
                // selected, nothing changes and no render is scheduled.
                if (lstSelected.Count() == 0) {
                    return;
                }

                lstSelected.ToList().ForEach(objItem => {
                    objItem.SetFirstSelectedOption(iPositionIndex, objSelectedOption);
                });

                // Rendering is scheduled even when the option was cleared. The render step itself
                // picks only products that are selected and fully filled.
                CheckStartRender();

                // IsAllSet is recalculated only when an option was set. Clearing an option leaves
                // the flag as it was.
                if (objSelectedOption != null) {
                    CheckIsAllSet();
                }
            }

            /// <summary>
            /// Checks if All options in all products of this instance are set.
            /// </summary>
            private void CheckIsAllSet() {
                this._bIsAllSet = true;

                foreach (ModelFinishedProductGroup objFinishedGroup in this._lstGroupedProducts) {
                    if (!objFinishedGroup.IsAllFilled) {
                        this._bIsAllSet = false;
                        break;
                    }
                }

                FirePropertyChanged("IsAllSet");
            }

            /// <summary>
            /// Checks the start render.
            /// </summary>
            private void CheckStartRender() {
                if (!ServiceRegistryCommon.GetAutoStartRender()) {
                    return;
                }

                // Each new selection cancels a pending render and starts a fresh delayed one, so a
                // quick series of changes renders only once the user pauses. The cancelled worker
                // stays subscribed until its own completion handler runs.
                if (_objRenderWorker != null && _objRenderWorker.IsBusy) {
                    _objRenderWorker.CancelAsync();
                    _objRenderWorker = null;
                }

                _objRenderWorker = new BackgroundWorker();
                _objRenderWorker.WorkerSupportsCancellation = true;
                _objRenderWorker.DoWork += _objRenderWorker_DoWork;
                _objRenderWorker.RunWorkerCompleted += _objRenderWorker_RunWorkerCompleted;
                _objRenderWorker.RunWorkerAsync();
            }

            /// <summary>
            /// Does the work of the render thread.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
            private void _objRenderWorker_DoWork(object sender, DoWorkEventArgs e) {
                // The delay gives later selections time to cancel this render. Cancellation is
                // checked only after the sleep, so a cancelled worker still waits out the full
                // interval.
                System.Threading.Thread.Sleep(ServiceRegistryCommon.GetAutoRenderInterval());
                if ((sender as BackgroundWorker).CancellationPending) {
                    return;
                }

                IEnumerable<ModelFinishedProductGroup> lstTmp = this._lstGroupedProducts.Where(objItem => objItem.IsSelected);
                // This is a deferred query that is evaluated again in RunWorkerCompleted on the UI
                // thread. Selection and IsAllFilled are therefore read at completion time, not
                // when the delay ends.
                e.Result = lstTmp.Where(objItem => objItem.IsAllFilled);
            }

            /// <summary>
            /// Completes the render work and releases the listener.
            /// </summary>
            /// <param name="sender">The source of the event.</param>
            /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
            private void _objRenderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
                BackgroundWorker objWorker = sender as BackgroundWorker;
                objWorker.DoWork -= _objRenderWorker_DoWork;
                objWorker.RunWorkerCompleted -= _objRenderWorker_RunWorkerCompleted;
                // A worker cancelled by a newer selection renders nothing. Its handlers are
                // removed first in any case, so the discarded worker holds no reference back to
                // this pair.
                if (objWorker.CancellationPending || e.Result == null) {
                    return;
                }

                IEnumerable<ModelFinishedProductGroup> lstTmp = e.Result as IEnumerable<ModelFinishedProductGroup>;
                if (lstTmp.Count() > 0) {
                    lstTmp.ToList().ForEach(objItem => {
                        objItem.Render();
                    });
                }
            }

            #endregion Methods
        }

        /// <summary>
        /// Represents a manager for the OPTION LIMITATION cache.
        /// </summary>
        protected class OptionLimitationCacheManager {

            #region Constants

            private const int CONST_I_OPTION_LIMITATION_CACHE_MAX_ITEMS = 500;

            #endregion Constants

            #region Attributes

            /// <summary>
            /// The OPTION LIMITATIONS cache.
            /// </summary>
            private CacheManager<string, IList<IOPTION_LIMITATION>> _objOptionLimitationsCacheManager;

            #endregion Attributes

            #region Constructors

            /// <summary>
            /// Initializes a new instance of the <see cref="OptionLimitationCacheManager"/> class.
            /// </summary>
            internal OptionLimitationCacheManager(bool bCacheDisabled) {
                // Initialize caches
                this._objOptionLimitationsCacheManager = new CacheManager<string, IList<IOPTION_LIMITATION>>(CONST_I_OPTION_LIMITATION_CACHE_MAX_ITEMS);

                if (bCacheDisabled) {
                    this._objOptionLimitationsCacheManager.DisableCaching();
                }
            }

            #endregion Constructors

            #region Methods

            #region OPTION LIMITATION cache methods

            /// <summary>
            /// Searches the limitation cache for a specific rule.
            /// </summary>
            /// <param name="objRule">the Option Rule</param>
            /// <returns>true if the rule is on cache, false otherwise</returns>
            public bool ContainsOptionLimitationOnCache(IOPTION_RULE objRule) {
                return this._objOptionLimitationsCacheManager.Contains(objRule.Number);
            }

            /// <summary>
            /// Removes the option limitation from cache.
            /// </summary>
            /// <param name="objRule">the Option Rule</param>
            public void RemoveOptionLimitationFromCache(IOPTION_RULE objRule) {
                this._objOptionLimitationsCacheManager.Remove(objRule.Number);
            }

            /// <summary>
            /// Gets the option limitation from cache.
            /// </summary>
            /// <param name="objRule">the Option Rule</param>
            /// <returns>the Option Rule</returns>
            public IList<IOPTION_LIMITATION> GetOptionLimitationFromCache(IOPTION_RULE objRule) {
                return this._objOptionLimitationsCacheManager.GetItem(objRule.Number);
            }

            /// <summary>
            /// Updates the option limitation cache.
            /// </summary>
            /// <param name="objRule">the Option Rule</param>
            /// <param name="lstOptionLimitation">the list of limitations to update on cache</param>
            public void SetOptionLimitationCache(IOPTION_RULE objRule, IList<IOPTION_LIMITATION> lstOptionLimitation) {
                this._objOptionLimitationsCacheManager.Update(objRule.Number, lstOptionLimitation);
            }

            /// <summary>
            /// Disables the caches of this user control.
            /// </summary>
            public void DisableCaching() {
                this._objOptionLimitationsCacheManager.DisableCaching();
            }

            /// <summary>
            /// Enables the caches of this user control.
            /// </summary>
            public void EnableCaching() {
                this._objOptionLimitationsCacheManager.EnableCaching();
            }

            #endregion OPTION LIMITATION cache methods

            #endregion Methods
        }

        #endregion Attributes


        #region Constants

        private const string CONST_S_SAVEAS_FILTER = "PNG file (*.png)|*.png";
        private const string CONST_S_SAVEAS_TITLE = "Save image as...";
        private const string CONST_S_TOOLTIP_SELECTED_OPTION = "Selected option: {0} - {1}";

        #endregion Constants

        #region Attributes
        /// <summary>
        /// The original products list.
        /// </summary>
        private List<ModelFinishedProduct> _lstOriginalProducts;

        /// <summary>
        /// The products list.
        /// </summary>
        private List<ModelFinishedProduct> _lstProducts;

        /// <summary>
        /// The options selection list.
        /// </summary>
        private Dictionary<string, SelectionInfoAndProductPair> _lstOptionRules;

        /// <summary>
        /// The option limitation cache manager.
        /// </summary>
        private OptionLimitationCacheManager _objOptionLimitationCache;

        /// <summary>
        /// Informs if we need to show preview of images or just text.
        /// </summary>
        private bool _bShowItemsAsCards = true;

        /// <summary>
        /// Informs if the size resize have been initiated.
        /// </summary>
        private bool _bResizeInProcess;

        /// <summary>
        /// The initial size of the dialog, width component.
        /// </summary>
        private double _dInitSizeWidth;

        /// <summary>
        /// The initial size of the dialog, height component.
        /// </summary>
        private double _dInitSizeHeight;

        /// <summary>
        /// True if we are selecting an option.
        /// </summary>
        private bool _bSelecting;

        /// <summary>
        /// Informs if we have to show individually images or not
        /// </summary>
        private Visibility _objImagesVisibility;

        /// <summary>
        /// Informs if we have to show individually options or not
        /// </summary>
        private Visibility _objTextVisibility = Visibility.Collapsed;

        /// <summary>
        /// Handles the events raised when the user modifies a property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The current group controls list
        /// </summary>
        private List<OptionGroupControl> _lstOptionGroupControls = new List<OptionGroupControl>();

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowSelectOptions"/> class.
        /// </summary>
        /// <param name="lstProducts">list of products</param>
        public WindowSelectOptions(List<ModelFinishedProduct> lstProducts) {
            // Resizing to fit screen
            DialogAutoPositioner.AttachPositionerToWindow(this, ServiceMain.UserSettings, OnPositionLoading, OnPositionSaving);

            // The positioner is attached before InitializeComponent, while the loading handler
            // reads colOptionRules and rowProducts, so those fields must exist when it runs.
            InitializeComponent();

            this._lstOriginalProducts = lstProducts;
            this.ShowItemsAsCards = ServiceRegistry.GetOptionsShowAsCards();
            // Working copies are cloned from the originals. Until ApplyChanges runs, every edit
            // touches only the clones, so Cancel leaves the originals unchanged.
            this.InitializeAttributes();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Initializes the attributes of this instance.
        /// </summary>
        private void InitializeAttributes() {
            this._lstProducts = new List<ModelFinishedProduct>();
            foreach (ModelFinishedProduct objItem in this._lstOriginalProducts) {
                this._lstProducts.Add(objItem.Clone() as ModelFinishedProduct);
            }

            this._objOptionLimitationCache = new OptionLimitationCacheManager(false);

            this.CreateGroupingDictionaries();
        }

        /// <summary>
        /// Startups the interface.
        /// </summary>
        private void StartupInterface() {
            // The pairs are shown in dictionary order. Selecting the first one triggers
            // lstOptionRules_SelectionChanged, which loads its positions.
            this.lstOptionRules.ItemsSource = this._lstOptionRules.Values;
            if (this._lstOptionRules.Values.Count > 0) {
                this._lstOptionRules.Values.First().IsSelected = true;
                this.lstOptionRules.SelectedIndex = 0;

                // Auto render runs only once there is at least one rule to show.
                this.CheckAutoStartRender();
            }
        }

        /// <summary>
        /// Creates the grouping dictionaries.
        /// </summary>
        private void CreateGroupingDictionaries() {
            this._lstOptionRules = new Dictionary<string, SelectionInfoAndProductPair>(StringComparer.InvariantCultureIgnoreCase);

            string sValue = null;
            string sTitle = default(string);
            List<FinishedOptionGroupPosition> lstPositions;

            foreach (ModelFinishedProduct objFinishedProduct in this._lstProducts) {
                sValue = string.Empty;
                try {
                    // The grouping key is location number, library number, rule number and rule
                    // description. Products without a rule group by location and library only.
                    // Example: location 1, library 2, rule 3 "X" gives "1_2_3_X". Keys are
                    // compared ignoring case.
                    if (objFinishedProduct.Product.Rule != null)
                        sValue = string.Format("{0}_{1}_{2}_{3}",
                            objFinishedProduct.Product.Library.Location.Number,
                            objFinishedProduct.Product.Library.Number,
                            objFinishedProduct.Product.Rule.Number,
                            objFinishedProduct.Product.Rule.Description);
                    else
                        sValue = string.Format("{0}_{1}",
                            objFinishedProduct.Product.Library.Location.Number,
                            objFinishedProduct.Product.Library.Number);
                } catch (NullReferenceException) {
                    sValue = string.Format("{0}_{1}",
                            objFinishedProduct.Product.Library.Location.Number,
                            objFinishedProduct.Product.Library.Number);
                }

                if (this._lstOptionRules.ContainsKey(sValue)) {
                    this._lstOptionRules[sValue].AddProduct(objFinishedProduct);
                } else {
                    // Positions, title and limitations are loaded only from the first product that
                    // produces a key. Later products with the same key reuse them.
                    lstPositions = new List<FinishedOptionGroupPosition>();
                    FinishedItem.LoadRuleAndPositionInfo(objFinishedProduct, lstPositions, out sTitle);

                    SelectionInfoAndProductPair objNewPair = new SelectionInfoAndProductPair(sTitle,
                        new ObservableCollection<ModelOptionGroupPosition>(lstPositions.Cast<ModelOptionGroupPosition>()), this.GetLimitations(objFinishedProduct));
                    this._lstOptionRules.Add(sValue, objNewPair);
                    this._lstOptionRules[sValue].AddProduct(objFinishedProduct);
                }
            }
        }

        /// <summary>
        /// Checks the autostart render service configuration. Automatically starts the render to save time to users.
        /// </summary>
        private void CheckAutoStartRender() {
            BackgroundWorker objCheckRenderWorkder = new BackgroundWorker();
            objCheckRenderWorkder.DoWork += objCheckRenderWorkder_DoWork;
            objCheckRenderWorkder.RunWorkerCompleted += objCheckRenderWorkder_RunWorkerCompleted;

            objCheckRenderWorkder.RunWorkerAsync();
        }

        /// <summary>
        /// Does the work of auto starting the render.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void objCheckRenderWorkder_DoWork(object sender, DoWorkEventArgs e) {
            if (!ServiceRegistryCommon.GetAutoStartRender()) {
                return;
            }

            IEnumerable<ModelFinishedProductGroup> lstTmp;
            foreach (SelectionInfoAndProductPair objSelectionInformation in this._lstOptionRules.Values) {
                // At startup only groups with a single thumbnail are rendered automatically.
                lstTmp = objSelectionInformation.FinishedProducts.Where(objItem => !objItem.HasMultipleThumbnails);
                foreach (ModelFinishedProductGroup objItem in lstTmp) {
                    objItem.Render();
                }
            }
        }

        /// <summary>
        /// Completes the work of auto starting the render. Releases the listener.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void objCheckRenderWorkder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            BackgroundWorker objWorker = sender as BackgroundWorker;
            objWorker.DoWork -= objCheckRenderWorkder_DoWork;
            objWorker.RunWorkerCompleted -= objCheckRenderWorkder_RunWorkerCompleted;
        }

        /// <summary>
        /// Gets the limitations of the specified product's rule.
        /// </summary>
        /// <param name="objFinishedProd">the product</param>
        /// <returns>the list of option limitation</returns>
        private IList<IOPTION_LIMITATION> GetLimitations(ModelFinishedProduct objFinishedProd) {
            // Products without a rule have no limitations. The pair then holds null for
            // Limitations.
            if (objFinishedProd.Product.Rule == null) {
                return null;
            }

            IList<IOPTION_LIMITATION> lstOptionLimitation;
            // Limitations are fetched once per rule number and then served from the cache (500
            // entries at most). A null list returned by the service is stored like any other
            // value.
            if (!this._objOptionLimitationCache.ContainsOptionLimitationOnCache(objFinishedProd.Product.Rule)) {
                lstOptionLimitation = ServiceManager.Current.GetManager(objFinishedProd.Product.Library.Location).OptionServices.GetLimitations(objFinishedProd.Product.Rule);
                this._objOptionLimitationCache.SetOptionLimitationCache(objFinishedProd.Product.Rule, lstOptionLimitation);
            } else {
                lstOptionLimitation = this._objOptionLimitationCache.GetOptionLimitationFromCache(objFinishedProd.Product.Rule);
            }

            return lstOptionLimitation;
        }

        /// <summary>
        /// Refreshes the limitations.
        /// </summary>
        /// <param name="objPositionGroup">the position group</param>
        /// <param name="iArrayIndex">the index of the array</param>
        public void RefreshLimitations(ModelOptionGroupPosition objPositionGroup, int iArrayIndex) {
            SelectionInfoAndProductPair objSelectionInformation = this.lstOptionRules.SelectedItem as SelectionInfoAndProductPair;


            IList<IOPTION_LIMITATION> lstOptionLimitation = objSelectionInformation.Limitations;

            // A rule with no limitations needs no narrowing. This assumes Limitations is not null,
            // which GetLimitations only returns for products without a rule.
            if (lstOptionLimitation.Count == 0) {
                return;
            }

            ISelectedOption objSelectedOption = objPositionGroup.GetFirstSelectedOption();
            // With nothing selected on the changed position there is no limiter option to match,
            // so the later positions are left as they are.
            if (objSelectedOption == null || objSelectedOption.Option == null) {
                return;
            }

            Dictionary<int, List<IOPTION_LIMITATION>> lstTempLimitations = new Dictionary<int, List<IOPTION_LIMITATION>>();

            for (int i = 0; i < lstOptionLimitation.Count; i++) {
                IOPTION_LIMITATION objOptionLimitation = lstOptionLimitation[i];
                // OptionLimiterRulePositionOrder and AllowedOptionRulePositionOrder are 1-based,
                // while position indexes are 0-based. A limitation with orders 1 and 3 therefore
                // links position 0 to position 2.
                int iLimiterArrayIndex = objOptionLimitation.OptionLimiterRulePositionOrder - 1;
                int iLimiterTargetArrayIndex = objOptionLimitation.AllowedOptionRulePositionOrder - 1;

                // A limitation is used only when it is raised by the position just changed, points
                // to a later position, and names the option now selected there (number compared
                // ignoring case). Limits never flow backwards to earlier positions.
                if (iLimiterArrayIndex == iArrayIndex &&
                    iLimiterTargetArrayIndex > iArrayIndex &&
                    objSelectedOption.Option.Number.Equals(objOptionLimitation.OptionLimiter.Number, StringComparison.InvariantCultureIgnoreCase)) {
                    if (!lstTempLimitations.ContainsKey(iLimiterTargetArrayIndex)) {
                        lstTempLimitations[iLimiterTargetArrayIndex] = new List<IOPTION_LIMITATION>();
                    }
                    lstTempLimitations[iLimiterTargetArrayIndex].Add(objOptionLimitation);
                }
            }

            if (lstTempLimitations.Count > 0) {
                // Targets are processed in ascending position order, so a nearer position is
                // narrowed, and its products updated, before a further one.
                IList<int> lstSortedArrayKeys = lstTempLimitations.Keys.OrderBy(iKey => iKey).ToList();

                ModelOptionGroupPosition objTargetPosition;
                foreach (int iArrayTargetIndex in lstSortedArrayKeys) {
                    // A limitation may name a position order beyond the positions this rule has;
                    // such targets are skipped.
                    if (objSelectionInformation.Positions.Count > iArrayTargetIndex) {
                        objTargetPosition = objSelectionInformation.Positions[iArrayTargetIndex];
                        // The target position's allowed options are replaced by the limitations
                        // collected for it, not merged with earlier ones.
                        objTargetPosition.ClearAndAddRange(lstTempLimitations[iArrayTargetIndex]);

                        // After narrowing a target, its current first selection is pushed again to
                        // the selected products so that they follow the narrowed position.
                        this.UpdateSelectedProducts(iArrayTargetIndex, objTargetPosition.GetFirstSelectedOption() as ModelSelectedOption);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the selected option on the selected group position.
        /// </summary>
        /// <param name="objOption">the option to select</param>
        /// <param name="iOptionGroupIndex">the index of the option group</param>
        /// <param name="bUpdateTextures">the new bUpdateTextures value</param>
        private void SetSelectedOption(ModelOption objOption, int iOptionGroupIndex, bool bUpdateTextures) {
            this.Cursor = Cursors.AppStarting;

            try {
                ModelOptionGroupPosition objPosition = this.lstPositions.SelectedItem as ModelOptionGroupPosition;

                // A non-zero index means a sub-group deeper in the current first selection's
                // chain. Index 0 is the position's own top group.
                if (iOptionGroupIndex > 0) {
                    ModelSelectedOption objSelectedOption = objPosition.GetFirstSelectedOption() as ModelSelectedOption;
                    // Sub-group controls appear only after an option is chosen in the group before
                    // them, so a first selection exists whenever the index is above zero.
                    if (objSelectedOption == null) { // not possible because of selection order
                        return;
                    }

                    // Replacing an existing sub-selection changes textures already shown, so
                    // textures are refreshed whatever the group's own texture flag says.
                    if (objSelectedOption.SelectedSubOption != null) {
                        bUpdateTextures = true;
                    }

                    // This walks down iOptionGroupIndex - 1 links, reaching the selection that
                    // owns the changed group. For index 3, the loop runs twice: first selection,
                    // its child, then that child's child.
                    for (int i = 0; i < iOptionGroupIndex - 1; i++) {
                        objSelectedOption = objSelectedOption.GetSelectedSubOption() as ModelSelectedOption;
                    }

                    objSelectedOption.SetSelectedSubOption(new ModelSelectedOption(objOption));
                } else {
                    // Changing a position that already had a selection alters applied textures, so
                    // they are refreshed.
                    if (objPosition.StartSelection != null) {
                        bUpdateTextures = true;
                    }

                    // A top option is accepted only if every earlier position already has a
                    // selection, so positions are filled in order. Otherwise the click is ignored,
                    // yet limitations and products are still refreshed.
                    if (this.CanSetPositionFirstOption(objPosition)) {
                        objPosition.SetFirstSelectedOption(new ModelSelectedOption(objOption));
                    }
                }

                // Limitations must be refreshed before the products are updated, so that later
                // positions are narrowed first and pushed to the products inside
                // RefreshLimitations.
                this.RefreshLimitations(objPosition, this.lstPositions.SelectedIndex);
                this.UpdateSelectedProducts(objPosition);

                if (bUpdateTextures) {
                    this.UpdateTextures();
                }
            } finally {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Informs if the position has the preceding positions selected (limitations).
        /// </summary>
        /// <param name="objPosition">the position to check</param>
        /// <returns>true if the position can select first option (because the previous positions needed are selected)</returns>
        private bool CanSetPositionFirstOption(ModelOptionGroupPosition objPosition) {
            int iPosition = this.lstPositions.Items.IndexOf(objPosition);
            // The first position never depends on earlier ones.
            if (iPosition == 0) {
                return true;
            }

            for (int i = 0; i < iPosition; i++) {
                ModelOptionGroupPosition objPrevGroup = this.lstPositions.Items[i] as ModelOptionGroupPosition;
                if (objPrevGroup.GetFirstSelectedOption() == null) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Updates all the products of the current limitation group based on the option selected
        /// of the current selected position.
        /// </summary>
        /// <param name="objPosition">the current position</param>
        private void UpdateSelectedProducts(ModelOptionGroupPosition objPosition) {
            int iPositionIndex = this.lstPositions.SelectedIndex;

            if (iPositionIndex < 0) {
                return;
            }

            this.UpdateSelectedProducts(iPositionIndex, objPosition.GetFirstSelectedOption() as ModelSelectedOption);
        }

        /// <summary>
        /// Updates all the products of the current limitation group based on the option selected
        /// of the current selected position.
        /// </summary>
        /// <param name="iPositionIndex">the index of the position</param>
        /// <param name="objSelectedOption">the option selected</param>
        private void UpdateSelectedProducts(int iPositionIndex, ModelSelectedOption objSelectedOption) {
            SelectionInfoAndProductPair objSelectionInformation = this.lstOptionRules.SelectedItem as SelectionInfoAndProductPair;
            objSelectionInformation.SetFirstSelectedOption(iPositionIndex, objSelectedOption);
        }

        /// <summary>
        /// Clears the selected option.
        /// </summary>
        /// <param name="iIndex">the common OPTION index</param>
        private void ClearSelectedOption(int iIndex) {
            ModelOptionGroupPosition objPosition = this.lstPositions.SelectedItem as ModelOptionGroupPosition;
            ModelSelectedOption objSelectedOption = objPosition.GetFirstSelectedOption() as ModelSelectedOption;

            if (iIndex > 0) {
                // Same walk as SetSelectedOption: iIndex - 1 steps reach the selection that owns
                // the cleared sub-group. Clearing it drops that whole deeper chain.
                for (int i = 0; i < iIndex - 1; i++) {
                    objSelectedOption = objSelectedOption.GetSelectedSubOption() as ModelSelectedOption;
                }

                objSelectedOption.SetSelectedSubOption(null);
            } else {
                // Clearing index 0 removes the position's whole selection, sub-options included.
                objPosition.SetFirstSelectedOption(null);
            }

            this.RefreshLimitations(objPosition, this.lstPositions.SelectedIndex);
            this.UpdateTextures();
        }

        /// <summary>
        /// Refreshes the position values.
        /// </summary>
        private void RefreshPositionValues() {
            this.pnlBreadCrumb.Children.Clear();

            this.ClearGroupControls();

            if (this.lstPositions.SelectedItem != null) {
                ModelOptionGroupPosition objPosition = this.lstPositions.SelectedItem as ModelOptionGroupPosition;
                ModelOptionGroup objFirstGroup = objPosition.PositionModel as ModelOptionGroup;
                ModelSelectedOption objFirstSelectedOption = objPosition.GetFirstSelectedOption() as ModelSelectedOption;

                this.RebuildGroupControls(objFirstGroup, objFirstSelectedOption);

                if (objFirstSelectedOption != null) {
                    this.RebuildBreadcrumb(objFirstGroup, objFirstSelectedOption);

                    this.scrollGroups.ScrollToRightEnd();
                }
            }
        }

        /// <summary>
        /// Updates the position information based on the information of the specified product.
        /// </summary>
        /// <param name="objProduct">the product</param>
        private void UpdatePositionInfo(ModelFinishedProduct objProduct) {
            SelectionInfoAndProductPair objSelectionInformation = this.lstOptionRules.SelectedItem as SelectionInfoAndProductPair;
            if (objSelectionInformation == null) {
                return;
            }

            for (int i = 0; i < objSelectionInformation.Positions.Count; i++) {
                // A product with fewer editable selections than the rule has positions leaves the
                // remaining positions as they were.
                if (i < objProduct.EditableSelectedOptions.Length) {
                    objSelectionInformation.Positions[i].SetFirstSelectedOption(objProduct.EditableSelectedOptions[i]);
                    objSelectionInformation.Positions[i].UpdateOptionInfo();
                }
            }

            this.RefreshPositionValues();
        }

        /// <summary>
        /// Updates the position information based on the information of the current selected position.
        /// </summary>
        private void UpdatePositionInfo() {
            if (this.lstPositions.SelectedItem == null) {
                return;
            }

            ModelOptionGroupPosition objPosition = this.lstPositions.SelectedItem as ModelOptionGroupPosition;
            objPosition.UpdateOptionInfo();
        }

        /// <summary>
        /// Updates the textures of the current selected position.
        /// </summary>
        /// <param name="objTextureServices">the texture services</param>
        private void UpdatePositionInfo(TextureServices objTextureServices) {
            if (this.lstPositions.SelectedItem == null) {
                return;
            }

            ModelOptionGroupPosition objPosition = this.lstPositions.SelectedItem as ModelOptionGroupPosition;
            Dictionary<string, ITEXTURE> lstTextures = new Dictionary<string, ITEXTURE>();

            ITEXTURE_APPLIED_LAYER[] lstAppliedTextures = objTextureServices.GetSelectedTextures(objPosition).GetAllTextures();
            foreach (ITEXTURE_APPLIED_LAYER objApplied in lstAppliedTextures) {
                // Textures are keyed by number, so one texture applied on several layers is shown
                // only once.
                lstTextures[objApplied.AppliedTexture.Number] = objApplied.AppliedTexture;
            }

            objPosition.Textures = new ObservableCollection<ITEXTURE>(lstTextures.Values);
        }

        /// <summary>
        /// Updates the textures shown on bread crumb and combine them
        /// to fit on position textures (recursively all textures applied must
        /// be identified so we can show them).
        /// </summary>
        private void UpdateTextures() {
            ModelOptionGroupPosition objPosition = this.lstPositions.SelectedItem as ModelOptionGroupPosition;
            SelectionInfoAndProductPair objSelectionInformation = this.lstOptionRules.SelectedItem as SelectionInfoAndProductPair;
            TextureServices objTextureServices = ServiceManager.Current.GetManager(objPosition.Group.Library.Location).TextureServices;

            Dictionary<string, ITEXTURE> lstPositionTextures = new Dictionary<string, ITEXTURE>();
            Dictionary<string, ITEXTURE> lstTextures = new Dictionary<string, ITEXTURE>();
            // Textures are resolved across all positions of the rule, since the textures of one
            // position can depend on another.
            ITEXTURE_APPLIED_LAYER[] lstAppliedTextures = objTextureServices.GetSelectedTextures(objSelectionInformation.Positions.Cast<IFinishedPosition>().ToList()).GetAllTextures();
            foreach (ITEXTURE_APPLIED_LAYER objApplied in lstAppliedTextures) {
                lstPositionTextures[objApplied.LayerNumber] = objApplied.AppliedTexture;
                lstTextures[objApplied.AppliedTexture.Number] = objApplied.AppliedTexture;
            }


            this.UpdatePositionInfo(objTextureServices);
        }

        /// <summary>
        /// Checks the Visiblity of Options or images
        /// </summary>
        private void CheckVisibility() {
            for (int i = 0; i < this._lstOptionGroupControls.Count; i++) {
                this._lstOptionGroupControls[i].CheckGroupsVisibility(ImagesVisibility);
            }
        }

        /// <summary>
        /// Restores the saved width of the rules column and height of the products row.
        /// </summary>
        /// <param name="objSettings">the window position settings</param>
        private void OnPositionLoading(DialogAutoPositioner.WindowPositionSettings objSettings) {
            string sWidth = objSettings.GetProperty(this.colOptionRules.Name);
            double dWidth;
            // A saved width or height that is missing or not a number leaves the XAML default in
            // place.
            if (double.TryParse(sWidth, out dWidth)) {
                this.colOptionRules.Width = new GridLength(dWidth);
            }

            string sHeight = objSettings.GetProperty(this.rowProducts.Name);
            double dHeight;
            if (double.TryParse(sHeight, out dHeight)) {
                this.rowProducts.Height = new GridLength(dHeight);
            }
        }

        /// <summary>
        /// Saves the width of the rules column and height of the products row.
        /// </summary>
        /// <param name="objSettings">the window position settings</param>
        private void OnPositionSaving(DialogAutoPositioner.WindowPositionSettings objSettings) {
            // Only the numeric part of the GridLength is saved, and OnPositionLoading restores it
            // as a pixel length.
            objSettings.SetProperty(this.colOptionRules.Name, this.colOptionRules.Width.Value);
            objSettings.SetProperty(this.rowProducts.Name, this.rowProducts.Height.Value);
        }
        #endregion Methods

        #region Control Methods
        /// <summary>
        /// Changes the current breadcrumb item to chosen path specified by the index and option info
        /// and refreshes the next controls if needed
        /// </summary>
        /// <param name="objGroup">the option group</param>
        /// <param name="objOption">the option</param>
        /// <param name="iIndex">the OPTION GROUP_POSITION index</param>
        private void ChangeCurrentBreadcrumbItem(IOPTION_GROUP objGroup, IOPTION objOption, int iIndex) {
            // chCount is the index of the last breadcrumb item, or -1 when the breadcrumb is
            // empty.
            int chCount = this.pnlBreadCrumb.Children.Count - 1;
            if (chCount > -1) {
                // The choice replaces the item at the same depth as the last one, so only that
                // item is removed.
                if (chCount == iIndex) {
                    this.pnlBreadCrumb.Children.RemoveAt(iIndex);
                } else if (chCount > iIndex) {
                    // A choice at a shallower depth drops every item from iIndex to the end. With
                    // 5 items (chCount 4) and iIndex 2, three items go: 2, 3 and 4.
                    this.pnlBreadCrumb.Children.RemoveRange(iIndex, chCount - iIndex + 1);
                } else if (chCount < iIndex) {
                    // A choice one level deeper turns the current text item, whose Tag holds its
                    // group and option, into a clickable link before the new text item is
                    // appended.
                    FrameworkElement pnlChild = pnlBreadCrumb.Children[chCount] as FrameworkElement;
                    this.pnlBreadCrumb.Children.RemoveAt(chCount);
                    ModelGroupOption objChildModel = pnlChild.Tag as ModelGroupOption;
                    this.AddBreadcrumbLinkItem(objChildModel.Group, objChildModel.Option, chCount);
                }
            }

            AddBreadcrumbTextItem(objGroup, objOption);
        }

        /// <summary>
        /// Rebuilds the whole bread crumb.
        /// </summary>
        /// <param name="objFirstGroup">the first option group</param>
        /// <param name="objFirstSelectedOption">the first selected option</param>
        private void RebuildBreadcrumb(IOPTION_GROUP objFirstGroup, ISelectedOption objFirstSelectedOption) {
            this.pnlBreadCrumb.Children.Clear();

            IOPTION_GROUP objTempGroup = objFirstGroup;
            ISelectedOption objTempSelectedOption = objFirstSelectedOption;
            int i = 0;
            // Every level that has a deeper selection becomes a link carrying its depth in Tag.
            // The deepest selection is shown as plain text. Requires a non-null first selection.
            while (objTempSelectedOption.SelectedSubOption != null) {
                this.AddBreadcrumbLinkItem(objTempGroup, objTempSelectedOption.Option, i);

                i++;
                objTempGroup = objTempSelectedOption.GetSubGroup();
                objTempSelectedOption = objTempSelectedOption.SelectedSubOption;
            }

            this.AddBreadcrumbTextItem(objTempGroup, objTempSelectedOption.Option);
        }

        /// <summary>
        /// Adds a hyperlink item to the bread crumb based on the specified group and option.
        /// </summary>
        /// <param name="objParentGroup">the group of the option</param>
        /// <param name="objOption">the option</param>
        /// <param name="iIndex">the index that this item will have</param>
        private void AddBreadcrumbLinkItem(IOPTION_GROUP objParentGroup, IOPTION objOption, int iIndex) {
            StackPanel pnlLink = new StackPanel();
            pnlLink.Orientation = Orientation.Horizontal;
            pnlLink.VerticalAlignment = VerticalAlignment.Center;

            StackPanel pnlButton = new StackPanel();
            pnlButton.Orientation = Orientation.Horizontal;
            pnlButton.VerticalAlignment = VerticalAlignment.Center;
            pnlLink.Children.Add(pnlButton);
            this.AddBreadcrumbTextureImages(objParentGroup, objOption, pnlButton);

            Button objButton = new Button();
            objButton.Content = objOption.DisplayNumber;
            objButton.ToolTip = string.Format(CONST_S_TOOLTIP_SELECTED_OPTION, objOption.DisplayNumber, objOption.Description);
            objButton.Tag = iIndex;
            objButton.Style = FindResource("LinkButton") as Style;
            objButton.Click += new RoutedEventHandler(this.btnBreadcrumbItem_Click);
            objButton.VerticalAlignment = VerticalAlignment.Center;
            pnlButton.Children.Add(objButton);

            Label lblSep = new Label();
            lblSep.Margin = new Thickness(2, 0, 2, 0);
            lblSep.Content = ">";
            lblSep.VerticalAlignment = VerticalAlignment.Center;
            pnlLink.Children.Add(lblSep);

            this.pnlBreadCrumb.Children.Add(pnlLink);
        }

        private void AddBreadcrumbTextureImages(IOPTION_GROUP objParentGroup, IOPTION objOption, StackPanel pnlButton) {
            TextureImageUriConverter objConverter = new TextureImageUriConverter();
            objConverter.TargetHeight = 20;
            objConverter.TargetWidth = 20;

            // Group layer textures, then the option's main texture, then option layer textures are
            // merged by texture number. A duplicate keeps the last object and its first-seen
            // order, and each texture shows once.
            Dictionary<string, ITEXTURE> lstTextures = new Dictionary<string, ITEXTURE>();
            foreach (ITEXTURE_LAYER objGroupLayer in objParentGroup.TextureLayers) {
                if (objGroupLayer.Texture != null) {
                    lstTextures[objGroupLayer.Texture.Number] = objGroupLayer.Texture;
                }
            }

            if (objOption.MainTexture != null) {
                lstTextures[objOption.MainTexture.Number] = objOption.MainTexture;
            }

            foreach (ITEXTURE_LAYER objOptionLayer in objOption.TextureLayers) {
                if (objOptionLayer.Texture != null) {
                    lstTextures[objOptionLayer.Texture.Number] = objOptionLayer.Texture;
                }
            }

            foreach (ITEXTURE objTexture in lstTextures.Values) {
                Border bdrImage = new Border();
                bdrImage.BorderThickness = new Thickness(2);
                bdrImage.BorderBrush = Brushes.White;
                bdrImage.Margin = new Thickness(0, 0, 3, 0);
                Image imgTexture = new Image();
                imgTexture.ToolTip = string.Format(CONST_S_TOOLTIP_SELECTED_OPTION, objOption.DisplayNumber, objOption.Description);
                imgTexture.Source = objConverter.Convert(objTexture, null, null, null) as ImageSource;
                imgTexture.Height = 20;
                imgTexture.Width = 20;
                imgTexture.Stretch = Stretch.UniformToFill;
                bdrImage.Child = imgTexture;
                pnlButton.Children.Add(bdrImage);
            }
        }

        /// <summary>
        /// Adds a text item to the bread crumb based on the specified group an option.
        /// </summary>
        /// <param name="objParentGroup">the group of the option</param>
        /// <param name="objOption">the option</param>
        private void AddBreadcrumbTextItem(IOPTION_GROUP objParentGroup, IOPTION objOption) {
            StackPanel pnlItem = new StackPanel();
            pnlItem.Orientation = Orientation.Horizontal;
            pnlItem.VerticalAlignment = VerticalAlignment.Center;
            pnlItem.Tag = new ModelGroupOption(objParentGroup, objOption);

            this.pnlBreadCrumb.Children.Add(pnlItem);

            this.AddBreadcrumbTextureImages(objParentGroup, objOption, pnlItem);

            TextBlock lblItem = new TextBlock();
            lblItem.Text = objOption.DisplayNumber;
            lblItem.ToolTip = string.Format(CONST_S_TOOLTIP_SELECTED_OPTION, objOption.DisplayNumber, objOption.Description);
            lblItem.Tag = new ModelGroupOption(objParentGroup, objOption);
            lblItem.VerticalAlignment = VerticalAlignment.Center;

            pnlItem.Children.Add(lblItem);
        }

        /// <summary>
        /// Rebuilds all the group controls based on the given first group and first selected option.
        /// </summary>
        /// <param name="objFirstGroup">the group of the first level</param>
        /// <param name="objFirstSelectedOption">the first selected option</param>
        private void RebuildGroupControls(ModelOptionGroup objFirstGroup, ModelSelectedOption objFirstSelectedOption) {
            ModelOptionGroup objPreviousGroup = objFirstGroup;
            ModelSelectedOption objPreviousSelectedOption = objFirstSelectedOption;
            int iIndex = 0;

            while (objPreviousGroup != null) {
                this.AddNewGroupControl(objPreviousGroup, objPreviousSelectedOption, iIndex);

                if (objPreviousSelectedOption != null) {
                    // Controls are rebuilt down the stored selection chain. The loop stops after
                    // the first group without a selection, so that group is shown empty as the
                    // last column.
                    objPreviousGroup = objPreviousSelectedOption.OptionModel.SubGroupModel as ModelOptionGroup;
                    objPreviousSelectedOption = objPreviousSelectedOption.SelectedSubOptionModel as ModelSelectedOption;
                } else {
                    objPreviousGroup = null;
                }

                iIndex++;
            }
        }

        /// <summary>
        /// Adds a new group control.
        /// </summary>
        /// <param name="objGroup">the option group</param>
        /// <param name="objSelectedOption">the selected option</param>
        /// <param name="iIndex">the option group index</param>
        private void AddNewGroupControl(ModelOptionGroup objGroup, ModelSelectedOption objSelectedOption, int iIndex) {

            ColumnDefinition colGroup = new ColumnDefinition();
            colGroup.Width = new GridLength(220);
            colGroup.MinWidth = 50;

            // The first group also creates the trailing star column that takes the rest of the
            // width. Later groups are inserted just before it, so the star column always stays
            // last. This relies on the grid having been cleared before index 0 is added.
            if (iIndex == 0) {
                this.pnlGroups.ColumnDefinitions.Add(colGroup);

                ColumnDefinition colLast = new ColumnDefinition();
                colLast.Width = new GridLength(1, GridUnitType.Star);
                this.pnlGroups.ColumnDefinitions.Add(colLast);
            } else {
                this.pnlGroups.ColumnDefinitions.Insert(this.pnlGroups.ColumnDefinitions.Count - 1, colGroup);
            }

            // Add group GROUP_POSITION container
            OptionGroupControl objOptionGroup = new OptionGroupControl(iIndex);
            // The group takes column iIndex, and its splitter shares that column aligned right.
            // Because of this, the column list must always hold exactly one column per control
            // plus the star column.
            objOptionGroup.SetValue(Grid.ColumnProperty, iIndex);
            objOptionGroup.SetSource(iIndex, objGroup, objSelectedOption != null ? objSelectedOption.OptionModel as ModelOption : null, ImagesVisibility);
            objOptionGroup.SetHandlers(this.lvGroup_SelectionChanged);

            GridSplitter objSplitter = new GridSplitter();
            objSplitter.SetValue(Grid.ColumnProperty, iIndex);
            objSplitter.ResizeBehavior = GridResizeBehavior.CurrentAndNext;
            objSplitter.ResizeDirection = GridResizeDirection.Columns;
            objSplitter.HorizontalAlignment = HorizontalAlignment.Right;
            objSplitter.Width = 1;
            objSplitter.Background = FindResource("WindowDefaultBorderBrush") as Brush;

            this.pnlGroups.Children.Add(objOptionGroup);
            this.pnlGroups.Children.Add(objSplitter);

            this._lstOptionGroupControls.Add(objOptionGroup);
        }

        /// <summary>
        /// Clears all the group controls.
        /// </summary>
        private void ClearGroupControls() {
            this.pnlGroups.Children.Clear();
            this.pnlGroups.ColumnDefinitions.Clear();
            this._lstOptionGroupControls.Clear();
        }

        /// <summary>
        /// Removes the group controls starting with an iItemIndex.
        /// </summary>
        /// <param name="iFirstIndexToRemove">the first index to remove</param>
        private void RemoveGroupControls(int iFirstIndexToRemove) {
            int iTotal = this._lstOptionGroupControls.Count;
            // Nothing is removed when the start index is at or past the current count. This
            // happens when the user reselects in the deepest visible group.
            int iToRemove = iTotal - iFirstIndexToRemove;

            if (iToRemove > 0) {
                // A start index of zero or less removes every control, so the whole grid is reset,
                // star column included. AddNewGroupControl with index 0 adds the star column
                // again.
                if (iFirstIndexToRemove <= 0) {
                    this.ClearGroupControls();
                    return;
                }

                // Each group control was added together with its own GridSplitter, and always in
                // that order, so the last iToRemove * 2 children of pnlGroups are exactly the
                // controls and splitters to drop. For example, with 4 controls and
                // iFirstIndexToRemove = 2, iToRemove is 2 and the last 4 children go.
                int iCount = iToRemove * 2;

                this.pnlGroups.Children.RemoveRange(this.pnlGroups.Children.Count - iCount, iCount);
                // Group columns sit at indexes 0..n-1, followed by one trailing star column.
                // Removing iToRemove columns from iFirstIndexToRemove keeps the star column, which
                // then moves to index iFirstIndexToRemove. With 4 controls, columns 2 and 3 go and
                // the star column moves from index 4 to index 2.
                this.pnlGroups.ColumnDefinitions.RemoveRange(iFirstIndexToRemove, iToRemove);
                this._lstOptionGroupControls.RemoveRange(iFirstIndexToRemove, iToRemove);
            }
        }
        #endregion Control Methods

        #region Events
        /// <summary>
        /// Fires the property changed event.
        /// </summary>
        /// <param name="sPropertyName">the name of the property that changed</param>
        protected void FirePropertyChanged(string sPropertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
            }
        }
        #endregion Events

        #region Control events

        /// <summary>
        /// Handles the Loaded event of the winApplyOptions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void winApplyOptions_Loaded(object sender, RoutedEventArgs e) {
            this.StartupInterface();
        }

        /// <summary>
        /// Handles the SelectionChanged event of the lstOptionRules control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void lstOptionRules_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            SelectionInfoAndProductPair objSelectionInformation = this.lstOptionRules.SelectedItem as SelectionInfoAndProductPair;
            if (objSelectionInformation == null) {
                return;
            }

            // Load information of the first product that has the rule
            ModelFinishedProduct objFinishedProduct = objSelectionInformation.FinishedProducts[0].MainProduct;
            this.UpdatePositionInfo(objFinishedProduct);

            if (this.lstPositions.SelectedIndex < 0 && this.lstPositions.Items.Count > 0) {
                this.lstPositions.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Handles the selection changed of the products group list.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void lstProductsGrouped_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Change selection on first product of the group
            if (this.lstProductsGrouped.SelectedItems.Count != 1) {
                return;
            }

            ModelFinishedProductGroup objFinishedGroup = this.lstProductsGrouped.SelectedItem as ModelFinishedProductGroup;
            if (objFinishedGroup == null) {
                return;
            }

            this.UpdatePositionInfo(objFinishedGroup.MainProduct);
        }

        /// <summary>
        /// Handles the SelectionChanged event of the lstPositions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void lstPositions_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Refresh options based on position
            this._bSelecting = true;
            // The flag is set before rebuilding so that the selections restored in the new group
            // controls are not treated as user choices.
            this.RefreshPositionValues();

            ModelOptionGroupPosition objOptionGroup = this.lstPositions.SelectedItem as ModelOptionGroupPosition;
            if (objOptionGroup != null) {
                // Reselecting a position pushes its current selection to the selected products
                // again, then narrows later positions.
                this.UpdateSelectedProducts(objOptionGroup);
                this.RefreshLimitations(objOptionGroup, this.lstPositions.SelectedIndex);
            }

            this._bSelecting = false;
        }

        void lvGroup_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Rebuilding controls and breadcrumbs changes ListBox selections, which raise this
            // event again. The flag stops that re-entry, and lstPositions_SelectionChanged sets it
            // while it rebuilds.
            if (this._bSelecting) {
                return;
            }

            this._bSelecting = true;

            ListBox objSender = sender as ListBox;
            ModelOptionGroup objGroup = objSender.DataContext as ModelOptionGroup;
            int iIndex = (int)objSender.Tag;

            // Deeper groups depend on this group's choice, so they are removed before the new
            // choice is applied. A new sub-group control is then added for the option chosen.
            this.RemoveGroupControls(iIndex + 1);

            if (objSender.SelectedItem != null) {
                ModelOption objOption = objSender.SelectedItem as ModelOption;
                // The group's HasTextures flag starts the decision on texture refresh;
                // SetSelectedOption may force it on.
                this.SetSelectedOption(objOption, iIndex, objGroup.HasTextures);
                this.ChangeCurrentBreadcrumbItem(objGroup, objOption, iIndex);

                if (objOption.SubGroupModel != null) {
                    this.AddNewGroupControl(objOption.SubGroupModel as ModelOptionGroup, null, iIndex + 1);
                }
            } else {
                this.ClearSelectedOption(iIndex);
            }

            this.scrollGroups.ScrollToRightEnd();

            this.UpdatePositionInfo();

            this._bSelecting = false;
        }

        /// <summary>
        /// Handles the Click event of the btnBreadcrumbItem control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnBreadcrumbItem_Click(object sender, RoutedEventArgs e) {
            Button objSender = sender as Button;
            int iIndex = (int)objSender.Tag;

            ModelOptionGroupPosition objModelGroupPosition = this.lstPositions.SelectedItem as ModelOptionGroupPosition;
            ISelectedOption objSelectedOption = objModelGroupPosition.GetFirstSelectedOption();
            IOPTION_GROUP objGroup = objModelGroupPosition.Group;

            ISelectedOption objTempSelectedOption = objSelectedOption;
            IOPTION objTempOption = objTempSelectedOption.Option;

            // The loop checks that a selection exists down to the clicked depth and stops quietly
            // when the chain is shorter.
            if (iIndex > 0 && objTempSelectedOption != null) {
                for (int i = 0; i < iIndex; i++) {
                    objTempSelectedOption = objTempSelectedOption.SelectedSubOption;
                    if (objTempSelectedOption == null) {
                        return;
                    }
                    _ = objTempOption.SubGroup;
                    objTempOption = objTempSelectedOption.Option;
                }
            }

            // clear current selection
            if (iIndex + 1 < this._lstOptionGroupControls.Count) {
                this._lstOptionGroupControls[iIndex + 1].ClearSelection();
            }

            this.RemoveGroupControls(iIndex + 2);

            // The breadcrumb is rebuilt from the position's stored selection chain, not from the
            // clicked depth.
            this.RebuildBreadcrumb(objGroup, objSelectedOption);
            this.scrollGroups.ScrollToRightEnd();
        }

        /// <summary>
        /// Handles the Click event of the btnShowText control.
        /// Toggles the user's choice of display options
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnShowText_Click(object sender, RoutedEventArgs e) {
            ToggleButton objSender = sender as ToggleButton;
            // These act as exclusive toggles. Clicking the one already checked would uncheck it,
            // so it is checked again and the view stays as it is.
            if (objSender.IsChecked == false) {
                e.Handled = true;
                objSender.IsChecked = true;
                return;
            }
            this.ImagesVisibility = Visibility.Collapsed;
            this.TextVisibility = Visibility.Visible;
            this.btnShowImages.IsChecked = false;
            this.CheckVisibility();
        }

        /// <summary>
        /// Handles the Click event of the btnShowImages control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnShowImages_Click(object sender, RoutedEventArgs e) {
            ToggleButton objSender = sender as ToggleButton;
            if (objSender.IsChecked == false) {
                e.Handled = true;
                objSender.IsChecked = true;
                return;
            }
            this.TextVisibility = Visibility.Collapsed;
            this.ImagesVisibility = Visibility.Visible;
            this.btnShowText.IsChecked = false;
            this.CheckVisibility();
        }

        /// <summary>
        /// Handles the Click event of the btnRender control.
        /// Performs the render based on the selected image thumbnail.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnRender_Click(object sender, RoutedEventArgs e) {
            ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            ModelFinishedProductGroup objFinishedGroup = objItem.DataContext as ModelFinishedProductGroup;
            objFinishedGroup.Render();
        }

        /// <summary>
        /// Handles the Click event of the btnMoreInfo control.
        /// Opens a pop up to browse more thumbnails that this group may have (except the first one).
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMoreInfo_Click(object sender, RoutedEventArgs e) {
            ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            Popup objPopup = ControlHelper.FindVisualChild<Popup>(objItem);
            objPopup.IsOpen = true;
        }

        /// <summary>
        /// Handles the Click event of the btnLessInfo control.
        /// Closes the browse thumbnails popup.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnLessInfo_Click(object sender, RoutedEventArgs e) {
            Popup objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            objPopup.IsOpen = false;
        }

        /// <summary>
        /// Handles the MouseDown event of the popMoreInfo control.
        /// Just to cancel event propagation.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void popMoreInfo_MouseDown(object sender, MouseButtonEventArgs e) {
            // Stops a click inside the popup from reaching the thumbnail's double-click handler
            // and the list item beneath it.
            e.Handled = true;
        }

        /// <summary>
        /// Handles double click to change the image.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void imgThumbnail_DoubleClick(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left &&
                e.ClickCount == 2) {
                ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
                ModelFinishedProductGroup objFinishedGroup = objItem.DataContext as ModelFinishedProductGroup;
                objFinishedGroup.NextThumbnail();
            }
        }

        /// <summary>
        /// Handles the Click event of the btnBrowseLeft control.
        /// Shows the previous thumbnail.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnBrowseLeft_Click(object sender, RoutedEventArgs e) {
            ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            ModelFinishedProductGroup objFinishedGroup = objItem.DataContext as ModelFinishedProductGroup;
            objFinishedGroup.PreviousThumbnail();
        }

        /// <summary>
        /// Handles the Click event of the btnBrowseRight control.
        /// Shows the next thumbnail.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnBrowseRight_Click(object sender, RoutedEventArgs e) {
            ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(sender as DependencyObject);
            ModelFinishedProductGroup objFinishedGroup = objItem.DataContext as ModelFinishedProductGroup;
            objFinishedGroup.NextThumbnail();
        }

        /// <summary>
        /// Handles the Click event of the btnPopPreviousThmumb control.
        /// Shows the previous thumbnail in a pop up.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnPopPreviousThmumb_Click(object sender, RoutedEventArgs e) {
            Popup objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(objPopup);
            ModelFinishedProductGroup objFinishedGroup = objItem.DataContext as ModelFinishedProductGroup;
            objFinishedGroup.PreviousThumbnail();
        }

        /// <summary>
        /// Handles the Click event of the btnPopNextThumb control.
        /// Shows the next thumbnail in a pop up.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnPopNextThumb_Click(object sender, RoutedEventArgs e) {
            Popup objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(objPopup);
            ModelFinishedProductGroup objFinishedGroup = objItem.DataContext as ModelFinishedProductGroup;
            objFinishedGroup.NextThumbnail();
        }

        /// <summary>
        /// Handles the Click event of the btnSaveAs control.
        /// Saves the current selected image as a file on disk.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnSaveAs_Click(object sender, RoutedEventArgs e) {
            SaveFileDialog objFileDialog = new SaveFileDialog();
            objFileDialog.Title = CONST_S_SAVEAS_TITLE;
            objFileDialog.Filter = CONST_S_SAVEAS_FILTER;
            objFileDialog.CheckPathExists = true;
            objFileDialog.AddExtension = true;
            
            // Cancelling the dialog writes nothing. The bytes saved are those of the thumbnail
            // shown at the moment of saving.
            if (!objFileDialog.ShowDialog(this).Value) {
                return;
            }
            Popup objPopup = ControlHelper.FindLogicalAncestor<Popup>(sender as DependencyObject);
            ListViewItem objItem = ControlHelper.FindAncestor<ListViewItem>(objPopup);
            ModelFinishedProductGroup objFinishedGroup = objItem.DataContext as ModelFinishedProductGroup;

            File.WriteAllBytes(objFileDialog.FileName, objFinishedGroup.CurrentThumbnail);
        }

        /// <summary>
        /// Saves the options chosen by the user.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnOk_Click(object sender, RoutedEventArgs e) {
            this.ApplyChanges();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Applies changes on the original products.
        /// </summary>
        private void ApplyChanges() {
            for (int i = 0; i < this._lstProducts.Count; i++) {
                // Compare finished items, i.e. band color + rim color ...
                string sNew = null;
                // A failure to build the identifier is swallowed on purpose, so that one
                // incomplete product does not stop the others from being applied.
                try {
                    sNew = this._lstProducts[i].GenerateStringIdentifier(false);
                } catch {
                    continue;
                }
                string sOri = null;
                try {
                    sOri = this._lstOriginalProducts[i].GenerateStringIdentifier(false);
                } catch {
                }

                if (sNew == null) {
                    sNew = string.Empty;
                }
                if (sOri == null) {
                    sOri = string.Empty;
                }

                // Only products whose finish identifier changed are written back and flagged as
                // Changed. An original identifier that fails to generate counts as an empty
                // string; a working copy whose identifier fails is skipped and nothing is written.
                if (!sNew.Equals(sOri)) {
                    // _lstProducts holds clones made in the same order as _lstOriginalProducts in
                    // InitializeAttributes, so index i pairs a working copy with its original. The
                    // list must not be reordered or filtered between the constructor and this
                    // point.
                    this._lstOriginalProducts[i].ReadFinishesFromString(sNew); 
                    this._lstOriginalProducts[i].Changed = true;
                }
            }
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the pnlFooter control.
        /// Used to active the local-access-control form if the user presses the left shift button.
        /// Dirty way of configuring the application (at least it is not always shown).
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void pnlFooter_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)) {
                this.objMelnoNiaControl.Visibility = System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Handles the MouseDown event of the Resize functionality for both Heigth and Width.
        /// Indicates the start of the resize operation.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Resize_Init(object sender, MouseButtonEventArgs e) {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null) {
                this._bResizeInProcess = true;
                this._dInitSizeWidth = e.GetPosition(this).X;
                this._dInitSizeHeight = e.GetPosition(this).Y;
                senderRect.CaptureMouse();
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the Resize functionality for both Height and Width.
        /// Indicates the end of the resize operation.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
        private void Resize_End(object sender, MouseButtonEventArgs e) {
            Rectangle senderRect = sender as Rectangle;
            if (senderRect != null) {
                this._bResizeInProcess = false;
                senderRect.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Handles MouseMove event for both Height and Width. Manages the resizing if the operation is in process.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
        private void Resizeing_Form(object sender, MouseEventArgs e) {
            if (this._bResizeInProcess) {
                Rectangle senderRect = sender as Rectangle;
                if (senderRect != null) {
                    double Xpos = e.GetPosition(this).X;
                    double Ypos = e.GetPosition(this).Y;
                    senderRect.CaptureMouse();
                    if (senderRect.Name.Contains("Width")) {
                        // The 5-unit offset keeps the edge a little past the pointer so the resize
                        // handle stays under the mouse. Values of zero or below are ignored.
                        Xpos += 5;
                        if (Xpos > 0) {
                            this.Width = Xpos;
                        }
                    } else if (senderRect.Name.Contains("Height")) {
                        Ypos += 5;
                        if (Ypos > 0) {
                            this.Height = Ypos;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the Closing btn.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnClose_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the Minimzing btn.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnMinimize_Clicked(object sender, RoutedEventArgs e) {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        /// <summary>
        /// Handles the Click event of the btnChangeWindowSize control.
        /// Either maximizes or un-maximizes the window.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void btnChangeWindowSize_Clicked(object sender, RoutedEventArgs e) {
            if (WindowState == System.Windows.WindowState.Normal) {
                this.WindowState = System.Windows.WindowState.Maximized;
            } else if (WindowState == System.Windows.WindowState.Maximized) {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        /// <summary>
        /// Handles the MouseLeftButtonDown event on the Window Title.
        /// Allows dragging the form to other positions.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Title_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            this.DragMove();
        }
        #endregion Control events

        #region Properties
        /// <summary>
        /// Gets or sets the ImagesVisibility property control
        /// </summary>
        public Visibility ImagesVisibility {
            get { return _objImagesVisibility; }
            set
            {
                _objImagesVisibility = value;
                FirePropertyChanged("ImagesVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the TextVisibility property control
        /// </summary>
        public Visibility TextVisibility {
            get { return _objTextVisibility; }
            set
            {
                _objTextVisibility = value;
                FirePropertyChanged("TextVisibility");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show the option images as cards
        /// </summary>
        public bool ShowItemsAsCards {
            get { return _bShowItemsAsCards; }
            set {
                // The choice is stored in the registry only when it actually changes, which also
                // skips the write during construction when the stored value matches the default.
                if (this._bShowItemsAsCards == value) {
                    return;
                }

                this._bShowItemsAsCards = value;
                ServiceRegistry.SetOptionsShowAsCards(value);

                FirePropertyChanged("ShowItemsAsCards");
            }
        }

        #endregion Properties
    }
}
