using System;

namespace PELRIMEX.Core.Services
{
	/// <summary>
	/// Represents the exception which is thrown in case of errors while initializing Location Manager.
	/// </summary>
	public class LocationManagerInitializingException : System.Exception
	{
		/// <summary>
		/// Only constructor, so callers always supply a message and inner cause.
		/// </summary>
		public LocationManagerInitializingException(string sMessage, Exception excInnerError): base(sMessage, excInnerError)
		{ }
	}
}
