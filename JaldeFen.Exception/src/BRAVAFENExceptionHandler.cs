using System;
using PririNor.Database;

namespace JaldeFen.Exception
{
	/// <summary>
	/// BRAVAFEN exception handler.
	/// </summary>
	public class BRAVAFENExceptionHandler
	{
		/// <summary>
		/// Shared by all callers; it must be set through InitializeDatabase before the first
		/// lookup, or GetCommand fails on a null reference.
		/// </summary>
		private static IXTADORDatabase _objDatabase;

        #region [ Static Methods ]

		/// <summary>
		/// Initialize database object.
		/// </summary>
		/// <param name="objDatabase">Database object</param>
		public static void InitializeDatabase(IXTADORDatabase objDatabase)
		{
			_objDatabase = objDatabase;
		}	// InitializeDatabase

		/// <summary>
		/// Get localized message.
		/// </summary>
		/// <param name="sKey">message key</param>
		/// <param name="sCultureName">culture name</param>
		public static string GetLocalizedMessage(string sKey, string sCultureName)
		{
			// Parameters are added before the try block, so a failure there escapes without the
			// connection error wrapping or Close.
			IXTADORDatabaseCommand objCommand = _objDatabase.GetCommand();
            // start command
            objCommand.StartCommand(JaldeFenExceptionCommandList.MessageValueByKeyAndCulture);
            // parameter inputs
			objCommand.AddParameter(JaldeFenExceptionParameterList.KeyParam, sKey);
            objCommand.AddParameter(JaldeFenExceptionParameterList.CultureParam, sCultureName);
			// Any error while opening or reading is reported as DatabaseConnectionError, with the
			// cause kept as the inner exception.
			try
			{
				objCommand.Open();
				// Only the first row is used; any further rows are ignored.
				if (objCommand.Read()) 
				{
					return objCommand.FieldByName(JaldeFenExceptionFieldList.MessageDescriptionValueField).AsString;
				}	// if
			}
			catch(System.Exception e)
			{
				throw new BRAVAFENDatabaseConnectionErrorException(e);
			}
			finally
			{	// close communication
				// Runs on the return path as well, so the command is closed before the message
				// goes back to the caller.
				objCommand.Close();
			}	// try-catch-finally
			// message does not exists
			throw new BRAVAFENItemDoesNotExistsException();
		}	// GetLocalizedMessage
        #endregion [ Static Methods ]
	}	// class BRAVAFENExceptionHandler
}	// namespace JaldeFen.Exception
