using System;
using System.Xml;
using System.Web.Services.Protocols;

namespace JaldeFen.Exception
{
	/// <summary>
	/// Summary description for BRAVAFENBasicException.
	/// </summary>   
	public class BRAVAFENBasicException : SoapException
	{
		/// <summary>
		/// Holds the enum member name set by SetCode, or a raw code passed in by a subclass;
		/// Message returns it unchanged.
		/// </summary>
		protected internal string _sErrorMessage;
		#region [ Constructors ]
        /// <summary>
        /// The SOAP fault string is empty and the fault code is always the qualified name
        /// JaldeFenException, so a client tells faults apart only by Message.
        /// </summary>
        public BRAVAFENBasicException() : base("", new XmlQualifiedName("JaldeFenException"))
        {
			// Starts as Unknown so a subclass that never calls SetCode still reports a name
			// instead of null.
			SetCode(BRAVAFENExceptionType.Unknown);
        } // Constructor

		/// <summary>
		/// Keeps the underlying error as the inner exception while the client-facing Message stays
		/// the enum name.
		/// </summary>
		public BRAVAFENBasicException(System.Exception excInnerError) : base ("", new XmlQualifiedName("JaldeFenException"), excInnerError)
		{
			SetCode(BRAVAFENExceptionType.Unknown);
		} // Constructor

		/// <summary>
		/// Stores the enum member name, for example "InvalidLogin", which doubles as the key for a
		/// localized message lookup. A value outside the enum gives a null name, so Message would
		/// return null.
		/// </summary>
		protected void SetCode(BRAVAFENExceptionType enumErrorType)
		{
			_sErrorMessage = System.Enum.GetName(typeof(BRAVAFENExceptionType), enumErrorType);
        } // SetCode
		#endregion [ Constructors ]
		/// <summary>
		/// Overridden so the base SOAP message, which is empty, is never shown; callers see the
		/// stored code instead.
		/// </summary>
		public override string Message
		{
			get {return _sErrorMessage;}
		}
	} // class BRAVAFENBasicException


	#region [ General Exceptions ]

	/// <summary>
	/// Unknown exception
	/// </summary>
	public class BRAVAFENUnknownException : BRAVAFENBasicException
	{
		/// <summary>
		/// The base constructor already sets Unknown; setting it again here changes nothing.
		/// </summary>
		public BRAVAFENUnknownException()
        {
			SetCode(BRAVAFENExceptionType.Unknown);
		} // Constructor
	} // class BRAVAFENUnknownException

	/// <summary>
	/// Service unavailable
	/// </summary>
	public class BRAVAFENServiceUnavailableException : BRAVAFENBasicException
	{
		public BRAVAFENServiceUnavailableException()
		{
			SetCode(BRAVAFENExceptionType.ServiceUnavailable);
		} // Constructor
	} // class BRAVAFENServiceUnavailableException

	/// <summary>
	/// Database connection error
	/// </summary>
	public class BRAVAFENDatabaseConnectionErrorException : BRAVAFENBasicException
	{
		/// <summary>
		/// Runs the base constructor first, which sets Unknown, then replaces it with
		/// DatabaseConnectionError.
		/// </summary>
		public BRAVAFENDatabaseConnectionErrorException() : base()
		{
			SetCode(BRAVAFENExceptionType.DatabaseConnectionError);
		} // Constructor

		/// <summary>
		/// Used to wrap a failed database lookup so the original error stays reachable through
		/// InnerException.
		/// </summary>
		public BRAVAFENDatabaseConnectionErrorException(System.Exception excInnerError) : base(excInnerError)
		{
			SetCode(BRAVAFENExceptionType.DatabaseConnectionError);
		} // Constructor
	} // class BRAVAFENDatabaseConnectionErrorException

	/// <summary>
	/// TimeOut exception
	/// </summary>
	public class BRAVAFENTimeOutException : BRAVAFENBasicException
	{
		public BRAVAFENTimeOutException()
		{
			SetCode(BRAVAFENExceptionType.TimeOut);
		} // Constructor
	} // class BRAVAFENTimeOutException

	/// <summary>
	/// Session expired
	/// </summary>
	public class BRAVAFENSessionExpiredException : BRAVAFENBasicException
	{
		public BRAVAFENSessionExpiredException()
		{
			SetCode(BRAVAFENExceptionType.SessionExpired);
		} // Constructor
	} // class BRAVAFENSessionExpiredException

	/// <summary>
	/// Null reference exception
	/// </summary>
	public class BRAVAFENNullReferenceException : BRAVAFENBasicException
	{
		public BRAVAFENNullReferenceException()
		{
			SetCode(BRAVAFENExceptionType.NullReference);
		} // Constructor
	} // class BRAVAFENNullReferenceException

	/// <summary>
	/// Invalid exception type
	/// </summary>
	public class BRAVAFENInvalidExceptionTypeException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidExceptionTypeException()
		{
			SetCode(BRAVAFENExceptionType.InvalidExceptionType);
		} // Constructor
	} // class BRAVAFENInvalidExceptionTypeException

	/// <summary>
	/// Invalid service key
	/// </summary>
	public class BRAVAFENInvalidServiceKeyException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidServiceKeyException()
		{
			SetCode(BRAVAFENExceptionType.InvalidServiceKey);
		} // Constructor
	} // class BRAVAFENInvalidServiceKeyException

	/// <summary>
	/// Invalid session key
	/// </summary>
	public class BRAVAFENInvalidSessionKeyException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidSessionKeyException()
		{
			SetCode(BRAVAFENExceptionType.InvalidSessionKey);
		} // Constructor
	} // class BRAVAFENInvalidSessionKeyException

	/// <summary>
	/// Invalid field
	/// </summary>
	public class BRAVAFENInvalidFieldException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidFieldException()
		{
			SetCode(BRAVAFENExceptionType.InvalidField);
		} // Constructor
    } // class BRAVAFENInvalidFieldException

	/// <summary>
	/// Invalid value
	/// </summary>
	public class BRAVAFENInvalidValueException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidValueException()
		{
			SetCode(BRAVAFENExceptionType.InvalidValue);
		} // Constructor
	} // class BRAVAFENInvalidValueException

	/// <summary>
	/// Invalid login
	/// </summary>
	public class BRAVAFENInvalidLoginException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidLoginException()
		{
			SetCode(BRAVAFENExceptionType.InvalidLogin);
		} // Constructor
	} // class BRAVAFENInvalidLoginException

	/// <summary>
	/// Invalid email
	/// </summary>
	public class BRAVAFENInvalidEmailException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidEmailException()
		{
			SetCode(BRAVAFENExceptionType.InvalidEmail);
		} // Constructor
	} // class BRAVAFENInvalidEmailException

	/// <summary>
	/// Duplicated email
	/// </summary>
	public class BRAVAFENDuplicatedEmailException : BRAVAFENBasicException
	{
		public BRAVAFENDuplicatedEmailException()
		{
			SetCode(BRAVAFENExceptionType.DuplicatedEmail);
		} // Constructor
	} // class BRAVAFENDuplicatedEmailException

	/// <summary>
	/// Invalid password
	/// </summary>
	public class BRAVAFENInvalidPasswordException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidPasswordException()
		{
			SetCode(BRAVAFENExceptionType.InvalidPassword);
		} // Constructor
	} // class BRAVAFENInvalidPasswordException

	/// <summary>
	/// Invalid name
	/// </summary>
	public class BRAVAFENInvalidNameException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidNameException()
		{
			SetCode(BRAVAFENExceptionType.InvalidName);
		} // Constructor
	} // class BRAVAFENInvalidNameException

	/// <summary>
	/// Invalid description
	/// </summary>
	public class BRAVAFENInvalidDescriptionException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidDescriptionException()
		{
			SetCode(BRAVAFENExceptionType.InvalidDescription);
		} // Constructor
    } // class BRAVAFENInvalidDescriptionException

	#endregion [ General Exceptions ]

	#region [ Size Exceptions ]

	/// <summary>
	/// Min lenght exceeded
	/// </summary>
	public class BRAVAFENMinLenghtExceededException : BRAVAFENBasicException
	{
		/// <summary>
		/// The enum name keeps the spelling MinLenghtExceeded, so any message key stored for it
		/// must match that spelling.
		/// </summary>
		public BRAVAFENMinLenghtExceededException()
		{
			SetCode(BRAVAFENExceptionType.MinLenghtExceeded);
		} // Constructor
	} // class BRAVAFENMinLenghtExceededException

	/// <summary>
	/// Max lenght exceeded
	/// </summary>
	public class BRAVAFENMaxLenghtExceededException : BRAVAFENBasicException
	{
		/// <summary>
		/// As with the minimum case, the code string is MaxLenghtExceeded and stored keys must use
		/// the same spelling.
		/// </summary>
		public BRAVAFENMaxLenghtExceededException()
		{
			SetCode(BRAVAFENExceptionType.MaxLenghtExceeded);
		} // Constructor
    } // class BRAVAFENMaxLenghtExceededException

	#endregion [ Size Exceptions ]

	#region [ Mathematical Exceptions ]

	/// <summary>
	/// Zero division
	/// </summary>
	public class BRAVAFENZeroDivisionException : BRAVAFENBasicException
	{
		public BRAVAFENZeroDivisionException()
		{
			SetCode(BRAVAFENExceptionType.ZeroDivision);
		} // Constructor
    } // class BRAVAFENZeroDivisionException 

	#endregion [ Mathematical Exceptions ]

	#region [ DB Exceptions ]

	/// <summary>
	/// Invalid customer
	/// </summary>
	public class BRAVAFENInvalidCustomerException : BRAVAFENBasicException
	{
		/// <summary>
		/// The DB Exceptions region is declared twice in this file; both hold ordinary code-only
		/// faults.
		/// </summary>
		public BRAVAFENInvalidCustomerException()
		{
			SetCode(BRAVAFENExceptionType.InvalidCustomer);
		}	// Constructor
	} // class BRAVAFENInvalidCustomerException

    /// <summary>
	/// Invalid address
	/// </summary>
	public class BRAVAFENInvalidAddressException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidAddressException()
		{
			SetCode(BRAVAFENExceptionType.InvalidAddress);
		}	// Constructor
    } // class BRAVAFENInvalidAddressException

    /// <summary>
	/// Invalid contact
	/// </summary>
	public class BRAVAFENInvalidContactException : BRAVAFENBasicException
    {
		public BRAVAFENInvalidContactException()
		{
			SetCode(BRAVAFENExceptionType.InvalidContact);
		}	// Constructor
    } // class BRAVAFENInvalidContactException

    /// <summary>
	/// Invalid tag
	/// </summary>
	public class BRAVAFENInvalidTagException : BRAVAFENBasicException
    {
		public BRAVAFENInvalidTagException()
		{
			SetCode(BRAVAFENExceptionType.InvalidTag);
		}	// Constructor
    } // class BRAVAFENInvalidTagException

    /// <summary>
	/// Invalid abbreviation
	/// </summary>
	public class BRAVAFENInvalidAbbreviationException : BRAVAFENBasicException
    {
		public BRAVAFENInvalidAbbreviationException()
		{
			SetCode(BRAVAFENExceptionType.InvalidAbbreviation);
		}	// Constructor
    } // class BRAVAFENInvalidAbbreviationException

    /// <summary>
	/// Invalid product
	/// </summary>
	public class BRAVAFENInvalidProductException : BRAVAFENBasicException
    {
		public BRAVAFENInvalidProductException()
		{
			SetCode(BRAVAFENExceptionType.InvalidProduct);
		}	// Constructor
    } // class BRAVAFENInvalidProductException

    /// <summary>
	/// Invalid user
	/// </summary>
	public class BRAVAFENInvalidUserException : BRAVAFENBasicException
    {
		public BRAVAFENInvalidUserException()
		{
			SetCode(BRAVAFENExceptionType.InvalidUser);
		}	// Constructor
	} // class BRAVAFENInvalidUserException

	#endregion [ DB Exceptions ]

	#region [ Serial Number Exceptions ]

	/// <summary>
	/// Invalid start range
	/// </summary>
	public class BRAVAFENInvalidStartRangeException : BRAVAFENBasicException
	{
		/// <summary>
		/// Serial-number faults follow the same pattern: the Message is just the enum name.
		/// </summary>
		public BRAVAFENInvalidStartRangeException()
		{
			SetCode(BRAVAFENExceptionType.InvalidStartRange);
		}	// Constructor
    } // class BRAVAFENInvalidStartRangeException

	/// <summary>
	/// Invalid finish range
	/// </summary>
	public class BRAVAFENInvalidFinishRangeException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidFinishRangeException()
		{
			SetCode(BRAVAFENExceptionType.InvalidFinishRange);
		}	// Constructor
    } // class BRAVAFENInvalidFinishRangeException

	/// <summary>
	/// Invalid email/phone/mobile
	/// </summary>
	public class BRAVAFENInvalidEmailPhoneMobileException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidEmailPhoneMobileException()
		{
			SetCode(BRAVAFENExceptionType.InvalidEmailPhoneMobile);
		}	// Constructor
    } // class BRAVAFENInvalidEmailPhoneMobileException

	/// <summary>
	/// Invalid serial number
	/// </summary>
	public class BRAVAFENInvalidSerialNumberException : BRAVAFENBasicException
	{
		public BRAVAFENInvalidSerialNumberException()
		{
			SetCode(BRAVAFENExceptionType.InvalidSerialNumber);
		}	// Constructor
    } // class BRAVAFENInvalidSerialNumberException

	/// <summary>
	/// Serial number not defined
	/// </summary>
	public class BRAVAFENSerialNumberNotDefinedException : BRAVAFENBasicException
	{
		public BRAVAFENSerialNumberNotDefinedException()
		{
			SetCode(BRAVAFENExceptionType.SerialNumberNotDefined);
		}	// Constructor
    } // class BRAVAFENSerialNumberNotDefinedException

	/// <summary>
	/// Serial number out of range
	/// </summary>
	public class BRAVAFENSerialNumberOutOfRangeException : BRAVAFENBasicException
	{
		public BRAVAFENSerialNumberOutOfRangeException()
		{
			SetCode(BRAVAFENExceptionType.SerialNumberOutOfRange);
		}	// Constructor
    } // class BRAVAFENSerialNumberOutOfRangeException

	/// <summary>
	/// Serial range finished
	/// </summary>
	public class BRAVAFENSerialRangeFinishedException : BRAVAFENBasicException
	{
		public BRAVAFENSerialRangeFinishedException()
		{
			SetCode(BRAVAFENExceptionType.SerialRangeFinished);
		}	// Constructor
    } // class BRAVAFENSerialRangeFinishedException

	#endregion [ Serial Number Exceptions ]

	#region [ DB Exceptions ]

	/// <summary>
	/// Item already exists
	/// </summary>
	public class BRAVAFENItemAlreadyExistsException : BRAVAFENBasicException
	{
		/// <summary>
		/// Thrown by GetLocalizedMessage when the key and culture pair has no row.
		/// </summary>
		public BRAVAFENItemAlreadyExistsException()
		{
			SetCode(BRAVAFENExceptionType.ItemAlreadyExists);
		}	// Constructor
    } // class BRAVAFENItemAlreadyExistsException

	/// <summary>
	/// Item does not exists
	/// </summary>
	public class BRAVAFENItemDoesNotExistsException : BRAVAFENBasicException
	{
		public BRAVAFENItemDoesNotExistsException()
		{
			SetCode(BRAVAFENExceptionType.ItemDoesNotExists);
		}	// Constructor
	} // class BRAVAFENItemDoesNotExistsException

	#endregion [ DB Exceptions ]

	#region [ Domain Exceptions ]

	/// <summary>
	/// Mistyped email address
	/// </summary>
	public class BRAVAFENMistypedEmailAddressException : BRAVAFENBasicException
	{
		public BRAVAFENMistypedEmailAddressException()
		{
			SetCode(BRAVAFENExceptionType.MistypedEmailAddress);
		}	// Constructor
	} // class BRAVAFENMistypedEmailAddressException

	/// <summary>
	/// Access denied exception
	/// </summary>
	public class BRAVAFENAccessDeniedException : BRAVAFENBasicException
	{
		public BRAVAFENAccessDeniedException()
		{
			SetCode(BRAVAFENExceptionType.AccessDenied);
		}	// Constructor
	} // class BRAVAFENAccessDeniedException

	/// <summary>
	/// Field required
	/// </summary>
	public class BRAVAFENFieldRequiredException : BRAVAFENBasicException
	{
		/// <summary>
		/// Unlike the other faults, the message is whatever code the caller passes, not an enum
		/// name, so it may not exist as a lookup key. A null argument makes Message null.
		/// </summary>
		public BRAVAFENFieldRequiredException(string sErrorCode)
		{
			_sErrorMessage = sErrorCode;
		}	// Constructor
	} // class BRAVAFENFieldRequiredException

	#endregion [ Domain Exceptions ]
} // namespace JaldeFen.Exception
