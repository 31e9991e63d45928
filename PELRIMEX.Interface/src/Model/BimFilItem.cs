/*
 * Models for a filtered element list and its column filters. BimFilItem holds one element row and
 * raises change notifications for its text fields. BimFilColumn is a filter column: a header, a
 * sort direction and a list of BimFilColumnItem check entries, of which the first is a select-all
 * entry. Each entry keeps a reference to its column so that its Value setter can keep select-all
 * and the other entries in step. The column reaches the parent view model to register itself and
 * to open the shared filter popup bound to itself.
 */
using System;
using PELRIMEX.Common.Interface.Models;
using System.Windows.Controls;
using System.Windows.Input;
using PELRIMEX.Common.Interface.General.Command;
using PELRIMEX.Interface.UI.ViewModel;
using System.Collections.ObjectModel;
using PELRIMEX.Interface.Properties;

namespace PELRIMEX.Interface.Model
{
	/// <summary>
	/// One element row; the constructor assigns through the property setters, so every field raises
	/// its notification even while the object is being built.
	/// </summary>
	public class BimFilItem : NotifyPropertyChangedBase
	{
		#region 字段
		private BimFilItem_TYPE _enType;
		private String _sWorkset;
		private String _sSite;
		private String _sLevel;
		private String _sName;
		private Object _objItem;
		#endregion

		#region 构造函数
		public BimFilItem(BimFilItem_TYPE enItemType, String sWorkset, String sSite, String sLevel, String sName)
		{
			EnType = enItemType;
			Workset = sWorkset;
			Site = sSite;
			Level = sLevel;
			Name = sName;
		}
		#endregion

		#region 属性
		public BimFilItem_TYPE EnType
		{
			set
			{
				_enType = value;
				// Type is computed from _enType, so it is notified here too; without this a
				// binding to Type would keep showing the old text.
				FirePropertyChanged("EnType");
				FirePropertyChanged("Type");
			}
			get
			{
				return _enType;
			}
		}
		public String Type
		{
			get
			{
				// The returned strings are fixed English text, and any enum value not listed gives
				// "None".
				switch (_enType)
				{
					case BimFilItem_TYPE.Door:
						return "Door";
					case BimFilItem_TYPE.Window:
						return "Window";
					case BimFilItem_TYPE.Wall:
						return "Wall";
					case BimFilItem_TYPE.Other:
						return "Other";
					case BimFilItem_TYPE.Area:
						return "Area";
					case BimFilItem_TYPE.Beam:
						return "Beam";
					case BimFilItem_TYPE.Room:
						return "Room";
					case BimFilItem_TYPE.Column:
						return "Column";
					default:
						return "None";
				}
			}
		}
		public String Workset
		{
			set
			{
				_sWorkset = value;
				FirePropertyChanged("Workset");
			}
			get
			{
				return _sWorkset;
			}
		}
		public String Site
		{
			set
			{
				_sSite = value;
				FirePropertyChanged("Site");
			}
			get
			{
				return _sSite;
			}
		}
		public String Level
		{
			set
			{
				_sLevel = value;
				FirePropertyChanged("Level");
			}
			get
			{
				return _sLevel;
			}
		}
		public String Name
		{
			set
			{
				_sName = value;
				FirePropertyChanged("Name");
			}
			get
			{
				return _sName;
			}
		}
		/// <summary>
		/// The setter raises no notification, so bindings to ObjItem do not refresh when it
		/// changes.
		/// </summary>
		public Object ObjItem
		{
			set
			{
				_objItem = value;
			}
			get
			{
				return _objItem;
			}
		}
		#endregion
	}
	/// <summary>
	/// One check entry in a column filter; _objFather must not be null, because the Value setter
	/// walks its LstItem.
	/// </summary>
	public class BimFilColumnItem : NotifyPropertyChangedBase
	{
		private string _sName;
		private bool _bVal;
		private bool _bIsSelectAll;
		private BimFilColumn _objFather;
		/// <summary>
		/// The fields are written directly, so construction raises no notification and does not
		/// propagate to select-all.
		/// </summary>
		public BimFilColumnItem(string sName, bool bVal, BimFilColumn objFather)
		{
			_sName = sName;
			_bVal = bVal;
			_objFather = objFather;
		}
		public string Name
		{
			set
			{
				_sName = value;
				FirePropertyChanged("Name");
			}
			get
			{
				return _sName;
			}
		}
		/// <summary>
		/// Setting the select-all item's value pushes the new value to every other item, and
		/// clearing any other item also clears select-all. Setting the same value again only raises
		/// the notification.
		/// </summary>
		public bool Value
		{
			set
			{
				if (_bVal == value)
				{
					FirePropertyChanged("Value");
					return;
				}
				_bVal = value;
				// _bVal is already updated before this loop, so nested sets that come back to this
				// item stop at the equality check. For example, with select-all, A and B all true,
				// setting A to false finds the checked select-all entry and clears it, and B stays
				// true. Setting select-all to true instead sets A and B to true one by one.
				foreach (BimFilColumnItem oItem in _objFather.LstItem)
				{
					if (IsSelectAll)
					{
						if (!oItem.IsSelectAll)
							oItem.Value = value;
					}
					else
					{
						if (oItem.IsSelectAll && oItem.Value && !value)
						{
							// The flag is cleared around the inner set so that clearing select-all
							// does not also clear every other item.
							oItem.IsSelectAll = false;
							oItem.Value = false;
							oItem.IsSelectAll = true;
						}
					}

				}
				FirePropertyChanged("Value");
			}
			get
			{
				return _bVal;
			}
		}
		/// <summary>
		/// A role flag with no notification; CreateBimFilColumn sets it once, and the Value setter
		/// briefly clears it.
		/// </summary>
		public bool IsSelectAll
		{
			get
			{
				return _bIsSelectAll;
			}
			set
			{
				_bIsSelectAll = value;
			}
		}
	}
	public class BimFilColumn : NotifyPropertyChangedBase
	{
		/// <summary>
		/// 列类型
		/// </summary>
		private BimFilColumn_TYPE _enType;

		/// <summary>
		/// 值类型
		/// </summary>
		private BimFilColumnValue_TYPE _enValueType;

		private String sHeaderName;
		private ObservableCollection<BimFilColumnItem> lstItem;


		/// <summary>
		/// The value null means the column is unsorted, and ArrowFormat then returns an empty path.
		/// </summary>
		private System.Nullable<bool> _bIsAcsending = null;

		/// <summary>
		/// Supplies the LstBimFilColumn list this column joins and the shared popup that ShowFilter
		/// opens.
		/// </summary>
		private MainWinBimFilVM _objParent;

		/// <summary>
		/// Does not add a select-all entry or register with the parent; only CreateBimFilColumn
		/// does both.
		/// </summary>
		public BimFilColumn(BimFilColumn_TYPE enType,MainWinBimFilVM objParent)
		{
			_enType = enType;
			_enValueType = BimFilColumnValue_TYPE.enString;
			lstItem = new ObservableCollection<BimFilColumnItem>();
			_objParent = objParent;
		}


		public static BimFilColumn CreateBimFilColumn(BimFilColumn_TYPE enType, MainWinBimFilVM objParent)
		{
			BimFilColumn objReturn = new BimFilColumn(enType, objParent);
			// A column type that is not listed keeps the string value type and leaves HeaderName
			// null.
			switch (enType)
			{
				case BimFilColumn_TYPE.Type:
					objReturn.EnValueType = BimFilColumnValue_TYPE.enString;
					objReturn.HeaderName = Resources.txtBimFilTypeColumn;
					break;
				case BimFilColumn_TYPE.Workset:
					objReturn.EnValueType = BimFilColumnValue_TYPE.enString;
					objReturn.HeaderName = Resources.txtBimFilWorksetColumn;
					break;
				case BimFilColumn_TYPE.Site:
					objReturn.EnValueType = BimFilColumnValue_TYPE.enString;
					objReturn.HeaderName = Resources.txtBimFilSiteColumn;
					break;
				case BimFilColumn_TYPE.Level:
					objReturn.EnValueType = BimFilColumnValue_TYPE.enString;
					objReturn.HeaderName = Resources.txtBimFilLevelColumn;
					break;
				case BimFilColumn_TYPE.Name:
					objReturn.EnValueType = BimFilColumnValue_TYPE.enString;
					objReturn.HeaderName = Resources.txtBimFilNameColumn;
					break;
				default:
					break;
			}
			// Every column starts with one select-all item, and AddColumnItem and FilterByName
			// skip it. The column also adds itself to the parent's list, so calling this twice
			// gives two columns.
			BimFilColumnItem objItem = new BimFilColumnItem(Resources.txtBimFilSelectAll, false, objReturn);
			objItem.IsSelectAll = true;
			objReturn.LstItem.Add(objItem);
			objParent.LstBimFilColumn.Add(objReturn);
			return objReturn;
		}


		public BimFilColumn_TYPE ColType
		{
			get
			{
				return _enType;
			}
			set
			{
				_enType = value;
			}
		}

		public BimFilColumnValue_TYPE EnValueType
		{
			set
			{
				_enValueType = value;
			}
			get
			{
				return _enValueType;
			}
		}

		public String HeaderName
		{
			set
			{
				sHeaderName = value;
			}
			get
			{
				return sHeaderName;
			}
		}
		/// <summary>
		/// Replacing the list raises no notification, and the new list has no select-all entry
		/// unless the caller adds one.
		/// </summary>
		public ObservableCollection<BimFilColumnItem> LstItem
		{
			set
			{
				lstItem = value;
			}
			get
			{
				return lstItem;
			}
		}
		public bool? IsAcsending
		{
			set
			{
				_bIsAcsending = value;
				FirePropertyChanged("IsAcsending");
				FirePropertyChanged("ArrowFormat");
			}
			get
			{
				return _bIsAcsending;
			}
		}
		/// <summary>
		/// Returns WPF path markup for a small triangle: ascending has its apex at 10,5 above the
		/// base, and descending has its apex at 10,10 below the base.
		/// </summary>
		public string ArrowFormat
		{
			get
			{
				if ((IsAcsending == true) && (IsAcsending.HasValue))
				{
					return "M 5,10 L 15,10 L 10,5 L 5,10";
				}
				else if ((IsAcsending == false) && (IsAcsending.HasValue))
				{
					return "M 5,5 L 10,10 L 15,5 L 5,5";
				}
				else {
					return "";
				}
			}
		}
		/// <summary>
		/// Returns false and adds nothing when a non-select-all item with the same name already
		/// exists; the comparison is ordinal and case-sensitive.
		/// </summary>
		public bool AddColumnItem(string sName, bool bVal)
		{
			bool bEnable = true;
			foreach (BimFilColumnItem objItem in LstItem)
			{
				if (!objItem.IsSelectAll && objItem.Name == sName)
				{
					bEnable = false;
					break;
				}
			}
			if (bEnable)
			{
				this.LstItem.Add(new BimFilColumnItem(sName, bVal, this));
			}
			return bEnable;
		}

		/// <summary>
		/// The match is exact and case-sensitive, and the state of select-all is ignored. For
		/// example, a name with no entry, or an entry that is unchecked, gives false even when
		/// select-all is checked.
		/// </summary>
		public bool FilterByName(string sName)
		{
			bool bCheck = false;
			foreach (BimFilColumnItem objItem in LstItem)
			{
				if (!objItem.IsSelectAll && objItem.Name == sName && objItem.Value)
				{
					bCheck = true;
					break;
				}
			}
			return bCheck;
		}

		/// <summary>
		/// Only a DockPanel header can place the shared popup; any other parameter leaves it closed
		/// and returns false.
		/// </summary>
		public bool ShowFilter(object param)
		{
			if (param is DockPanel)
			{
				DockPanel objInnerParam = param as DockPanel;
				this._objParent.DlgCurrentBimFilter.CurrentPopup.PlacementTarget = objInnerParam;
				// The popup is shared by all columns, so switching DataContext makes it show this
				// column's entries.
				this._objParent.DlgCurrentBimFilter.CurrentPopup.DataContext = this;
				// Copies the header's Width property, not its rendered ActualWidth.
				this._objParent.DlgCurrentBimFilter.CurrentPopup.Width = objInnerParam.Width;
				this._objParent.DlgCurrentBimFilter.CurrentPopup.IsOpen = true;
				return true;
			}
			else
			{
				return false;
			}
		}

		public virtual ICommand icmdHeaderFilterClick
		{
			get
			{
				// A new command is returned on each get.
				return new ParamICommand() { Function = ShowFilter };
			}
		}


	}
}
