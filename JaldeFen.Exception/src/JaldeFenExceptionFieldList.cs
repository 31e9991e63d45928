using System;

namespace JaldeFen.Exception
{
	/// <summary>
	/// Summary description for JaldeFenExceptionFieldList.
	/// </summary>
	internal class JaldeFenExceptionFieldList
	{
		#region [ Constructors ]

		/// <summary>
		/// A private constructor blocks instantiation; only the static column name is used.
		/// </summary>
		private JaldeFenExceptionFieldList(){}

		#endregion [ Constructors ]

		#region [ Public Properties ]

        /// <summary>
        /// Message description value field
        /// </summary>
        public static string MessageDescriptionValueField {get {return "DS_MESSAGE";}}

		#endregion [ Public Properties ]
	} // class JaldeFenExceptionFieldList
} // namespace JaldeFen.Exception
