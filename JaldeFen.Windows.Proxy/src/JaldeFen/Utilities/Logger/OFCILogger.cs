using System;
using System.IO;

namespace JaldeFen.Utilities.Logger
{
	/// <summary>
	/// A log that messages, errors and steps are written to, and that can be read back, cleaned
	/// or deleted.
	/// </summary>
	public interface OFCILogger
	{
		void LogMessage(string sMessage);
		void LogError(string sErrorUniqueID, Exception excError, string sExtraErrorDetails);
		void LogError(string sErrorUniqueID, Exception excError);
		void LogStep(OFCILogStep objStep);
		void LogDump(OFCILogStep[] arrSteps);
		Stream GetLogFile();
		void CleanLogFile();
		void DeleteLogFile();
	}

	/// <summary>
	/// One step of a process; it is logged through its ToString.
	/// </summary>
	public interface OFCILogStep
	{
	}
}
