using System;

namespace JaldeFen.Exception
{
	/// <summary>
	/// Type of BRAVAFEN exception.
	/// </summary>
	public enum BRAVAFENExceptionType
	{
		/// <summary>
		/// Unknown exception.
		/// It should only happens when a non BRAVAFEN exception occurs on webservice.
		/// </summary> 
		Unknown,
		/// <summary>
		/// Members are turned into strings by Enum.GetName, and those strings act as message keys.
		/// Renaming a member changes the key clients and the database see; reordering only changes
		/// the numeric values.
		/// </summary>
		ServiceUnavailable,
		DatabaseConnectionError,
		TimeOut,
		SessionExpired,
		NullReference,
		InvalidExceptionType,
		InvalidServiceKey,
		InvalidSessionKey,
		InvalidField,
		InvalidValue,
		InvalidLogin,
		InvalidEmail,
		DuplicatedEmail,
		InvalidPassword,
		InvalidName,
		InvalidDescription,
		MinLenghtExceeded,
		MaxLenghtExceeded,
		ZeroDivision,
		InvalidCustomer,
		InvalidAddress,
		InvalidContact,
		InvalidTag,
		InvalidAbbreviation,
		InvalidProduct,
		InvalidUser,
		InvalidStartRange,
		InvalidFinishRange,
		InvalidEmailPhoneMobile,
		InvalidSerialNumber,
		SerialNumberNotDefined,
		SerialNumberOutOfRange,
		SerialRangeFinished,
		EmailFromNotSpecified,
		EmailToNotSpecified,
		EmailMessageNotSpecified,
		EmailSMTPNotSpecified,
		EmailSendError,
		InvalidLogType,
		ItemAlreadyExists,
		ItemDoesNotExists,
		AccessDenied,
		MistypedEmailAddress			// Mistyped email addres (ex.: @gmail.com, @gmail.com.br)
	} // enum BRAVAFENExceptionType
} // namespace JaldeFen.Exception
