using System;
using System.Collections.Generic;

namespace PririNor.Collections
{
	/// <summary>
	/// Handles the case where the property is not in the List
	/// </summary>
	public class BRAVAFENPropertyListNotLoadedException : Exception
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="objInner">Inner exception</param>
		public BRAVAFENPropertyListNotLoadedException(Exception objInner)
			: base("Property not found.",objInner)
		{
		}
	}
}
