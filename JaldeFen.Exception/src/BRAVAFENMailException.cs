using System;
using System.Xml;
using System.Web.Services.Protocols;

namespace JaldeFen.Exception
{
	/// <summary>
	/// Summary description for BRAVAFENMailException.
	/// </summary>
	public class BRAVAFENMailException : SoapException
	{
		/// <summary>
		/// Private here, so a subclass can only set it through SetCode.
		/// </summary>
		private string _sErrorMessage;
		#region [ Constructors ]

		/// <summary>
		/// It uses the same JaldeFenException fault code as the other hierarchies. No default is
		/// set, so Message is null until SetCode runs.
		/// </summary>
		public BRAVAFENMailException() : base("", new XmlQualifiedName("JaldeFenException"))
		{
		}

		/// <summary>
		/// Wraps a lower-level mail error; the constructor alone does not set any code.
		/// </summary>
		public BRAVAFENMailException(System.Exception excInnerError) : base ("", new XmlQualifiedName("JaldeFenException"), excInnerError)
		{
		}

		protected void SetCode(BRAVAFENExceptionType enumErrorType)
		{
			_sErrorMessage = System.Enum.GetName(typeof(BRAVAFENExceptionType), enumErrorType);
		}
		#endregion [ Constructors ]
		public override string Message
		{
			get {return _sErrorMessage;}
		}
	} // class BRAVAFENMailException
	/// <summary>
	/// email failed exception
	/// </summary>
	public class BRAVAFENEmailFromNotSpecifiedException : BRAVAFENMailException
	{
		public BRAVAFENEmailFromNotSpecifiedException()
		{
			SetCode(BRAVAFENExceptionType.EmailFromNotSpecified);
		}	// Constructor
	} // class BRAVAFENEmailFromNotSpecifiedException

	/// <summary>
	/// email failed exception
	/// </summary>
	public class BRAVAFENEmailToNotSpecifiedException : BRAVAFENMailException
	{
		public BRAVAFENEmailToNotSpecifiedException()
		{
			SetCode(BRAVAFENExceptionType.EmailToNotSpecified);
		}	// Constructor
	} // class BRAVAFENEmailToNotSpecifiedException

	/// <summary>
	/// email failed exception
	/// </summary>
	public class BRAVAFENEmailMessageNotSpecifiedException : BRAVAFENMailException
	{
		public BRAVAFENEmailMessageNotSpecifiedException()
		{
			SetCode(BRAVAFENExceptionType.EmailMessageNotSpecified);
		}	// Constructor
	} // class BRAVAFENEmailMessageNotSpecifiedException

	/// <summary>
	/// email failed exception
	/// </summary>
	public class BRAVAFENEmailSMTPNotSpecifiedException : BRAVAFENMailException
	{
		public BRAVAFENEmailSMTPNotSpecifiedException()
		{
			SetCode(BRAVAFENExceptionType.EmailSMTPNotSpecified);
		}	// Constructor
	} // class BRAVAFENEmailSMTPNotSpecifiedException

	/// <summary>
	/// email failed exception
	/// </summary>
	public class BRAVAFENEmailSendErrorException : BRAVAFENMailException
	{
		public BRAVAFENEmailSendErrorException() : base()
		{
			SetCode(BRAVAFENExceptionType.EmailSendError);
		}	// Constructor

		/// <summary>
		/// Keeps the failed send's original error as the inner exception while reporting
		/// EmailSendError.
		/// </summary>
		public BRAVAFENEmailSendErrorException(System.Exception excInnerError) : base(excInnerError)
		{
			SetCode(BRAVAFENExceptionType.EmailSendError);
		}	// Constructor
	} // class BRAVAFENEmailSendErrorException
} // JaldeFen.Exception
