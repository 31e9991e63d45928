using System;
using System.Reflection;
using System.Xml.Serialization;

namespace PririNor.Collections
{
	/// <summary>
	/// Abstract class which si the base of all data objects.
	/// </summary>
    [Serializable]
    public abstract class GSAItem
    {
        /// <summary>
        /// Starts as an empty key with a null value, so ID reads 0 until a value is set.
        /// </summary>
        protected GSKey _pkID;

		/// <summary>
		/// Stays null until the first optional property is added, and is skipped by serialization,
		/// so a deserialized item has none.
		/// </summary>
		[field: NonSerialized()]
		private GSProperty [] _lstExtraProperties = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public GSAItem()
        {
            ClearItem();
        }

		/// <summary>
		/// Nullify all the data in the object.
		/// </summary>
        private void ClearItem()
        {
			_pkID = new GSKey();
        }
        /// <summary>
        /// Create and return the copy of the current object.
        /// </summary>
        /// <returns>Copy of the current object</returns>
        public virtual GSAItem Copy()
        {
			// Builds a fresh instance of the runtime type through any parameterless constructor,
			// public or not; no field values are carried over.
			return (GSAItem)Activator.CreateInstance(GetType(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, null, null);
        }

		/// <summary>
		/// Sets a property with the name and value specified
		/// </summary>
		/// <param name="sPropName">Name of the property</param>
		/// <param name="objValue">Assigned value</param>
		public void SetOptionalProperty(string sPropName, object objValue)
		{
			// Either failure path below means the name is absent and the value is appended.
			try
			{
				GetOptionalProperty(sPropName).Value = objValue;
			}
			catch (BRAVAFENPropertyListNotLoadedException )
			{
				// Raised when the extra property list has not been created yet.
				AddNewProperty(sPropName, objValue);
			}
			catch (NullReferenceException )
			{
				// Raised when the list exists but holds no property with that name, because the
				// lookup returns null.
				AddNewProperty(sPropName, objValue);
			}
		}

		/// <summary>
		/// Adds a new property into the list
		/// </summary>
		/// <param name="sPropName">Name of the property</param>
		/// <param name="objValue">Value of the property</param>
		private void AddNewProperty(string sPropName, object objValue)
		{
			// Stays 0 when the list is still null, so the first add builds a one-slot array.
			int iLength = 0;
			try
			{
				iLength = _lstExtraProperties.Length;
			}
			catch 
			{
			}
			// Grows by exactly one slot per add; adding n properties copies about n*n/2 references
			// in total.
			GSProperty[] lstProperty = new GSProperty[iLength + 1];
			for (int i = 0; i < iLength; i++)
			{
				lstProperty[i] = _lstExtraProperties[i];
			}
			GSProperty objProperty = new GSProperty(sPropName, objValue);
			lstProperty[iLength] = objProperty;
			_lstExtraProperties = lstProperty;
		}

		/// <summary>
		/// Returns the property with the name specified
		/// </summary>
		/// <param name="sPropName">Name of the property</param>
		/// <returns>Property with the name specified</returns>
		public GSProperty GetOptionalProperty(string sPropName)
		{
			try
			{
				// A null list throws here and is turned into BRAVAFENPropertyListNotLoadedException
				// below.
				int iExtraCount = _lstExtraProperties.Length;
				for (int i = 0; i < iExtraCount; i++)
				{
					GSProperty objProperty = _lstExtraProperties[i];
					// Names match case-sensitively and the first match wins.
					if (objProperty.Name == sPropName)
					{
						return objProperty;
					}
				}
			}
			catch (NullReferenceException e)
			{
				throw new BRAVAFENPropertyListNotLoadedException(e);
			}
			return null;
		}

		public virtual void StartLoading()
		{
		}

		public virtual void StopLoading()
		{
		}

		/// <summary>
		/// Returns or Sets the current key object
		/// </summary>
		public GSKey Key
		{
			get
			{
				return _pkID;
			}
			set
			{
				_pkID = value;
			}
		}

		/// <summary>
		/// Reads the key as an integer, giving 0 when the value is null or cannot be converted;
		/// setting it stores a boxed int in the current key.
		/// </summary>
		public virtual int ID
		{
			get
			{
				return _pkID.AsInteger();
			}
			set
			{
				_pkID.Value = value;
			}
		}
	}
}
