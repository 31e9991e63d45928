/*
 * Drives a WPF dialog that edits a list of ParameterModel items held by a CompilerContextManager.
 * LoadParameters fills the list, construction type, table and family-instance ids and the update
 * flag from FSRService's load hook, and replaces the context with the one the hook fills. The
 * Close command sends the same values back through the save hook and then raises RequestClose.
 * Add, edit and remove open a WindowFSRItem dialog or act on a ListView's selection, then raise
 * change notification for LstParameterItems. CreateTable calls the create hook until one call
 * reports success and uses the update hook after that; Export writes the list to a CSV file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using PELRIMEX.Common.Interface.General.Command;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Interface.Model.FSR.Exporter;
using PELRIMEX.Interface.Model.FSR.FunctionCompiler;
using PELRIMEX.Common.Interface.PELRIMEXCloudService;
using System.Windows;
using PELRIMEX.Interface.Services;

namespace PELRIMEX.Interface.UI.ViewModel
{
    /// <summary>
    /// View model for the parameter dialog. It holds the parameter list and the table and
    /// family-instance ids, and reads and writes them through the FSRService hooks when the
    /// dialog loads and closes.
    /// </summary>
    public class FSRMainVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Set through DlgMain so the window's DataContext becomes this view model; the
        /// parameterless constructor leaves it null until DlgMain is assigned.
        /// </summary>
        private WindowFSR _dlgMain;
        private CompilerContextManager _oContext;
        private RelayCommand _cmdExport;
        private RelayCommand _cmdCreateTable;
        private int _iSelectedConstructionType;
        private ParameterModel _objParamModel;
        private List<string> _lstConstructionType;

        /// <summary>
        /// Opaque ids that only the FSRService hooks read or replace; they are passed by ref, so a
        /// hook call can overwrite them in place.
        /// </summary>
        private object _oTableId;
        private object _oFamilyInstanceId;
        private string _sBtnTableName;
        /// <summary>
        /// True once a table exists; it makes createTable call the update hook instead of the
        /// create hook, and goes with the update label on the button.
        /// </summary>
        private bool _bIsTableUdpate;

        #region Constructors
        /// <summary>
        /// Leaves DlgMain unset, so the window must assign DlgMain for its bindings to reach this
        /// instance.
        /// </summary>
        public FSRMainVM()
        {
            _cmdExport = new RelayCommand(export, canExport);
            _cmdCreateTable = new RelayCommand(createTable, canCreateTable);
            _oContext = new CompilerContextManager();
            _oTableId = null;
            _oFamilyInstanceId = null;
            _sBtnTableName = Properties.Resources.btnCreateTable;
            _bIsTableUdpate = false;

            InitializeConstructionType();
        }

        /// <summary>
        /// dlgMain must not be null, because the DlgMain setter writes its DataContext.
        /// </summary>
        public FSRMainVM(WindowFSR dlgMain)
        {
            _cmdExport = new RelayCommand(export, canExport);
            _cmdCreateTable = new RelayCommand(createTable, canCreateTable);
            _oContext = new CompilerContextManager();

            this.DlgMain = dlgMain;
            _oTableId = null;
            _oFamilyInstanceId = null;
            _sBtnTableName = Properties.Resources.btnCreateTable;
            _bIsTableUdpate = false;

            InitializeConstructionType();
        }

        #endregion Constructors

        /// <summary>
        /// Splits the resource on ';' and drops empty pieces, so "A;;B;" gives the two entries "A"
        /// and "B".
        /// </summary>
        private void InitializeConstructionType()
        {
            string sParameterConstructionType = Properties.Resources.enumConstructionType;
            string[] sParts = sParameterConstructionType.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            _lstConstructionType = new List<string>();
            foreach (string sPart in sParts)
            {
                _lstConstructionType.Add(sPart);
            }
        }

        public WindowFSR DlgMain
        {
            get { return _dlgMain; }
            set
            {
                _dlgMain = value;
                _dlgMain.DataContext = this;
            }
        }

        /// <summary>
        /// LoadParameters can replace _oContext, so members read the context through this accessor
        /// and always see the current one.
        /// </summary>
        private CompilerContextManager Context
        {
            get { return _oContext; }
        }

        /// <summary>
        /// Returns the context's own collection; after LoadParameters swaps the context this is a
        /// different instance, which is why each change raises notification for this property so
        /// bindings read it again.
        /// </summary>
        public ObservableCollection<ParameterModel> LstParameterItems
        {
            get { return Context.ParameterItems; }
        }

        #region SelectedContructionType
        /// <summary>
        /// Raises no change notification; LoadParameters writes the backing field directly through
        /// ref.
        /// </summary>
        public int SelectedConstructionType
        {
            get { return _iSelectedConstructionType; }
            set { _iSelectedConstructionType = value; }
        }
        #endregion SelectedContructionType

        #region Table ID
        public object TableId
        {
            get { return _oTableId; }
            set { _oTableId = value; }
        }
        #endregion Table ID

        #region Family Instance ID
        public object FamilyInstanceId
        {
            get { return _oFamilyInstanceId; }
            set { _oFamilyInstanceId = value; }
        }
        #endregion Family Instance ID

        #region Button Label
        /// <summary>
        /// Of the properties here, the only setter that notifies, so the button text updates when
        /// the label switches from create to update.
        /// </summary>
        public string BtnTableName
        {
            get { return _sBtnTableName; }
            set
            {
                _sBtnTableName = value;
                FirePropertyChanged("BtnTableName");
            }
        }
        #endregion Button Label

        #region Is Table Already exists
        public bool IsTableUdpate
        {
            get { return _bIsTableUdpate; }
            set { _bIsTableUdpate = value; }
        }
        #endregion Is Table Already exists

        /// <summary>
        /// ViewModel to Select when clase dialog
        /// </summary>
        public ParameterModel ObjParamModelToSelect
        {
            get { return _objParamModel; }
            set { _objParamModel = value; }
        }

        /// <summary>
        /// True whenever ObjParamModelToSelect holds a model.
        /// </summary>
        public bool DoSelectAfterCloses
        {
            get { return _objParamModel != null; }
        }

        public List<string> LstConstructionType
        {
            get { return _lstConstructionType; }
            set { _lstConstructionType = value; }
        }

        public void UpdateProjectValuesLinkedWithObjects()
        {
            foreach (ParameterModel parameter in LstParameterItems)
            {
                parameter.UpdateValuesIfIsLinked();
            }
        }

        /// <summary>
        /// The new item is added only when the item dialog returns true; notification is raised
        /// even after a cancel.
        /// </summary>
        private void AddItem()
        {
            WindowFSRItem dlg = new WindowFSRItem();
            dlg.Owner = _dlgMain;
            dlg.ShowDialog();
            if (dlg.DialogResult == true)
            {
                Context.AddParameterItem(dlg.BindingParaModel);
            }
            FirePropertyChanged("LstParameterItems");
        }

        public void RebuildAll()
        {
            Context.RebuildAll();
            FirePropertyChanged("LstParameterItems");
        }

        /// <summary>
        /// The command parameter must be the ListView; only its first selected item is edited.
        /// </summary>
        private bool EditItem(object objParam)
        {
            ListView lstView = objParam as ListView;
            if (lstView.SelectedItems.Count < 1)
                return false;
            return EditItem(lstView.SelectedItems[0] as ParameterModel);
        }

        /// <summary>
        /// The dialog edits a clone, so a cancel leaves the original untouched. On OK the values
        /// are copied back into the same instance, which keeps its place in the collection, and
        /// then the context is rebuilt.
        /// </summary>
        public bool EditItem(ParameterModel objParamModel)
        {
            if (objParamModel == null)
                return false;

            WindowFSRItem dlg = new WindowFSRItem(objParamModel.Clone());
            dlg.Owner = _dlgMain;
            dlg.ShowDialog();

            if (dlg.DialogResult == true)
            {
                objParamModel.CopyFrom(dlg.BindingParaModel);
                FirePropertyChanged("LstParameterItems");
                Context.RebuildAll();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the ListView as parameter and removes every selected parameter in one call.
        /// </summary>
        private bool RemoveItem(object objParam)
        {
            ListView lstView = objParam as ListView;
            if (lstView.SelectedItems.Count < 1)
                return false;

            // The selection is copied into a separate list before removing, so the removal does
            // not iterate SelectedItems while it changes.
            List<ParameterModel> lstParamsToDelete = new List<ParameterModel>();
            foreach (ParameterModel objParamItem in lstView.SelectedItems)
            {
                if (objParamItem != null && objParamItem is ParameterModel)
                {
                    lstParamsToDelete.Add(objParamItem as ParameterModel);
                }
            }
            int iIndex = lstView.SelectedIndex;

            Context.RemParameterItem(lstParamsToDelete);
            FirePropertyChanged("LstParameterItems");


            // Reapplies the old index, so the row that moved into the removed row's position
            // becomes selected.
            lstView.SelectedIndex = iIndex;
            return true;
        }

        #region Download/Load Parameters
        /// <summary>
        /// Clears the context, converts each FSRParameter, then hands the whole list to the context
        /// at once.
        /// </summary>
        public void SetParameterList(FSRParameter[] arrParameters)
        {
            IList<ParameterModel> lstParamToLoad = new List<ParameterModel>();
            Context.ClearParameters();
            foreach (FSRParameter objParamService in arrParameters)
            {
                lstParamToLoad.Add(GetParameterModel(objParamService));
            }
            Context.SetParameters(lstParamToLoad);
            FirePropertyChanged("LstParameterItems");
        }

        /// <summary>
        /// The rule, unit and selection type are cast from the service values to the local enums;
        /// DefaultValue becomes Value and DefaultProjectValue becomes ProjectValue.
        /// </summary>
        private ParameterModel GetParameterModel(FSRParameter objParameter)
        {
            return new ParameterModel()
            {
                Name = objParameter.Name,
                Rule = (FSRRule)objParameter.Rule,
                Unit = (FSRUnits)objParameter.Unit,
                SelectionType = (FSRSelection)objParameter.SelectionType,
                Value = objParameter.DefaultValue,
                ProjectValue = objParameter.DefaultProjectValue
            };
        }
        #endregion Download/Load Parameters

        /// <summary>
        /// Does nothing when no load hook is assigned; otherwise the hook fills a fresh context,
        /// which then replaces the current one.
        /// </summary>
        public void LoadParameters()
        {
            if (FSRService.OnLoadExstensibleStorage != null)
            {

                IList<ParameterModel> lstParameters = new List<ParameterModel>();
                CompilerContextManager oContext = new CompilerContextManager();

                bool bReview = false;
                // The hook writes the construction type, the table ids and the update flag
                // straight into the fields through ref.
                FSRService.OnLoadExstensibleStorage(ref lstParameters, ref _iSelectedConstructionType, ref oContext, ref _oTableId, ref _oFamilyInstanceId, ref _bIsTableUdpate, out bReview);

                // The label is only switched to update here, never back to create.
                if (IsTableUdpate) { BtnTableName = Properties.Resources.btnUpdateTable; }

                _oContext = oContext;
                // Rebuilds the newly assigned context and notifies, so the list binding moves to
                // its collection.
                RebuildAll();
            }
        }

        #region ICommands
        /// <summary>
        /// Each read of the property builds a new command.
        /// </summary>
        public virtual ICommand icmdAddItem
        {
            get
            {
                return new RelayCommand(new Action(() =>
                {
                    AddItem();
                }));
            }
        }

        public virtual ICommand icmdEditItem
        {
            get
            {
                return new ParamICommand() { Function = EditItem };
            }
        }

        public virtual ICommand icmdRemove
        {
            get
            {
                return new ParamICommand() { Function = RemoveItem };
            }
        }
        #endregion ICommands

        #region Close

        /// <summary>
        /// Raised only after the save hook has run.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Built on first read and cached in _cmdRequestClose.
        /// </summary>
        public ICommand Close
        {
            get
            {
                return _cmdRequestClose
                    ?? (_cmdRequestClose = new RelayCommand(() =>
                    {
                        Cancel();
                    }));
            }
        }

        RelayCommand _cmdRequestClose;
        private void Cancel()
        {
            OnRequestClose();
        }

        private void OnRequestClose()
        {
            // An empty list is saved too, so removed parameters stay removed. Saving happens before
            // RequestClose so it completes before anyone handling the close runs.
            if (FSRService.OnSaveExstensibleStorage != null)
            {
                bool bReview = false;
                FSRService.OnSaveExstensibleStorage(LstParameterItems.ToList(), this.SelectedConstructionType, this.TableId, this.FamilyInstanceId, this.IsTableUdpate, out bReview);
            }

            EventHandler handler = this.RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion CloseComand

        #region Exportar
        /// <summary>
        /// Comand to export
        /// </summary>
        public ICommand Export
        {
            get { return _cmdExport; }
        }

        /// <summary>
        /// Runs only with at least one parameter; the save dialog starts with the txtDocument
        /// resource as file name and offers CSV only.
        /// </summary>
        void export()
        {
            if (canExport())
            {
                // configure save file dialog box

                string sFilterCSV = "CSV Files|*.csv";

                Microsoft.Win32.SaveFileDialog dlgSaveFile = new Microsoft.Win32.SaveFileDialog();
                dlgSaveFile.FileName = GetCurrentDocumentName();
                dlgSaveFile.Filter = sFilterCSV;
                dlgSaveFile.FilterIndex = 1;

                // show save file dialog box
                bool? result = dlgSaveFile.ShowDialog();

                // process save file dialog box result
                if (result == true)
                {
                    int filterIndex = dlgSaveFile.FilterIndex;
                    FSRExporter exporter;
                    exporter = null;
                    int filter = filterIndex;
                    {
                        //All
                        exporter = new FSRExporter(new FSRExporterCSV(LstParameterItems.ToList()));
                    }

                    string fileName = dlgSaveFile.FileName;

                    // A failed CanExport shows an error message; if Export itself returns false,
                    // no message is shown.
                    if (exporter.CanExport())
                    {
                        if (exporter.Export(fileName))
                        {
                            MessageBox.Show(string.Format(PELRIMEX.Interface.Properties.Resources.msgExportSuccess, fileName), PELRIMEX.Interface.Properties.Resources.txtFSRTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                    else
                    {
                        MessageBox.Show(PELRIMEX.Interface.Properties.Resources.msgErrorExport, PELRIMEX.Interface.Properties.Resources.txtFSRTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private string GetCurrentDocumentName()
        {
            try
            {
                return PELRIMEX.Interface.Properties.Resources.txtDocument;
            }
            catch
            {
                return PELRIMEX.Interface.Properties.Resources.txtDocument;
            }
        }

        /// <summary>
        /// Export is enabled only while the list holds at least one item.
        /// </summary>
        bool canExport()
        {
            return LstParameterItems != null && LstParameterItems.Count > 0;
        }
        #endregion Exportar

        #region Create Table
        /// <summary>
        /// Command to create or update the table
        /// </summary>
        public ICommand CreateTable
        {
            get { return _cmdCreateTable; }
        }

        /// <summary>
        /// The create hook is used only while IsTableUdpate is false. When it reports bReview true,
        /// the flag and label flip, so later calls go to the update hook. If the create hook is
        /// unassigned, the update hook runs even when IsTableUdpate is false.
        /// </summary>
        void createTable()
        {
            if (canCreateTable())
            {
                if (FSRService.OnCreateTable != null && !IsTableUdpate)
                {
                    bool bReview = false;
                    FSRService.OnCreateTable(LstParameterItems.ToList(), ref _oTableId, ref _oFamilyInstanceId, out bReview);
                    if (bReview)
                    {
                        this.BtnTableName = Properties.Resources.btnUpdateTable;
                        this.IsTableUdpate = true;
                    }
                }
                else if (FSRService.OnUpdateTable != null)
                {
                    bool bReview = false;
                    FSRService.OnUpdateTable(LstParameterItems.ToList(), ref _oTableId, ref _oFamilyInstanceId, out bReview);
                }

            }
        }

        /// <summary>
        /// Same rule as canExport: at least one parameter is needed.
        /// </summary>
        bool canCreateTable()
        {
            return LstParameterItems != null && LstParameterItems.Count > 0;
        }
        #endregion Create Table
    }
}
