using System;

namespace JaldeFen.Exception
{
	/// <summary>
	/// Summary description for JaldeFenExceptionParameterList.
	/// </summary>
	internal class JaldeFenExceptionParameterList
	{
		#region [ Constructors ]

		/// <summary>
		/// A private constructor blocks instantiation; the class only holds parameter names.
		/// </summary>
		private JaldeFenExceptionParameterList(){}

		#endregion [ Constructors ]

		#region [ Public Properties ]

        /// <summary>
        /// Parameter key
        /// </summary>
        public static string KeyParam {get {return "sCD_KEY";}}

        /// <summary>
        /// Parameter culture
        /// </summary>
        public static string CultureParam {get {return "sCD_CULTURE";}}

		#endregion [ Public Properties ]
	} // class JaldeFenExceptionParameterList
} // namespace JaldeFen.Exception
