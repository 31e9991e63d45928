using System;

namespace PririNor.Collections
{
	/// <summary>
	/// Key of the object
	/// </summary>
    [Serializable]
	public class GSKey
	{
		#region Private and Protected class members
		/// <summary>
		/// True exactly when the value is not null.
		/// </summary>
		protected bool _bIsValid;
		protected object _objValue;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public GSKey()
		{
			_objValue = null;
			_bIsValid = false;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="objValue">Value of the key</param>
		public GSKey(object objValue)
		{
			// Sets the value through the property so validity is worked out from it.
			Value = objValue;
		}

		#endregion


		/// <summary>
		/// Returns the key value in integer form
		/// </summary>
		/// <returns>Integer form of the key</returns>
		public virtual int AsInteger()
		{
			int iValue = 0;
			try
			{
				// Any failure, such as text that is not a number or an overflow, gives 0.
				iValue = Convert.ToInt32(Value);
			}
			catch
			{
			}
			return iValue;
		}
		/// <summary>
		/// Returns or sets the current value of the key
		/// </summary>
		public virtual object Value
		{
			get
			{
				return _objValue;
			}
			set
			{
				_objValue = value;
				_bIsValid = (_objValue != null);
			}
		}

		/// <summary>
		/// Returns validity
		/// </summary>
		public virtual bool IsValid
		{
			get
			{
				return _bIsValid;
			}
		}
	}
}
