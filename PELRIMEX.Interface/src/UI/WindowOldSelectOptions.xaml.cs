/*
 * Lets the user set finish options for a batch of finished products by grouping the products and
 * editing one group entry at a time. The caller's products are cloned, and four groupings are
 * built over the same clones: by library and rule, by library and part number, by library and full
 * identifier, and by handle. The chosen grouping fills the item list. Picking an item loads its
 * common options into the rule control, which reports edits back through SetChanges. Switching
 * item or group, or pressing Apply, writes those edits into every clone of the item and
 * revalidates all clones; Apply then copies each clone whose identifier differs onto the original
 * at the same index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.FinishedProduct;
using PELRIMEX.Core.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Parser;

namespace PELRIMEX.Interface.UI
{
    public partial class WindowOldSelectOptions : Window , UserControls.IOptionRuleControlOwner
    {
        /// <summary>
        /// Project whose products are written out with updated options by
        /// WriteSelectionProjectUpdated.
        /// </summary>
        PELRIMEXProject _objSelectionProject = null;
        /// <summary>
        /// Key into _lstGroups of the grouping now shown; -1 until a group is picked. It is read by
        /// ApplyTempChanges before being moved, so edits land in the grouping they were made in.
        /// </summary>
        int _iSelectedGroup = -1;
        /// <summary>
        /// Index in lstGroupItems of the item whose options sit in the rule control; -1 after the
        /// list is refilled, so no pending edit is written to an item that is gone.
        /// </summary>
        int _iSelectedGroupItem = -1;
        /// <summary>
        /// Set by SetChanges when the rule control edits any position, and cleared once
        /// ApplyTempChanges has copied the edits into the products.
        /// </summary>
        Boolean _bHasChanges = false;
        /// <summary>
        /// Result of the last ValidateFullList run, reported to the rule control through
        /// HasGlobalErrors.
        /// </summary>
        Boolean _bHasGlobalErrors = false;
        /// <summary>
        /// The caller's products; they are written only in ApplyChanges, matched to the clones by
        /// list index.
        /// </summary>
        List<ModelFinishedProduct> _lstOriginalProducts = null;
        /// <summary>
        /// Clones that every grouping and edit works on, in the same order as _lstOriginalProducts.
        /// </summary>
        List<ModelFinishedProduct> _lstProducts = null;
        ObservableCollection<SelectionInfoAndProductPair> _lstInfoProxies = null;
        /// <summary>
        /// Keys 0 to 3 hold the four groupings and are looked up with cboGroups.SelectedIndex, so
        /// the combo box items must keep that order. Each grouping maps a key to one entry holding
        /// the products that share it.
        /// </summary>
        SortedList<int, Dictionary<string, SelectionInfoAndProductPair>> _lstGroups = null;

        /// <summary>
        /// One entry of a grouping: the options shown for it and the cloned products an edit to it
        /// is written into.
        /// </summary>
        class SelectionInfoAndProductPair
        {
            ProxySelectedInfo _objSelectedInfo = null;
            List<ModelFinishedProduct> _lstProducts = null;

            public SelectionInfoAndProductPair(ProxySelectedInfo objSelectedInfo, List<ModelFinishedProduct> lstProducts)
            {
                _objSelectedInfo = objSelectedInfo;
                _lstProducts = lstProducts;
            }

            public ProxySelectedInfo SelectedInfo
            {
                get { return _objSelectedInfo; }
            }

            public int FinishedProductsCount
            {
                get { return _lstProducts.Count; }
            }

            public List<ModelFinishedProduct> FinishedProducts
            {
                get { return _lstProducts; }
            }
        }

        /// <summary>
        /// Title, option positions, limitations and the options picked for one grouping entry,
        /// built from the first product that had its key.
        /// </summary>
        class ProxySelectedInfo
        {
            String _sKey;
            String _sTitle;
            ObservableCollection<ModelOptionGroupPosition> _lstPositions;
            IList<IOPTION_LIMITATION> _lstLimitations;
            /// <summary>
            /// One slot per option position, sized once in the constructor from the position count;
            /// a null slot means the products of the entry do not share one option there.
            /// </summary>
            ModelSelectedOption[] _arrSelectedOptions = null;

            public ProxySelectedInfo(String sKey, String sTitle, ObservableCollection<ModelOptionGroupPosition> lstPositions, IList<IOPTION_LIMITATION> lstLimitations)
            {
                _sKey = sKey;
                _sTitle = sTitle;
                _lstPositions = lstPositions;
                _arrSelectedOptions = new ModelSelectedOption[_lstPositions.Count];
                _lstLimitations = lstLimitations;
            }

            public String Key
            {
                get { return _sKey; }
            }

            public String Title
            {
                get { return _sTitle; }
            }

            public ObservableCollection<ModelOptionGroupPosition> PositionList
            {
                get { return _lstPositions; }
            }

            public ModelSelectedOption[] SelectedOptions
            {
                get { return _arrSelectedOptions; }
            }

            public IList<IOPTION_LIMITATION> Limitations
            {
                get { return _lstLimitations; }
            }

            /// <summary>
            /// The title is what the item list displays for the entry.
            /// </summary>
            public override string ToString()
            {
                return _sTitle;
            }
        }


        internal WindowOldSelectOptions(List<ModelFinishedProduct> lstProducts, PELRIMEXProject objSelectionProject)
        {
            // InitializeComponent runs only after the groupings are built, so anything raised
            // while the controls load finds _lstGroups filled. The rule control owner, the
            // validation and the button state need the controls, so they come after.
            DialogAutoPositioner.AttachPositionerToWindow(this);
            InitializeObjects(lstProducts, objSelectionProject);
            InitializeComponent();
            ucRuleControl.SetOwner(this);
            StartSources();

            ValidateFullList();
            // The Apply button starts disabled, and IsApplied then reports true, so no pending
            // edit is written until the button is enabled again through EnableApply.
            DisableApply();
        }

        void InitializeObjects(List<ModelFinishedProduct> lstProducts, PELRIMEXProject objSelectionProject)
        {
            _objSelectionProject = objSelectionProject;

            _lstOriginalProducts = lstProducts;
            _lstProducts = new List<ModelFinishedProduct>();

            // Each product is cloned so that edits stay off the caller's objects until Apply
            // copies them over.
            foreach (ModelFinishedProduct objProduct in lstProducts)
                _lstProducts.Add(objProduct.Clone() as ModelFinishedProduct);

            _lstInfoProxies = new ObservableCollection<SelectionInfoAndProductPair>();

            CreateGroupingDictionaries();
        }


        void StartSources()
        {
            lstGroupItems.ItemsSource = _lstInfoProxies;
        }

        #region User Interface Actions


        private void lstGroupOptions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnGroupOptionsSelectionChanged();
        }

        private void lstGroupItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnGroupItemsSelectionChanged();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Pending edits are first written into the clones so that the comparison in
            // ApplyChanges sees them.
            ApplyTempChanges();
            ApplyChanges();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Closing does not call ApplyChanges, so only what Apply has already copied reaches
            // the originals.
            this.DialogResult = true;
            this.Close();
        }

        #endregion

        bool IsApplied()
        {
            // A disabled Apply button means nothing is pending; while the controls are not yet
            // built this returns false.
            return (null != btnApply && btnApply.IsEnabled == false);
        }

        public void EnableApply()
        {
            if (null != btnApply)
                btnApply.IsEnabled = true;
        }

        void DisableApply()
        {
            if (null != btnApply)
                btnApply.IsEnabled = false;
        }

        void ApplyChanges()
        {
            #region Copy changed finishes back to the originals


            // Clone i was made from original i in InitializeObjects, so both lists are walked by
            // the same index.
            for (int iProductIndex = 0; iProductIndex < _lstProducts.Count; iProductIndex++)
            {
                String sNewIdentifier = null;
                try
                {
                    sNewIdentifier = _lstProducts[iProductIndex].GenerateStringIdentifier(false);
                }
                catch (Exception ex)
                {
                    continue;
                }

                String sOldIdentifier = null;
                try
                {
                    sOldIdentifier = _lstOriginalProducts[iProductIndex].GenerateStringIdentifier(false);
                }
                catch (Exception ex)
                {

                }

                // If generating the clone's identifier throws, the product is left alone. If only
                // the original's identifier fails, it counts as an empty string and the clone's
                // value is written back.
                if (sNewIdentifier == null)
                    sNewIdentifier = String.Empty;
                if (sOldIdentifier == null)
                    sOldIdentifier = String.Empty;

                // The original takes the clone's finishes by parsing the clone's identifier
                // string, and is flagged as changed only when the two identifiers differ.
                if (sNewIdentifier != sOldIdentifier)
                {
                    _lstOriginalProducts[iProductIndex].ReadFinishesFromString(sNewIdentifier);
                    _lstOriginalProducts[iProductIndex].Changed = true;
                }
            }

            #endregion
            DisableApply();
        }

        void ApplyTempChanges()
        {
            if (!_bHasChanges)
                return;

            // _iSelectedGroupItem and _iSelectedGroup still point at the item shown in the rule
            // control, because the callers run this before moving them to the new selection.
            ProxySelectedInfo objProxyInfo = ((SelectionInfoAndProductPair)lstGroupItems.Items[_iSelectedGroupItem]).SelectedInfo;
            List<ModelFinishedProduct> lstProductToApply = _lstGroups[_iSelectedGroup][objProxyInfo.Key].FinishedProducts;

            for (int iPositionIndex = 0; iPositionIndex < objProxyInfo.PositionList.Count; iPositionIndex++)
            {
                // Every position is rewritten, not just the one that was edited, since SetChanges
                // keeps only a flag.
                objProxyInfo.SelectedOptions[iPositionIndex] = ucRuleControl.GetEditableSelectedOptionFromItem(iPositionIndex);

                foreach (ModelFinishedProduct objProduct in lstProductToApply)
                {
                    // Each product in the entry is given the same option object held in the proxy
                    // slot.
                    objProduct.SelectedOptions[iPositionIndex] = objProxyInfo.SelectedOptions[iPositionIndex];
                    objProduct.Changed = true;
                }
            }

            _bHasChanges = false;
            // The option change can alter whether any clone is complete, so all clones are checked
            // again.
            ValidateFullList();
        }

        /// <summary>
        /// Shows the error message and sets _bHasGlobalErrors when any clone is incomplete, and
        /// stops at the first one found.
        /// </summary>
        void ValidateFullList()
        {
            _bHasGlobalErrors = false;
            ltlErrorMessage.Visibility = Visibility.Collapsed;
            foreach (ModelFinishedProduct objModelProduct in _lstProducts)
            {
                // bImNull stays true only when every position is empty, and bImNotNull only when
                // every position is filled. For positions [option, null] both end false, which
                // counts as an error; all empty, all filled, or no positions at all pass.
                bool bImNull = true;
                bool bImNotNull = true;
                for (int iPositionIndex = 0; iPositionIndex < objModelProduct.SelectedOptions.Length; iPositionIndex++)
                {
                    if (null != objModelProduct.SelectedOptions[iPositionIndex])
                    {
                        // Walks the option down through its chosen sub-options. A level whose
                        // option has a sub-group but no chosen sub-option is an error and ends the
                        // whole check at once.
                        for (ISelectedOption objSelectedOption = objModelProduct.SelectedOptions[iPositionIndex]; objSelectedOption != null; objSelectedOption = objSelectedOption.SelectedSubOption)
                        {
                            // An option without a sub-group needs no further choice, so the walk
                            // ends there.
                            if (null == objSelectedOption.Option || null == objSelectedOption.Option.SubGroup)
                                break;
                            if (null == objSelectedOption.SelectedSubOption)
                            {
                                _bHasGlobalErrors = true;
                                ltlErrorMessage.Visibility = Visibility.Visible;
                                return;
                            }
                        }
                        bImNull = false;
                    }
                    else
                        bImNotNull = false;
                }
                if (bImNull == false && bImNotNull == false)
                {
                    _bHasGlobalErrors = true;
                    ltlErrorMessage.Visibility = Visibility.Visible;
                    break;
                }
            }
        }

        void ReadVisualEditorResultAndApply(String sTempPath)
        {
            // Handles are matched without regard to case; if two clones share a handle, the later
            // one in the list is the one kept in the map.
            Dictionary<String, ModelFinishedProduct> mapProdByHandle = new Dictionary<string, ModelFinishedProduct>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ModelFinishedProduct objProd in _lstProducts)
                if (null != objProd.Handle)
                    mapProdByHandle[objProd.Handle] = objProd;

            // Each product read back from the file at sTempPath hands its options string to the
            // clone with the same handle, and ApplyChanges then copies any difference onto the
            // originals.
            PELRIMEXProject objProject = PELRIMEXParser.Read(sTempPath);
            foreach (PELRIMEXProduct objProduct in objProject.GetProducts())
            {
                if (null != objProduct.Handle && mapProdByHandle.ContainsKey(objProduct.Handle))
                    mapProdByHandle[objProduct.Handle].ReadFinishesFromString(objProduct.OptionsNumber);
            }

            ApplyChanges();
        }

        void WriteSelectionProjectUpdated(String sProjectPath)
        {
            Dictionary<String, ModelFinishedProduct> mapProdByHandle = new Dictionary<string, ModelFinishedProduct>(StringComparer.InvariantCultureIgnoreCase);
            foreach (ModelFinishedProduct objProd in _lstProducts)
                if (null != objProd.Handle)
                    mapProdByHandle[objProd.Handle] = objProd;

            // The selection project is written to a temporary file and read back, and it is the
            // project read back that gets the new values and is written to sProjectPath.
            String sTempPath = Path.GetTempFileName();
            PELRIMEXParser.Write(_objSelectionProject, sTempPath);
            PELRIMEXProject objSelProject = PELRIMEXParser.Read(sTempPath);
            PELRIMEXProduct[] arrProducts = objSelProject.GetProducts();
            File.Delete(sTempPath);
            foreach (PELRIMEXProduct objProduct in arrProducts)
            {
                // As in ReadVisualEditorResultAndApply, products without a handle are skipped.
                if (null != objProduct.Handle && mapProdByHandle.ContainsKey(objProduct.Handle))
                {
                    // The options number is the clone's identifier and the description its text
                    // form, both generated with false as the argument.
                    objProduct.OptionsNumber = mapProdByHandle[objProduct.Handle].GenerateStringIdentifier(false);
                    objProduct.OptionsDescription = mapProdByHandle[objProduct.Handle].ToString(false, false);
                }
            }
            PELRIMEXParser.Write(objSelProject, sProjectPath);
        }

        void OpenVisualEditor(String sJaldeFenKilnPath, String sTempPath)
        {
            ProcessStartInfo objInfo = new ProcessStartInfo();
            objInfo.WorkingDirectory = Path.GetDirectoryName(sJaldeFenKilnPath);
            objInfo.FileName = sJaldeFenKilnPath;
            objInfo.WindowStyle = ProcessWindowStyle.Normal;
            // The program is started in its own folder with the word finish and the quoted
            // temporary path as arguments.
            objInfo.Arguments = "finish \"" + sTempPath + "\"";

            Process objProc = Process.Start(objInfo);

            // The calling thread is held here, checking every 100 milliseconds, until the started
            // program exits.
            while (!objProc.HasExited)
                Thread.Sleep(100);
        }

        void FillGroupItems(Dictionary<String, SelectionInfoAndProductPair> mapPairByKey)
        {
            _lstInfoProxies.Clear();

            ICollection<SelectionInfoAndProductPair> mapList = mapPairByKey.Values;
            // Entries are listed in title order, whatever order the dictionary holds them in.
            IList<SelectionInfoAndProductPair> lstList = (from objPair in mapList orderby objPair.SelectedInfo.Title select objPair).ToList();

            foreach (SelectionInfoAndProductPair objProxy in lstList)
                _lstInfoProxies.Add(objProxy);

            // Refilling drops the previous selection, so the next item change must not write
            // pending edits into an index of the new list.
            _iSelectedGroupItem = -1;
        }

        void CreateGroupingDictionaries()
        {
            // The four groupings are built over the same clones, so an edit made through one
            // grouping is seen in the others.
            _lstGroups = new SortedList<int, Dictionary<string, SelectionInfoAndProductPair>>();
            AddRuleGroupingDictionary(_lstGroups);
            AddPartNumberGroupingDictionary(_lstGroups);
            AddFullPNGroupingDictionary(_lstGroups);
            AddNotGroupedGroupingDictionary(_lstGroups);
        }

        void AddRuleGroupingDictionary(SortedList<int, Dictionary<string, SelectionInfoAndProductPair>> lstGroups)
        {
            lstGroups[0] = new Dictionary<string, SelectionInfoAndProductPair>(StringComparer.OrdinalIgnoreCase);

            String sKey = null;
            String sTitle = null;

            // Products without a rule are left out of every grouping.
            foreach (ModelFinishedProduct objFinishedProd in _lstProducts)
            {
                if (objFinishedProd.Product.Rule != null)
                {
                    // Library number and rule number are joined with no separator, and keys are
                    // compared without regard to case, so each library and rule pair gets one
                    // entry.
                    sKey = objFinishedProd.Product.Library.Number + objFinishedProd.Product.Rule.Number;
                    if (lstGroups[0].ContainsKey(sKey))
                    {
                        lstGroups[0][sKey].FinishedProducts.Add(objFinishedProd);
                        continue;
                    }
                    else
                    {
                        List<FinishedOptionGroupPosition> lstPositions = new List<FinishedOptionGroupPosition>();
                        // The positions and title come from the first product that has the key;
                        // later products with the same key are only added to its list.
                        FinishedItem.LoadRuleAndPositionInfo(objFinishedProd, lstPositions, out sTitle);
                        SelectionInfoAndProductPair objPair = new SelectionInfoAndProductPair(
                            new ProxySelectedInfo(
                                sKey,
                                sTitle,
                                new ObservableCollection<ModelOptionGroupPosition>(lstPositions.Cast<ModelOptionGroupPosition>()),
                                GetLimitations(objFinishedProd)
                                ),
                            new List<ModelFinishedProduct>()
                            );
                        
                        lstGroups[0].Add(sKey, objPair);
                        lstGroups[0][sKey].FinishedProducts.Add(objFinishedProd);
                    }
                }
            }
        }

        void AddPartNumberGroupingDictionary(SortedList<int, Dictionary<string, SelectionInfoAndProductPair>> lstGroups)
        {
            lstGroups[1] = new Dictionary<string, SelectionInfoAndProductPair>(StringComparer.OrdinalIgnoreCase);

            String sKey = null;
            String sTitle = null;

            foreach (ModelFinishedProduct objFinishedProd in _lstProducts)
            {
                if (objFinishedProd.Product.Rule != null)
                {
                    // The separator keeps the library number and the part number apart in the key.
                    sKey = objFinishedProd.Product.Library.Number + "|" + objFinishedProd.Product.PartNumber;
                    if (lstGroups[1].ContainsKey(sKey))
                    {
                        lstGroups[1][sKey].FinishedProducts.Add(objFinishedProd);
                        continue;
                    }
                    else
                    {
                        List<FinishedOptionGroupPosition> lstPositions = new List<FinishedOptionGroupPosition>();
                        FinishedItem.LoadRuleAndPositionInfo(objFinishedProd, lstPositions, out sTitle);
                        // The title from LoadRuleAndPositionInfo is replaced with the part number
                        // here, which is what the list shows for this grouping.
                        sTitle = objFinishedProd.Product.PartNumber;
                        SelectionInfoAndProductPair objPair = new SelectionInfoAndProductPair(
                            new ProxySelectedInfo(
                                sKey,
                                sTitle,
                                new ObservableCollection<ModelOptionGroupPosition>(lstPositions.Cast<ModelOptionGroupPosition>()),
                                GetLimitations(objFinishedProd)
                                ),
                            new List<ModelFinishedProduct>()
                            );

                        lstGroups[1].Add(sKey, objPair);
                        lstGroups[1][sKey].FinishedProducts.Add(objFinishedProd);
                    }
                }
            }
        }

        void AddFullPNGroupingDictionary(SortedList<int, Dictionary<string, SelectionInfoAndProductPair>> lstGroups)
        {
            lstGroups[2] = new Dictionary<string, SelectionInfoAndProductPair>(StringComparer.OrdinalIgnoreCase);

            String sKey = null;
            String sTitle = null;

            foreach (ModelFinishedProduct objFinishedProd in _lstProducts)
            {
                if (objFinishedProd.Product.Rule != null)
                {
                    // The full identifier, generated with true, is part of the key, so only
                    // products that share library and identifier fall into one entry.
                    sKey = objFinishedProd.Product.Library.Number + "|" + objFinishedProd.GenerateStringIdentifier(true);
                    if (lstGroups[2].ContainsKey(sKey))
                    {
                        lstGroups[2][sKey].FinishedProducts.Add(objFinishedProd);
                        continue;
                    }
                    else
                    {
                        List<FinishedOptionGroupPosition> lstPositions = new List<FinishedOptionGroupPosition>();
                        FinishedItem.LoadRuleAndPositionInfo(objFinishedProd, lstPositions, out sTitle);
                        sTitle = objFinishedProd.ToString();
                        SelectionInfoAndProductPair objPair = new SelectionInfoAndProductPair(
                            new ProxySelectedInfo(
                                sKey,
                                sTitle,
                                new ObservableCollection<ModelOptionGroupPosition>(lstPositions.Cast<ModelOptionGroupPosition>()),
                                GetLimitations(objFinishedProd)
                                ),
                            new List<ModelFinishedProduct>()
                            );

                        lstGroups[2].Add(sKey, objPair);
                        lstGroups[2][sKey].FinishedProducts.Add(objFinishedProd);
                    }
                }
            }
        }

        void AddNotGroupedGroupingDictionary(SortedList<int, Dictionary<string, SelectionInfoAndProductPair>> lstGroups)
        {
            lstGroups[3] = new Dictionary<string, SelectionInfoAndProductPair>(StringComparer.OrdinalIgnoreCase);

            String sKey = null;
            String sTitle = null;

            foreach (ModelFinishedProduct objFinishedProd in _lstProducts)
            {
                if (objFinishedProd.Product.Rule != null)
                {
                    // The handle alone is the key, so products with distinct handles each get
                    // their own entry. Dictionary keys cannot be null, so every product with a
                    // rule needs a handle here.
                    sKey = objFinishedProd.Handle;
                    if (lstGroups[3].ContainsKey(sKey))
                    {
                        lstGroups[3][sKey].FinishedProducts.Add(objFinishedProd);
                        continue;
                    }
                    else
                    {
                        List<FinishedOptionGroupPosition> lstPositions = new List<FinishedOptionGroupPosition>();
                        FinishedItem.LoadRuleAndPositionInfo(objFinishedProd, lstPositions, out sTitle);
                        sTitle = objFinishedProd.Product.PartNumber;
                        SelectionInfoAndProductPair objPair = new SelectionInfoAndProductPair(
                            new ProxySelectedInfo(
                                sKey,
                                sTitle,
                                new ObservableCollection<ModelOptionGroupPosition>(lstPositions.Cast<ModelOptionGroupPosition>()),
                                GetLimitations(objFinishedProd)
                                ),
                            new List<ModelFinishedProduct>()
                            );

                        lstGroups[3].Add(sKey, objPair);
                        lstGroups[3][sKey].FinishedProducts.Add(objFinishedProd);
                    }
                }
            }
        }

        IList<IOPTION_LIMITATION> GetLimitations(ModelFinishedProduct objFinishedProd)
        {
            // Limitations come from the service manager for the library's location, for the
            // product's rule.
            return ServiceManager.Current.GetManager(objFinishedProd.Product.Library.Location).OptionServices.GetLimitations(objFinishedProd.Product.Rule);
        }

        void LoadDefaultSelectedInfo(ProxySelectedInfo objInfo, List<ModelFinishedProduct> lstProducts)
        {
            // An empty product list leaves every slot as it was.
            if (lstProducts.Count > 0)
            {
                for (int iPositionIndex = 0; iPositionIndex < objInfo.PositionList.Count; iPositionIndex++)
                {
                    try
                    {
                        // The first product's options seed each slot and the position shown in the
                        // rule control; a position with no option is set to index -1.
                        objInfo.SelectedOptions[iPositionIndex] = lstProducts[0].EditableSelectedOptions[iPositionIndex] as ModelSelectedOption;
                        objInfo.PositionList[iPositionIndex].SetFirstSelectedOption(objInfo.SelectedOptions[iPositionIndex]);
                        if (objInfo.PositionList[iPositionIndex].GetFirstSelectedOption() == null)
                            objInfo.PositionList[iPositionIndex].PositionModel.SelectedOptionIndex = -1;

                        // Any later product with a different option number at this position clears
                        // the slot. For option numbers 5, 5, 7 the slot becomes null; for 5, 5, 5
                        // it keeps the first product's option.
                        for (int iIndex = 1; iIndex < lstProducts.Count; iIndex++)
                        {
                            ModelFinishedProduct objProduct = lstProducts[iIndex];
                            if (objProduct.SelectedOptions[iPositionIndex].Option.Number != objInfo.SelectedOptions[iPositionIndex].Option.Number)
                            {
                                objInfo.SelectedOptions[iPositionIndex] = null;
                                break;
                            }
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // A missing option anywhere in the comparison leaves the position with no
                        // selection at all.
                        objInfo.SelectedOptions[iPositionIndex] = null;
                        objInfo.PositionList[iPositionIndex].SetFirstSelectedOption(null);
                        objInfo.PositionList[iPositionIndex].PositionModel.SelectedOptionIndex = -1;
                    }
                }
            }
        }

        void OnGroupOptionsSelectionChanged()
        {
            this.Cursor = Cursors.Wait;

            // Pending edits are written before FillGroupItems clears the list and before
            // _iSelectedGroup moves, while both indexes still point at the edited item.
            if (_iSelectedGroupItem > -1 && !IsApplied())
                ApplyTempChanges();

            if (cboGroups.SelectedIndex > -1)
            {
                // The rule control is emptied because no item of the new grouping is selected yet.
                if (null != ucRuleControl)
                    ucRuleControl.ClearFinishPositions();

                FillGroupItems(_lstGroups[cboGroups.SelectedIndex]);
                _iSelectedGroup = cboGroups.SelectedIndex;
            }

            this.Cursor = Cursors.Arrow;
        }

        void OnGroupItemsSelectionChanged()
        {
            this.Cursor = Cursors.Wait;

            if (lstGroupItems.SelectedIndex > -1)
            {
                // SelectedIndex is already the new item here, but _iSelectedGroupItem is still the
                // old one, so the edits go to the item they were made on.
                if (_iSelectedGroupItem > -1 && !IsApplied())
                    ApplyTempChanges();
                FillCurrentGroupItemOptions();
            }

            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Needs a selected item and a chosen group; it loads the item's shared options, refreshes
        /// the limitations of each position, and then fills the rule control.
        /// </summary>
        void FillCurrentGroupItemOptions()
        {
            ProxySelectedInfo objInfo = ((SelectionInfoAndProductPair)lstGroupItems.SelectedItem).SelectedInfo;
            ObservableCollection<ModelOptionGroupPosition> lstCurrentPositions = objInfo.PositionList;
            List<ModelFinishedProduct> lstProducts = _lstGroups[_iSelectedGroup][objInfo.Key].FinishedProducts;

            LoadDefaultSelectedInfo(objInfo, lstProducts);

            if (null != lstCurrentPositions && lstCurrentPositions.Count > 0)
            {
                for (int iIndex = 0; iIndex < lstCurrentPositions.Count; iIndex++)
                {
                    ModelOptionGroupPosition objOptionGroupPosition = lstCurrentPositions[iIndex];
                    SelectionInfoAndProductPair objPair = (SelectionInfoAndProductPair)lstGroupItems.SelectedItem;
                    ucRuleControl.RefreshLimitations(objOptionGroupPosition, iIndex, lstCurrentPositions);
                }
            }
            ucRuleControl.FillFinishOptions(lstCurrentPositions);

            // Recorded last, so this index names the item whose options the rule control now
            // holds.
            _iSelectedGroupItem = lstGroupItems.SelectedIndex;
        }

        #region Event handling
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The pane widths are restored from the user settings before the window shows.
            grdMainContent.ColumnDefinitions[0].Width = ServiceMain.UserSettings.SelectFinishWindow_LeftPane_Width;
            grdMainContent.ColumnDefinitions[1].Width = ServiceMain.UserSettings.SelectFinishWindow_RightPane_Width;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The pane widths are saved on every close, including when the window is closed with
            // the Close button.
            ServiceMain.UserSettings.SelectFinishWindow_LeftPane_Width    = grdMainContent.ColumnDefinitions[0].Width;
            ServiceMain.UserSettings.SelectFinishWindow_RightPane_Width   = grdMainContent.ColumnDefinitions[1].Width;
            ServiceMain.UserSettings.Save();
        }

        #endregion

        #region IOptionRuleControlOwner Members

        /// <summary>
        /// Needs a selected item; it returns the limitations of that item's rule.
        /// </summary>
        public IList<IOPTION_LIMITATION> GetCurrentLimitations()
        {
            SelectionInfoAndProductPair objPair = (SelectionInfoAndProductPair)lstGroupItems.SelectedItem;
            return objPair.SelectedInfo.Limitations;
        }

        /// <summary>
        /// Any position edit marks the whole item as pending, and ApplyTempChanges then rewrites
        /// every position.
        /// </summary>
        public void SetChanges(int iPositionIndex)
        {
            _bHasChanges = true;
        }

        /// <summary>
        /// Reflects the last ValidateFullList run, not the unsaved state of the rule control.
        /// </summary>
        public bool HasGlobalErrors()
        {
            return _bHasGlobalErrors;
        }

        #endregion

        public void HideErrorMessage()
        {
            ltlErrorMessage.Visibility = Visibility.Collapsed;
        }

        public void ShowErrorMessage()
        {
            ltlErrorMessage.Visibility = Visibility.Visible;
        }
    }
}
