/*
 * Represents a user record with name, e-mail, password, birth date, password hint and a country,
 * built on a basic entity base class whose overridden hooks drive clearing, loading and posting.
 * Loading by e-mail first resolves the ID through a database command and then calls the base Load,
 * and the login overload adds a password comparison on top. Before a post the required fields and
 * the country are checked, and a new record must not reuse an existing e-mail. After a new record
 * is posted a welcome e-mail is sent. Address, phone and field-response lists are created on first
 * request and reloaded on every later request.
 */
using System;
using JaldeFen.Basics.Entities;
using JaldeFen.Entities;
using JaldeFen.Entities.Mail;
using MelnoNia.Core.Error;
using MelnoNia.Core.DAO;

namespace MelnoNia.Core.Entities
{
	public class BRAVAFEN_USER : OFCNETBasicEntity
	{
		/// <summary>
		/// Created in InitializeObjects; Clear calls ClearFields on it without a null check, so it
		/// must exist before Clear runs.
		/// </summary>
		private BRAVAFEN_COUNTRY _objCountry;

		private string _sName;
		private string _sEmail;
		private string _sPassword;
		private DateTime _dtBirth;
		private string _sPasswordHint;

		/// <summary>
		/// These lists are not serialized, so they are null after deserialization as well as before
		/// first use; the Get methods below create them in that case.
		/// </summary>
		[NonSerialized]
		private BRAVAFENUserAddressList _lstAddresses;

		[NonSerialized]
		private BRAVAFENUserPhoneList _lstPhones;

		[NonSerialized]
		private BRAVAFENUserFieldResponseList _lstFieldResponses;

		public BRAVAFEN_USER() : base()
		{
		}

		public BRAVAFEN_USER(int iID) : base(iID)
		{
		}

		public BRAVAFEN_USER(int iID, BRAVAFENSessionKey objKey) : base(iID, objKey)
		{
		}
		///////////////////////////////////////////////////////////////////
		/// BRAVAFENBasicItem members
		///////////////////////////////////////////////////////////////////
		protected override void InitializeObjects()
		{
			_objCountry = new BRAVAFEN_COUNTRY();
		}

		protected override void Clear()
		{
			_objCountry.ClearFields();
			_sName = "";
			_sEmail = "";
			_sPassword = "";
			// The birth date resets to the current date rather than to an empty value.
			_dtBirth = DateTime.Today;
			_sPasswordHint = "";
		}

		///////////////////////////////////////////////////////////////////
		/// DAO methods
		///////////////////////////////////////////////////////////////////
		protected override void OnPreLoad(BRAVAFENSessionKey objKey)
		{
			base.OnPreLoad(objKey);
		}

		protected override void CheckForLoad(BRAVAFENSessionKey objKey)
		{
		}

		/// <summary>
		/// A returned ID of 0 is treated as no matching user, so the invalid-email exception is
		/// raised before the base Load runs.
		/// </summary>
		public void Load(string sEmail)
		{
			PririNor.Database.GSIDatabaseCommand objDC = DAOController.DefaultManager.Database.GetCommand();
			objDC.StartCommand(NETCommandList.GetUserByEmail());
			objDC.AddParameter("sEMAIL", sEmail);
			this.ID = GetIDFromCommand(objDC);
			if (this.ID == 0) throw new JaldeFen.Exception.BRAVAFENInvalidEmailException();
			this.Load();
		}

		internal void Load(string sEmail, string sPassword)
		{
            // Every exception from the e-mail load, including the invalid-email one, is replaced
            // by an invalid-login exception.
            try
            {
                this.Load(sEmail);
            }
            catch
            {
                throw new JaldeFen.Exception.BRAVAFENInvalidLoginException();
            }
			// CompareTo uses a culture-sensitive comparison, and any nonzero result counts as a
			// wrong password.
			if (sPassword.CompareTo(this.Password) != 0) throw new JaldeFen.Exception.BRAVAFENInvalidPasswordException();
		}

		protected override void OnAfterLoad(BRAVAFENSessionKey objKey)
		{
			base.OnAfterLoad(objKey);
		}

		public override void StopLoading()
		{
			// The country is loaded after the base load completes, so a loaded user also carries
			// its country data.
			base.StopLoading();
			_objCountry.Load();
		}

		///////////////////////////////////////////////////////////////////
		/// DAOController methods
		///////////////////////////////////////////////////////////////////
		protected override void CheckForPost(BRAVAFENSessionKey objKey)
		{
			// Whitespace-only values count as empty. The checks run in order, so the first failing
			// field decides which exception is thrown; a country that is still new is rejected.
			if (_sName.Trim().Length == 0) throw new JaldeFen.Exception.BRAVAFENInvalidNameException();
			if (_sEmail.Trim().Length == 0) throw new JaldeFen.Exception.BRAVAFENInvalidEmailException();
			if (_sPassword.Trim().Length == 0) throw new JaldeFen.Exception.BRAVAFENInvalidPasswordException();
			if (this.Country.IsNew()) throw new OFCNETBasicException(OFCNETExceptionCode.CountryNotFilled);
		}
		protected override void OnPrePost(BRAVAFENSessionKey objKey)
		{
			base.OnPrePost(objKey);
			// The duplicate e-mail lookup is made only when inserting; an update skips it.
			if (this.IsNew())
				if (this.ExistingEmail(this.Email))
					throw new JaldeFen.Exception.BRAVAFENDuplicatedEmailException();
		}

		protected override void OnAfterPost(BRAVAFENSessionKey objKey, bool bIsNew)
		{
			base.OnAfterPost(objKey, bIsNew);
			// bIsNew reports whether this post inserted the record; only then, after the base
			// work, is the welcome e-mail sent.
			if (bIsNew)
			{
                this.SendRegisterEmail();
			}
		}

		///////////////////////////////////////////////////////////////////
		/// Account methods
		///////////////////////////////////////////////////////////////////
		public BRAVAFEN_USER Copy()
		{
			// The base Copy creates the new instance, the fields declared here are copied by hand,
			// and the country is copied through its own Copy.
			BRAVAFEN_USER objUSER = (BRAVAFEN_USER)base.Copy();
			objUSER._objCountry = this._objCountry.Copy();
			objUSER._sName = this._sName;
			objUSER._sEmail = this._sEmail;
			objUSER._sPassword = this._sPassword;
			objUSER._dtBirth = this._dtBirth;
			objUSER._sPasswordHint = this._sPasswordHint;

			return objUSER;
		}

		/// <summary>
		/// Runs the same by-email query as Load and returns true if at least one row is read; the
		/// finally block closes the command even when Open or Read throws.
		/// </summary>
		public bool ExistingEmail(string sEmail)
		{
            PririNor.Database.GSIDatabaseCommand objDC = DAOController.DefaultManager.Database.GetCommand();
            objDC.StartCommand(NETCommandList.GetUserByEmail());
            objDC.AddParameter("sEMAIL", sEmail);
            try
            {
                objDC.Open();
                return objDC.Read();
            }
            finally
            {
                objDC.Close();
            }
        }

		private void SendRegisterEmail()
		{
			// The country is loaded before the resource lookups, each of which receives this user.
			this.Country.Load();
            BRAVAFEN_MAIL objEmail = new BRAVAFEN_MAIL(NETResourceManager.GetWelcomeEmailFile(this));
			string sSubject = NETResourceManager.GetWelcomeEmailSubject(this);
			// The subject resource is a format string; its {0} placeholder receives the user's
			// name.
			objEmail.Subject = string.Format(sSubject, _sName);
			objEmail.NameFrom = NETResourceManager.GetWelcomeEmailFromName(this);
			objEmail.EmailFrom = NETResourceManager.GetWelcomeEmailFromEmail(this);
			// These named parameters fill the HTML template, which includes the password in plain
			// form.
			objEmail.Parameters.Add(new BRAVAFEN_MAIL_PARAMETER("toName", _sName));
			objEmail.Parameters.Add(new BRAVAFEN_MAIL_PARAMETER("toEmail", _sEmail));
			objEmail.Parameters.Add(new BRAVAFEN_MAIL_PARAMETER("toPassword", _sPassword));
			objEmail.IsHtmlEmail = true;
			objEmail.AttachImages = true;
			objEmail.AddRecipient(_sName, _sEmail);
			objEmail.SendEmail();
		}

		/// <summary>
		/// Use this method just to get the User's items if you
		/// don't want to load the other objects. (Ex: Access List)
		/// </summary>
		public BRAVAFENUserAddressList GetAddresses(BRAVAFENSessionKey objKey)
		{
			// On first use the field is null, so Load throws NullReferenceException; the catch
			// creates the list for this user and loads it. On later calls the existing list is
			// reloaded.
			try
			{
				this._lstAddresses.Load(objKey);
			}
			catch (NullReferenceException)
			{
				this._lstAddresses = new BRAVAFENUserAddressList(this);
				this._lstAddresses.Load(objKey);
			}
			return this._lstAddresses;
		}

		public BRAVAFENUserPhoneList GetPhones(BRAVAFENSessionKey objKey)
		{
			// Uses the same create-on-first-use pattern as GetAddresses.
			try
			{
				this._lstPhones.Load(objKey);
			}
			catch (NullReferenceException)
			{
				this._lstPhones = new BRAVAFENUserPhoneList(this);
				this._lstPhones.Load(objKey);
			}
			return this._lstPhones;
		}

		public BRAVAFENUserFieldResponseList GetFieldResponses(BRAVAFENSessionKey objKey)
		{
			// Uses the same create-on-first-use pattern as GetAddresses.
			try
			{
				_lstFieldResponses.Load(objKey);
			}
			catch (NullReferenceException)
			{
				this._lstFieldResponses = new BRAVAFENUserFieldResponseList(this);
				_lstFieldResponses.Load(objKey);
			}
			return _lstFieldResponses;
		}

		public BRAVAFEN_USER_FIELD_RESPONSE GetFieldResponse(BRAVAFENSessionKey objKey, BRAVAFEN_USER_FIELD objField)
		{
			try
			{
                BRAVAFEN_USER_FIELD_RESPONSE objResponse = new BRAVAFEN_USER_FIELD_RESPONSE();
				// The response is keyed by the field's ID and this user's ID. A missing row
				// returns null instead of throwing, and any other exception propagates.
				objResponse.Load(objKey, objField.ID, this.ID);
				return objResponse;
			}
			catch (JaldeFen.Exception.BRAVAFENItemDoesNotExistsException)
			{
				return null;
			}
		}

		///////////////////////////////////////////////////////////////////
		/// Properties
		///////////////////////////////////////////////////////////////////
		public string Name
		{
			get { return _sName; }
			// The object returned by ChangedProperty, given the old and new values, is cast back
			// and stored; every setter below follows this pattern.
			set { _sName = (string)this.ChangedProperty(_sName, value); }
		}

		public string Email
		{
			get { return _sEmail; }
			set { _sEmail = (string)this.ChangedProperty(_sEmail, value); }
		}

		public string Password
		{
			get { return _sPassword; }
			set { _sPassword = (string)this.ChangedProperty(_sPassword, value); }
		}

		public DateTime Birth
		{
			get { return _dtBirth; }
			set { _dtBirth = (DateTime)this.ChangedProperty(_dtBirth, value); }
		}

		public BRAVAFEN_COUNTRY Country
		{
			get { return _objCountry; }
			set { _objCountry = (BRAVAFEN_COUNTRY)this.ChangedProperty(_objCountry, value); }
		}

		public string PasswordHint
		{
			get { return _sPasswordHint; }
			set { _sPasswordHint = (string)this.ChangedProperty(_sPasswordHint, value); }
		}
	}
}
