using System.Xml;
using System.Web.Services.Protocols;

namespace JaldeFen.Exception
{
	/// <summary>
	/// Summary description for BRAVAFENEntityException.
	/// </summary>
	public class BRAVAFENEntityException : SoapException
	{
		string _sErrorMessage;
		#region [ Constructors ]
		
		/// <summary>
		/// Unlike BRAVAFENBasicException, the message is not set at construction, so a subclass that
		/// skips SetCode reports a null Message.
		/// </summary>
		public BRAVAFENEntityException() : base("", new XmlQualifiedName("JaldeFenException"))
		{
		}

		/// <summary>
		/// Same enum-name scheme as BRAVAFENBasicException, but this is a separate hierarchy, so
		/// catching BRAVAFENBasicException does not catch these faults.
		/// </summary>
		protected void SetCode(BRAVAFENExceptionType enumErrorType)
		{
			_sErrorMessage = System.Enum.GetName(typeof(BRAVAFENExceptionType), enumErrorType);
		}

		#endregion [ Constructors ]
		public override string Message
		{
			get {return _sErrorMessage;}
		}
	} // class BRAVAFENEntityException

	/// <summary>
	/// Invalid log type
	/// </summary>
	public class BRAVAFENInvalidLogTypeException : BRAVAFENEntityException
	{
		public BRAVAFENInvalidLogTypeException()
		{
			SetCode(BRAVAFENExceptionType.InvalidLogType);
		}
	} // class BRAVAFENInvalidLogTypeException
} // namespace JaldeFen.Exception
