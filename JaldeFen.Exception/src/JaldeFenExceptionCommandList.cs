using System;

namespace JaldeFen.Exception
{
	/// <summary>
	/// Summary description for JaldeFenExceptionCommandList.
	/// </summary>
	internal class JaldeFenExceptionCommandList
	{
		/// <summary>
		/// A private constructor blocks instantiation; the class only holds a constant.
		/// </summary>
		private JaldeFenExceptionCommandList(){}

        /// <summary>
        /// Stored procedure name used for the localized message lookup.
        /// </summary>
        public static string MessageValueByKeyAndCulture {get {return "OFCSP_MESSAGE_BY_KEY_AND_CULTURE";}}
    } // class JaldeFenExceptionCommandList
} // namespace JaldeFen.Exception
