/*
 * Appends timestamped entries (messages, steps, step dumps and nested exception reports) to one
 * log file, and can also return, empty or delete that file. Every file access happens inside a
 * SingleGlobalInstance built from the app id, after WaitInfinite returns, so loggers sharing an id
 * access the file under the same object. The public log methods only build strings. Write is the
 * one place that appends them, and error text comes from GetErrorFormatted, which recurses through
 * inner exceptions.
 */
#region NAMESPACE

using System;
using System.IO;
using System.Text;

using JaldeFen.Utilities.Logger;

using OblaDex.Core.Model;

#endregion

namespace OblaDex.Core.Utils
{
	public class MutexFileLogger : OFCILogger
	{
		public const string G_S_LOG_APP_ID = "ServiceLogger";

		#region  PROTECTED CONSTANTS
		
		protected const string CONST_S_TAB_VALUE = "\t";
		protected const string CONST_S_NEW_LINE_SYMBOL = "\r\n";
		protected const string CONST_S_MESSAGE_FORMAT = "{0}: {1}";

		protected const string CONST_S_DATE_FORMAT = "yyyy/MM/dd HH:mm:ss";
	
		#endregion
		
		#region  DEFINEs

		private const string CONST_S_STEP_MESSAGE_FORMAT = "STEP - {0}";
		private const string CONST_S_DUMP_HEADER = "STEP DUMP";
		private const string CONST_S_SINGLE_STEP_FORMAT = CONST_S_NEW_LINE_SYMBOL + CONST_S_TAB_VALUE + "#{0}: {1}";
		private const string CONST_S_ERROR_MESSAGE_START = "Error ID - {0}" + CONST_S_NEW_LINE_SYMBOL + "ERROR LOG START";
		private const string CONST_S_ERROR_MESSAGE_END = CONST_S_NEW_LINE_SYMBOL + "ERROR LOG END";

		private const string CONST_S_INNER_ERROR_MESSAGE_FORMAT
			= CONST_S_NEW_LINE_SYMBOL + CONST_S_TAB_VALUE + "Type: {0}"
			  + CONST_S_NEW_LINE_SYMBOL + CONST_S_TAB_VALUE + "Message: {1}"
			  + CONST_S_NEW_LINE_SYMBOL + CONST_S_TAB_VALUE + "Source: {2}"
			  + CONST_S_NEW_LINE_SYMBOL + CONST_S_TAB_VALUE + "Stack: {3}";

		private const string CONST_S_INNER_ERROR_PREFIX = "INNER ";
		private const string CONST_S_INNER_ERROR_START = "{0}ERROR START";
		private const string CONST_S_INNER_ERROR_END = "{0}ERROR END";
	
		#endregion
	
		#region  ATTRIBUTES

		private readonly string _sFile;
		/// <summary>
		/// Key for the SingleGlobalInstance; it is separate from the file path, so two loggers
		/// sharing an id wait on the same object even for different files.
		/// </summary>
		private readonly string _sAppId;
		
		#endregion
		
		#region  CONSTRUCTORs

		/// <summary>
		/// constructor
		/// </summary>
		public MutexFileLogger(string sFilePath, string sAppId)
		{
			_sFile = sFilePath;
			_sAppId = sAppId;
		}

		#endregion
		
		#region  PRIVATE METHODs

		/// <summary>
		/// Opens the file in append mode on every call, which creates it if it is missing. The
		/// writer is closed before the lock object is disposed.
		/// </summary>
		private void Write(string sText)
		{
			using (SingleGlobalInstance objLock = new SingleGlobalInstance(_sAppId))
			{
				objLock.WaitInfinite();
				using (StreamWriter objStreamWriter = new StreamWriter(_sFile, true))
				{
					objStreamWriter.WriteLine(sText);
					objStreamWriter.Close();
				}
			}
		}

		/// <summary>
		/// Builds one indented block per exception level. For example, the top level gets prefix ""
		/// and tabs "\t" and prints "ERROR START"; its inner exception gets "INNER " and "\t\t" and
		/// prints "INNER ERROR START".
		/// </summary>
		private string GetErrorFormatted(Exception excCurrentError, string sInnerPrefix, string sInnerTabs)
		{
			StringBuilder sbError = new StringBuilder();

			try
			{
				// StackTrace is null for an exception that was never thrown, so Replace throws
				// here and the catch retries with an empty stack. The "\n" replacement indents
				// continuation lines of the stack.
				sbError.AppendFormat(CONST_S_INNER_ERROR_MESSAGE_FORMAT, excCurrentError.GetType().ToString(), excCurrentError.Message, excCurrentError.Source, excCurrentError.StackTrace.Replace("\n", "\n" + CONST_S_TAB_VALUE));
			}

			catch (NullReferenceException)
			{
				sbError.AppendFormat(CONST_S_INNER_ERROR_MESSAGE_FORMAT, excCurrentError.GetType().ToString(), excCurrentError.Message, excCurrentError.Source, string.Empty);
			}

			// Colocar las pestañas
			sbError.Replace(CONST_S_TAB_VALUE, sInnerTabs);

			// Agregar nuevos niveles
			sbError.Insert(0, CONST_S_NEW_LINE_SYMBOL + sInnerTabs + string.Format(CONST_S_INNER_ERROR_START, sInnerPrefix));

			// The inner block is appended before this level's END line, so nested blocks sit
			// inside their parent.
			if (excCurrentError.InnerException != null)
			{
				sbError.Append(GetErrorFormatted(excCurrentError.InnerException, sInnerPrefix + CONST_S_INNER_ERROR_PREFIX, sInnerTabs + CONST_S_TAB_VALUE));
			}

			sbError.Append(CONST_S_NEW_LINE_SYMBOL + sInnerTabs + string.Format(CONST_S_INNER_ERROR_END, sInnerPrefix));

			// regresai el error formateado
			return sbError.ToString();
		}
		
		#endregion
		
		#region  PUBLIC METHODs

		public void LogMessage(string sMessage)
		{
			Write(string.Format(CONST_S_MESSAGE_FORMAT, DateTime.Now.ToString(CONST_S_DATE_FORMAT), sMessage));
		}

		public void LogError(string sErrorUniqueID, Exception excError, string sExtraErrorDetails)
		{
			string sInnerPrefix = string.Empty;
			// Starts at one tab, so the first exception block is already indented under the
			// header.
			string sInnerTabs = CONST_S_TAB_VALUE;

			StringBuilder sbError = new StringBuilder(string.Format(CONST_S_ERROR_MESSAGE_START, sErrorUniqueID));

			// Extra details go on their own line. If they are null, nothing is added, not even a
			// blank line.
			if (sExtraErrorDetails != null)
			{
				sbError.Append(CONST_S_NEW_LINE_SYMBOL + sExtraErrorDetails);
			}

			sbError.Append(GetErrorFormatted(excError, sInnerPrefix, sInnerTabs));
			sbError.Append(CONST_S_ERROR_MESSAGE_END);

			Write(string.Format(CONST_S_MESSAGE_FORMAT, DateTime.Now.ToString(CONST_S_DATE_FORMAT), sbError.ToString()));
		}

		public void LogError(string sErrorUniqueID, Exception excError)
		{
			LogError(sErrorUniqueID, excError, null);
		}

		public void LogStep(OFCILogStep objStep)
		{
			Write(string.Format(CONST_S_MESSAGE_FORMAT, DateTime.Now.ToString(CONST_S_DATE_FORMAT), string.Format(CONST_S_STEP_MESSAGE_FORMAT, objStep.ToString())));
		} // Log a step

		/// <summary>
		/// Steps are numbered from 1. An empty array writes only the header.
		/// </summary>
		public void LogDump(OFCILogStep[] arrSteps)
		{
			StringBuilder sbContent = new StringBuilder(CONST_S_DUMP_HEADER + CONST_S_NEW_LINE_SYMBOL);

			for (int intI = 0; intI < arrSteps.Length; intI++)
			{
				sbContent.AppendFormat(CONST_S_SINGLE_STEP_FORMAT, intI + 1, arrSteps[intI].ToString());
			}

			Write(string.Format(CONST_S_MESSAGE_FORMAT, DateTime.Now.ToString(CONST_S_DATE_FORMAT), sbContent.ToString()));
		} // LogDump

		/// <summary>
		/// The lock object is disposed as this method returns, before the caller reads.
		/// FileShare.ReadWrite lets Write keep appending while the stream is open. The caller must
		/// dispose the stream.
		/// </summary>
		public Stream GetLogFile()
		{
			using (SingleGlobalInstance objLock = new SingleGlobalInstance(_sAppId))
			{
				objLock.WaitInfinite();
				return new FileStream(_sFile, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite);
			}
		}

		/// <summary>
		/// Dispose releases the handle that Create opens, so later writes can open the now-empty
		/// file.
		/// </summary>
		public void CleanLogFile()
		{
			using (SingleGlobalInstance objLock = new SingleGlobalInstance(_sAppId))
			{
				objLock.WaitInfinite();
				File.Delete(_sFile);
				File.Create(_sFile).Dispose();
			}			
		}

		/// <summary>
		/// No file is left afterward; the next Write creates a new one.
		/// </summary>
		public void DeleteLogFile()
		{
			using (SingleGlobalInstance objLock = new SingleGlobalInstance(_sAppId))
			{
				objLock.WaitInfinite();
				File.Delete(_sFile);
			}
		}

		#endregion
	} // MutexFileLogger
}
