using System;
using System.IO;

namespace JaldeFen.Utilities.IO
{
	/// <summary>
	/// Text log files kept in the TEMP folder, one dated line per message.
	/// </summary>
	public static class BRAVAFENLog
	{
		public static void LogMessageToFile(string sMessage, string sFileName)
		{
			File.AppendAllText(GetLogPath(sFileName), DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + ": " + sMessage + Environment.NewLine);
		}

		public static FileStream GetLogMessageFile(string sFileName)
		{
			return new FileStream(GetLogPath(sFileName), FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
		}

		private static string GetLogPath(string sFileName)
		{
			return Path.Combine(Path.GetTempPath(), sFileName);
		}
	}
}
