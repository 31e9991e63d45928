using System;

namespace PririNor.Database
{
	/// <summary>
	/// Database connection that hands out commands (stored procedure calls).
	/// </summary>
	public interface IXTADORDatabase
	{
		IXTADORDatabaseCommand GetCommand();
	}
}
