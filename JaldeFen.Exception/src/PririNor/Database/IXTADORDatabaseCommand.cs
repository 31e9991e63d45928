using System;

namespace PririNor.Database
{
	/// <summary>
	/// One stored procedure call: start it, add its parameters, open it, then read the rows one
	/// by one and close it.
	/// </summary>
	public interface IXTADORDatabaseCommand
	{
		void StartCommand(string sCommand);
		void AddParameter(string sName, object objValue);
		void Open();
		/// <summary>
		/// Moves to the next row; false when there is none.
		/// </summary>
		bool Read();
		IXTADORDatabaseField FieldByName(string sFieldName);
		void Close();
	}

	/// <summary>
	/// A field of the current row.
	/// </summary>
	public interface IXTADORDatabaseField
	{
		string AsString { get; }
	}
}
