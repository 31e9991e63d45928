using System;
using System.Collections;
using System.Reflection;
using System.ComponentModel;

namespace PririNor.Collections
{
	/// <summary>
	/// List which makes the collection capable of sorting and searching.
	/// </summary>
    [Serializable]
    public class GSDataList : GSList
    {
        private ListSortDirection _objListSortDirection;
        /// <summary>
        /// Constructor
        /// </summary>
        public GSDataList() 
            : base() 
        { 
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="objOwner">Objec that owns the collection</param>
        public GSDataList(GSAItem objOwner) 
            : base(objOwner) 
        { 
        }


		/// <summary>
		/// Compares two objects to ensure that they match
		/// </summary>
		/// <param name="objData">First object</param>
		/// <param name="objSearchValue">Second object</param>
		/// <returns>Whether two objecs match or not</returns>
		protected bool Compare(object objData, object objSearchValue)
        {
            bool bSame = false;
            // A null matches only a null.
            if (objData == null || objSearchValue == null)
            {
                bSame = (objData == objSearchValue);
            }
            else
            {
                bool bString = objData is String;
                // Only strings and value types can be compared; anything else throws
                // ArgumentException.
                if (objData.GetType().IsValueType || bString)
                {
                    if (bString)
                    {
                        //Compare Strings
                        string sData = ((string)objData).ToLower();
                        // With a string on the data side the search value must also be a string,
                        // or the cast throws.
                        string sSearchValue = ((string)objSearchValue).ToLower();
                        bSame = (sData == sSearchValue);
                    }
                    else
                    {
                        //Compare Value types
                        string sData = objData.ToString().ToLower();
                        // Value types match by their lower-case text, so 5 matches "5" and the int
                        // 5 matches the long 5.
                        string sSearchValue = objSearchValue.ToString().ToLower();
                        bSame = (sData == sSearchValue);
                    }
                }
                else
                {
                    throw new ArgumentException("Objects must be a value type!");
                }
            }
            return bSame;
        }

		/// <summary>
		/// Compares two objects to ensure that they match. It compares subsets also.
		/// </summary>
		/// <param name="objData">First object</param>
		/// <param name="objSearchValue">Second object</param>
		/// <returns>Whether two objecs match or not</returns>
		private bool ComparePartialKey(object objData, object objSearchValue)
        {
            bool bSame = false;
            if (objData == null || objSearchValue == null)
            {
                bSame = (objData == objSearchValue);
            }
            else
            {
                bool bString = objData is String;
                if (objData.GetType().IsValueType || bString)
                {
                    if (bString)
                    {
                        //Compare Strings
                        string sData = ((string)objData).ToLower();
                        string sSearchValue = ((string)objSearchValue).ToLower();
                        // Matches when the search text is a case-insensitive prefix, e.g. "ab"
                        // matches "Abc"; an empty search text matches any non-null value.
                        bSame = (sSearchValue.Length <= sData.Length) && (sData.Substring(0, sSearchValue.Length) == sSearchValue);
                    }
                    else
                    {
                        //Compare Value types
                        string sData = objData.ToString().ToLower();
                        string sSearchValue = objSearchValue.ToString().ToLower();
                        bSame = (sSearchValue.Length <= sData.Length) && (sData.Substring(0, sSearchValue.Length) == sSearchValue);
                    }
                }
                else
                {
                    throw new ArgumentException("Objects must be a value type!");
                }
            }
            return bSame;
        }

		/// <summary>
		/// Checks whether the required key exists or not
		/// </summary>
		/// <param name="iID">Given key</param>
		/// <returns>True if exists, false if it doesn't</returns>
		public virtual bool Contains(int iID)
        {
            GSAItem objItem = FindByID(iID);
            return (objItem != null);
        }

		/// <summary>
		/// Finds the object with the required key
		/// </summary>
		/// <param name="iID">Required key</param>
		/// <returns>Required object</returns>
		private GSAItem FindByID(int iID)
        {
            for (int i = 0; i < _objItemList.Count; i++)
            {
                GSAItem objItem = (GSAItem)_objItemList[i];
                // Compares against the integer form of each key, so items without a valid key all
                // match 0.
                if (objItem.ID == iID)
                {
                    return objItem;
                }
            }
            return null;
        }

		/// <summary>
		/// Finds the index of the object whose property starts with the required key
		/// </summary>
		/// <param name="sPropertyName">Name of the key property</param>
		/// <param name="objKey">Required key</param>
		/// <returns>Index of the required object</returns>
		public virtual int FindByPartialKey(string sPropertyName, object objKey)
        {
            // The property is looked up on the first item's type, so every item must have it; a
            // missing name throws NullReferenceException.
            Type objType = GetElementType();
            for (int i = 0; i < _objItemList.Count; i++)
            {
                object objItem = _objItemList[i];
                if (ComparePartialKey(objType.GetProperty(sPropertyName).GetValue(objItem, null), objKey))
                {
                    // Returns the first matching index, the same as i unless an earlier slot holds
                    // an equal item.
                    return _objItemList.IndexOf(objItem);
                }
            }
            return -1;
        }

		/// <summary>
        /// Define the element in the object
		/// </summary>
		/// <returns>Type of the properties</returns>
		public override Type GetElementType()
        {
            if (Count > 0)
            {
                return _objItemList[0].GetType();
            }
            // The fallback name only resolves when a type with exactly that name is found, and
            // gives null otherwise.
            return Type.GetType("PririNor.Collection.GSAItem");
        }

		/// <summary>
		/// Finds the object's index with the required key
		/// </summary>
		/// <param name="iID">Required key</param>
		/// <returns>Required object</returns>
		public virtual int IndexOf(int iID)
        {
            for (int i = 0; i < _objItemList.Count; i++)
            {
                GSAItem objItem = (GSAItem)_objItemList[i];
                if (objItem.ID == iID)
                {
                    return i;
                }
            }
            return -1;
        }

		/// <summary>
		/// Finds the object with the required key
		/// </summary>
		/// <param name="sPropertyName">Name of the key property</param>
		/// <param name="objKey">Required key</param>
		/// <returns>Required object</returns>
		public virtual int Find(string sPropertyName, object objKey)
        {
            Type objType = GetElementType();
            for (int i = 0; i < _objItemList.Count; i++)
            {
                object objItem = _objItemList[i];
                if (Compare(objType.GetProperty(sPropertyName).GetValue(objItem, null), objKey))
                {
                    return _objItemList.IndexOf(objItem);
                }
            }
            return -1;
        }

		/// <summary>
		/// Based on a given sorting criteria, it sorts the collection
		/// </summary>
		/// <param name="sPropertyName">Name of the key property</param>
		/// <param name="objDirection">Sorting criteria</param>
		public virtual void Sort(string sPropertyName, ListSortDirection objDirection)
        {
            object objItem = null;
            if (Count > 0)
            {
                objItem = _objItemList[0];
            }
            if (objItem != null)
            {
                _objListSortDirection = objDirection;
				GSDataCompare objCompare = new GSDataCompare(sPropertyName);
                // ArrayList.Sort is unstable, so items with equal values can change order.
                _objItemList.Sort(objCompare);
                if (objDirection == ListSortDirection.Descending)
                {
                    // Descending order reverses the ascending result, so null values end up last.
                    _objItemList.Reverse();
                }
            }
        }

		/// <summary>
		/// Copies the contents of the list
		/// </summary>
		/// <param name="objSource">List to be copied</param>
		public void Copy(GSDataList objSource)
		{
			// Shallow copy: both lists share the same item instances afterwards.
			_objItemList = (ArrayList) objSource._objItemList.Clone();
		}

		/// <summary>
		/// Adds an item into the list
		/// </summary>
		/// <param name="objNewItem">Item to be added</param>
		public new void Add(GSAItem objNewItem)
        {
            _objItemList.Add(objNewItem);
        }

		/// <summary>
		/// Define the Item property with respect to the index
		/// </summary>
		/// <param name="iIndex">Index specified</param>
		/// <returns>Item with respect to the index</returns>
		public new GSAItem this[int iIndex]
        {
            get { return (GSAItem)_objItemList[iIndex]; }
            set { _objItemList[iIndex] = value; }
        }
    }
}
