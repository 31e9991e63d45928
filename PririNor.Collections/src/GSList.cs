using System;
using System.Collections;
using System.Collections.Generic;

namespace PririNor.Collections
{
	/// <summary>
	/// Abstract class of the collection
	/// </summary>
    [Serializable]
	public abstract class GSList : IList
	{
		#region IList Members


		public System.Collections.IEnumerator GetEnumerator()
		{
			return _objItemList.GetEnumerator();
		}

		public void CopyTo(Array objArray, int iCount)
		{
			_objItemList.CopyTo(objArray, iCount);
		}

		public int Count
		{
			get { return _objItemList.Count; }
		}

		public bool IsSynchronized
		{
			get { return _objItemList.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return _objItemList.SyncRoot; }
		}
		#endregion

		#region Private and Protected class members
		/// <summary>
		/// Holds the items in insertion order; the non-generic IList members accept any object,
		/// which the typed indexer then fails to cast.
		/// </summary>
		protected ArrayList _objItemList;
        protected GSAItem _objOwner;
		#endregion

        #region Bulk operations
		/// <summary>
		/// Constructor
		/// </summary>
		public GSList()
		{
			_objItemList = new ArrayList();
            _objOwner = null;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="objOwner">Owner of the collection</param>
        public GSList(GSAItem objOwner)
        {
            _objItemList = new ArrayList();
            _objOwner = objOwner;
        }

		/// <summary>
		/// Palce holder for adding items
		/// </summary>
		/// <param name="objNewItem">Items to be added</param>
		public void Add(GSAItem objNewItem)
		{
			_objItemList.Add(objNewItem);
		}
		#endregion

		/// <summary>
		/// Clear the collection
		/// </summary>
		public void Clear()
		{
			_objItemList.Clear();
		}

		/// <summary>
		/// Finds the object with the required key
		/// </summary>
		/// <param name="objKey">Required key</param>
		/// <returns>Required object</returns>
		private GSAItem FindByKey(GSKey objKey)
		{
			for (int i = 0; i < _objItemList.Count; i++)
			{
				GSAItem objItem = (GSAItem)_objItemList[i];
				// GSKey does not override Equals, so the key values are compared: a key object
				// holding an equal value matches too.
				if (Equals(objKey.Value, objItem.Key.Value))
				{
					return objItem;
				}
			}
			return null;
		}
		/// <summary>
		/// Define the Item property with respect to the index
		/// </summary>
		/// <param name="iIndex">Index specified</param>
		/// <returns>Item with respect to the index</returns>
		public GSAItem this[int iIndex]
		{
            get { return (GSAItem)_objItemList[iIndex]; }
            set { _objItemList[iIndex] = value; }
		}

		/// <summary>
		/// Define the key property
		/// </summary>
		/// <param name="objKey">Key of the collection</param>
		/// <returns>Item with respect to the index</returns>
		public GSAItem this[GSKey objKey]
        {
            get { return FindByKey(objKey); }
        }

		/// <summary>
		/// Returns or sets the owner of the collection
		/// </summary>
		public GSAItem Owner
		{
			get
			{
				return _objOwner;
			}
			set
			{
				_objOwner = value;
			}
		}

		/// <summary>
		/// Define the element in the object
		/// </summary>
		/// <returns>Type of the properties</returns>
		public virtual Type GetElementType()
		{
			if (Count > 0)
			{
				return _objItemList[0].GetType();
			}
			// An unqualified name that resolves to no type, giving null for an empty list.
			return Type.GetType("GSAItem");
		}

		/// <summary>
		/// Create and return the DataTable
		/// </summary>
		/// <returns>DataTable of the object</returns>
		public System.Data.DataTable GetDataTable()
		{
			return GSCollectionConverter.ConvertToDataTable(this);
		}

		#region IList Members

		public bool IsReadOnly
		{
			get { return _objItemList.IsReadOnly; }
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				return this[index];
			}
			set
			{
				// Throws InvalidCastException when the value is not a GSAItem.
				this[index] = (GSAItem) value;
			}
		}

		public void RemoveAt(int index)
		{
			_objItemList.RemoveAt(index);
		}

		public void Insert(int index, object value)
		{
			_objItemList.Insert(index, value);
		}

		public void Remove(object value)
		{
			_objItemList.Remove(value);
		}

		public bool Contains(object value)
		{
			return _objItemList.Contains(value);
		}

		public bool Contains(GSKey value)
		{
			GSAItem objItem = FindByKey(value);
			return (objItem != null);
		}

		public int IndexOf(object value)
		{
			return _objItemList.IndexOf(value);
		}

		/// <summary>
		/// Matches by key value, the same way as FindByKey.
		/// </summary>
		public int IndexOf(GSKey value)
		{
			for (int i = 0; i < _objItemList.Count; i++)
			{
				GSAItem objItem = (GSAItem)_objItemList[i];
				if (Equals(value.Value, objItem.Key.Value))
				{
					return i;
				}
			}
			return -1;
		}

		int System.Collections.IList.Add(object value)
		{
			// Adds without a type check, unlike the typed Add.
			return _objItemList.Add(value);
		}

		public bool IsFixedSize
		{
			get
			{
				return _objItemList.IsFixedSize;
			}
		}
		#endregion

	}
}
