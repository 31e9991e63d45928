/*
 * Drives a filter window over BimFilItem rows using five filter columns: type, workset, site,
 * level and name. AddBimFilItem appends an item, registers each of its values with the matching
 * column, and rebuilds the filtered list. ReloadFilteredList keeps an item only when every
 * column's FilterByName accepts that item's value. SendToBom closes the window, gathers the
 * PELRIMEXProduct items from the filtered list into a new PELRIMEXProject and opens a quick
 * schedule for it. Each column is created with a reference back to this view model.
 */
using System;
using System.Collections.ObjectModel;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Interface.Model;
using System.Windows.Input;
using PELRIMEX.Common.Interface.General.Command;
using System.Windows;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Interface.UI.ViewModel
{
    public class MainWinBimFilVM : NotifyPropertyChangedBase
    {
        ObservableCollection<BimFilItem> _lstBimFilItem;
        ObservableCollection<BimFilItem> _lstBimFilItemFiltered;
        ObservableCollection<BimFilColumn> _lstBimFilColumn;

        WindowBimFilter _dlgCurrentBimFilter;

        BimFilColumn _colType;
        BimFilColumn _colWorkset;
        BimFilColumn _colSite;
        BimFilColumn _colLevel;
        BimFilColumn _colName;

        bool _bIsProfessionalOrTrial;
        /// <summary>
        /// Window handle passed to RunQuickSchedule along with the project.
        /// </summary>
        IntPtr _winOwner;

        DialogMode _enDlgMode;

        #region Constructor
        /// <summary>
        /// The dialog mode is fixed here and exposed read-only through EnDlgMode.
        /// </summary>
        public MainWinBimFilVM(DialogMode DlgMode)
        {
            _enDlgMode = DlgMode;
            _lstBimFilItem = new ObservableCollection<BimFilItem>();
            _lstBimFilItemFiltered = new ObservableCollection<BimFilItem>();
            _lstBimFilColumn = new ObservableCollection<BimFilColumn>();

            _colType = BimFilColumn.CreateBimFilColumn(BimFilColumn_TYPE.Type, this);
            _colWorkset = BimFilColumn.CreateBimFilColumn(BimFilColumn_TYPE.Workset, this);
            _colSite = BimFilColumn.CreateBimFilColumn(BimFilColumn_TYPE.Site, this);
            _colLevel = BimFilColumn.CreateBimFilColumn(BimFilColumn_TYPE.Level, this);
            _colName = BimFilColumn.CreateBimFilColumn(BimFilColumn_TYPE.Name, this);
        }
        #endregion Constructor

        #region Properties
        /// <summary>
        /// The setter raises no notification and does not touch the columns or the filtered list.
        /// </summary>
        public ObservableCollection<BimFilItem> LstBimFilItem
        {
            get
            {
                return _lstBimFilItem;
            }
            set
            {
                _lstBimFilItem = value;
            }
        }

        public ObservableCollection<BimFilColumn> LstBimFilColumn
        {
            get
            {
                return _lstBimFilColumn;
            }
            set
            {
                _lstBimFilColumn = value;
            }
        }

        /// <summary>
        /// ReloadFilteredList replaces this collection instead of clearing it, so bindings rely on
        /// the notification it raises to pick up the new instance.
        /// </summary>
        public ObservableCollection<BimFilItem> LstBimFilItemFiltered
        {
            get { return _lstBimFilItemFiltered; }
        }

        /// <summary>
        /// The value must not be null, since the setter writes its DataContext.
        /// </summary>
        public WindowBimFilter DlgCurrentBimFilter
        {
            get { return _dlgCurrentBimFilter; }
            set
            {
                _dlgCurrentBimFilter = value;
                _dlgCurrentBimFilter.DataContext = this;
            }
        }

        public BimFilColumn ColType
        {
            get { return _colType; }
            set
            {
                _colType = value;
            }
        }

        public BimFilColumn ColWorkset
        {
            get { return _colWorkset; }
            set
            {
                _colWorkset = value;
            }
        }

        public BimFilColumn ColSite
        {
            get { return _colSite; }
            set
            {
                _colSite = value;
            }
        }

        public BimFilColumn ColLevel
        {
            get { return _colLevel; }
            set
            {
                _colLevel = value;
            }
        }

        public BimFilColumn ColName
        {
            get { return _colName; }
            set
            {
                _colName = value;
            }
        }

        public bool IsProfessionalOrTrial
        {
            get
            {
                return _bIsProfessionalOrTrial;
            }
            set
            {
                _bIsProfessionalOrTrial = value;
            }
        }

        public IntPtr WinOwner
        {
            get { return _winOwner; }
            set { _winOwner = value; }
        }

        public DialogMode EnDlgMode
        {
            get
            {
                return _enDlgMode;
            }
        }
        #endregion
        #region Methods

        #region BimFilItem
        /// <summary>
        /// Add BimFilItem and associate it to the ColumnBimFitl, and Filter it
        /// </summary>
        public void AddBimFilItem(BimFilItem objBimFilItem)
        {
            // Every add rebuilds the filtered list by scanning all items, so adding n items one at
            // a time runs the scan n times.
            _lstBimFilItem.Add(objBimFilItem);
            _colType.AddColumnItem(objBimFilItem.Type, true);
            _colWorkset.AddColumnItem(objBimFilItem.Workset, true);
            _colSite.AddColumnItem(objBimFilItem.Site, true);
            _colLevel.AddColumnItem(objBimFilItem.Level, true);
            _colName.AddColumnItem(objBimFilItem.Name, true);
            ReloadFilteredList();
        }
        #endregion BimFilItem

        #region FilteredBimFilItemList
        /// <summary>
        /// Filter and fill LstBimFilItemFiltered
        /// </summary>
        public void ReloadFilteredList()
        {
            // A new collection is built on every call and announced at the end, so a binding never
            // sees a half-filled list.
            _lstBimFilItemFiltered = new ObservableCollection<BimFilItem>();
            foreach (BimFilItem objItem in LstBimFilItem)
            {
                // && stops at the first column that rejects a value, so an item is kept only when
                // all five columns accept it.
                if (_colType.FilterByName(objItem.Type) &&
                    _colWorkset.FilterByName(objItem.Workset) &&
                    _colSite.FilterByName(objItem.Site) &&
                    _colLevel.FilterByName(objItem.Level) &&
                    _colName.FilterByName(objItem.Name)
                    )
                {
                    _lstBimFilItemFiltered.Add(objItem);
                }
            }
            FirePropertyChanged("LstBimFilItemFiltered");
        }
        #endregion FilteredBimFilItem

        #region SendBimFilItemToBOM
        /// <summary>
        /// Send the filtered products to a quick schedule
        /// </summary>
        public void SendToBom()
        {
            // The window is closed before the project is built. Filtered items whose ObjItem is
            // not a PELRIMEXProduct are left out of the schedule.
            DlgCurrentBimFilter.Close();
            PELRIMEXProject objProject = new PELRIMEXProject();
            foreach (BimFilItem objItem in LstBimFilItemFiltered)
            {
                if (objItem.ObjItem is PELRIMEXProduct)
                {
                    objProject.AddProduct(objItem.ObjItem as PELRIMEXProduct);
                }
            }
            WindowController.RunQuickSchedule(WinOwner, objProject, objProject.Name, IsProfessionalOrTrial);
        }
        #endregion SendBimFilItemToBOM

        #endregion Methods

        #region ICommand
        /// <summary>
        /// Each read of the property builds a new command.
        /// </summary>
        public virtual ICommand icmdSendToBom
        {
            get
            {
                return new RelayCommand(new Action(() =>
                {
                    SendToBom();
                }));
            }
        }
        #endregion ICommand
    }
}
