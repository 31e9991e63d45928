// System Import(s)
using System;

// Service Import(s)
using MelnoNia.Core.DAO;
using MelnoNia.Core.XmlEntities;
using PririNor.Database;
using PririNor.Utilities;
using JaldeFen.Basics.Entities;

namespace MelnoNia.Core.Entities
{
    /// <summary>
    /// Entity that represents a Extended information of a specific BRAVAFEN_USER.
    /// </summary>
    [System.Xml.Serialization.XmlType("user_extended_info")]
    public class BRAVAFEN_USER_EXTENDED_INFO : OFCNETBasicEntity
    {
        #region Attribute(s)

        /// <summary>
        /// Field(s) that keeps the Entity(ies).
        /// </summary>
        private BRAVAFEN_USER _objUser;
        /// <summary>
        /// Child entities that this record refers to; InitializeObjects creates them and Clear
        /// resets them.
        /// </summary>
        private BRAVAFEN_USER_PHONE _objMainPhone;
        private BRAVAFEN_USER_PHONE _objCellPhone;
        private BRAVAFEN_USER_ADDRESS _objMailingAddress;
        private BRAVAFEN_USER_ADDRESS _objChargingAddress;

        /// <summary>
        /// Field(s) that keeps the user information.
        /// </summary>
        private String _sNameCompany;
        /// <summary>
        /// Plain text fields that Clear resets to empty strings.
        /// </summary>
        private string _sDsDocument1;
        private string _sDsDocument2;
        private string _sEmContact;
        private string _sNameContact;

        #endregion Attribute(s)

        #region Constructor(s)

        /// <summary>
        /// Constructor that loads the information from database.
        /// </summary>
        /// <param name="objKey">User Session Key.</param>
        /// <param name="iUserExtendedID">User Extended ID.</param>
        public BRAVAFEN_USER_EXTENDED_INFO(BRAVAFENSessionKey objKey, int iUserExtendedID)
        {
            // The ID is set first so that Load knows which stored row this entity stands for.
            ID = iUserExtendedID;
            Load(objKey);
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public BRAVAFEN_USER_EXTENDED_INFO()
        {
        }

        #endregion Constructor(s)

        #region Method(s)

        #region Private

        /// <summary>
        /// Method responsible by initializing the objects.
        /// </summary>
        protected override void InitializeObjects()
        {
            // Creates a new instance of each child entity; Clear calls ClearFields on all five, so
            // they must exist before Clear runs.
            _objUser = new BRAVAFEN_USER();
            _objMainPhone = new BRAVAFEN_USER_PHONE();
            _objCellPhone = new BRAVAFEN_USER_PHONE();
            _objMailingAddress = new BRAVAFEN_USER_ADDRESS();
            _objChargingAddress = new BRAVAFEN_USER_ADDRESS();
        }

        /// <summary>
        /// Method responsible by cleaning up the objects.
        /// </summary>
        protected override void Clear()
        {
            // The strings are reset to empty strings, not to null.
            _sNameCompany = "";
            _sDsDocument1 = "";
            _sDsDocument2 = "";
            _sEmContact = "";
            _sNameContact = "";
            
            // The children are reset in place rather than replaced, so any other holder of these
            // same objects also sees the cleared values.
            _objUser.ClearFields();
            _objMainPhone.ClearFields();
            _objCellPhone.ClearFields();
            _objMailingAddress.ClearFields();
            _objChargingAddress.ClearFields();
        }

        #endregion Private

        /// <summary>
        /// Method responsible by creating a copy of this item.
        /// </summary>
        /// <returns>Generated BRAVAFEN_USER_EXTENDED_INFO.</returns>
        public BRAVAFEN_USER_EXTENDED_INFO Copy()
        {
            // Starts from the base copy, then assigns each field through its public setter, so
            // every assignment passes through ChangedProperty.
            BRAVAFEN_USER_EXTENDED_INFO objUserExtendedInf =
                (BRAVAFEN_USER_EXTENDED_INFO)base.Copy();

            // Setting Value
            objUserExtendedInf.MainPhone = _objMainPhone;
            // The child entities are assigned by reference, so the copy shares its phones,
            // addresses and user with this instance, and a change to one shows in the other.
            objUserExtendedInf.CellPhone = _objCellPhone;
            objUserExtendedInf.NameCompany = _sNameCompany;
            objUserExtendedInf.Document1 = _sDsDocument1;
            objUserExtendedInf.Document2 = _sDsDocument2;
            objUserExtendedInf.EmailContact = _sEmContact;
            objUserExtendedInf.NameContact = _sNameContact;
            objUserExtendedInf.User = _objUser;
            objUserExtendedInf.MailingAddress =
                _objMailingAddress;
            objUserExtendedInf.ChargingAddress =
                _objChargingAddress;

            return objUserExtendedInf;
        }

        #region Check Method(s)

        protected override void CheckForLoad(BRAVAFENSessionKey objKey)
        {
            // Loading is refused while the entity still counts as new, so callers set ID first, as
            // the loading constructor and LoadByUser both do.
            if (IsNew())
            {
                throw new JaldeFen.Exception.BRAVAFENItemDoesNotExistsException();
            }
        }

        protected override void CheckForPost(BRAVAFENSessionKey objKey)
        {
            // Posting needs an owner user that is already stored; a user that is still new raises
            // InvalidUserException.
            if (_objUser.IsNew())
            {
                throw new JaldeFen.Exception.BRAVAFENInvalidUserException();
            }

            // Each user may have only one extended record; IsFirstExtended also allows an update
            // of the record that already exists.
            if (!IsFirstExtended())
            {
                throw new JaldeFen.Exception.BRAVAFENItemAlreadyExistsException();
            }
        }

        /// <summary>
        /// Method that verifies if this user is the first extended information from him.
        /// </summary>
        private bool IsFirstExtended()
        {
            // Looks up the ID of the extended record already stored for User.ID, using the same
            // by-user command as LoadByUser.
            GSIDatabaseCommand objCommand = GetDatabase().GetCommand();
            objCommand.StartCommand(
                NETCommandList.GetUserExtendedInfoByUser());
            objCommand.AddParameter(NETParameterList.IDUserParam(),
                User.ID);

            // A temporary entity is used only so that IsNew can be applied to the ID that was
            // found.
            BRAVAFEN_USER_EXTENDED_INFO objExtended = new BRAVAFEN_USER_EXTENDED_INFO();
            objExtended.ID = GetIDFromCommand(objCommand);

            // Passes when no record is found or when the found record is this one. Example: the
            // lookup returns 12; posting the entity with ID 12 counts as an update and passes,
            // while posting any other entity raises ItemAlreadyExists unless an ID of 12 counts as
            // new.
            return (objExtended.IsNew() || (objExtended.ID == this.ID));
        }

        #endregion Check Method(s)

        /// <summary>
        /// Method responsible by loading by a user.
        /// </summary>
        public void LoadByUser(BRAVAFENSessionKey objKey)
        {
            // Runs the same by-user lookup as IsFirstExtended, so User.ID must be set before this
            // method is called.
            GSIDatabaseCommand objCommand = GetDatabase().GetCommand();
            objCommand.StartCommand(
                NETCommandList.GetUserExtendedInfoByUser());
            objCommand.AddParameter(NETParameterList.IDUserParam(),
                User.ID);

            // The ID that was found replaces this entity's ID even when nothing matches.
            ID = GetIDFromCommand(objCommand);

            // Loads only when the ID is positive; for zero or less, the other fields stay as they
            // were and no exception is raised.
            if (ID > 0)
            {
                Load(objKey);
            }
        }

        #endregion Method(s)

        #region Property(ies)

        /// <summary>
        /// Property(ies) responsible by keeping the entities that
        /// are base for the user extended information.
        /// </summary>
        [System.Xml.Serialization.XmlElement("user")]
        public BRAVAFEN_USER User
        {
            get { return _objUser; }
            // Each entity setter passes the value through ChangedProperty and casts it back with
            // 'as', so a result of any other type is stored as null.
            set { _objUser = ChangedProperty(_objUser, value) as BRAVAFEN_USER; }
        }

        [System.Xml.Serialization.XmlElement("cell_phone")]
        public BRAVAFEN_USER_PHONE CellPhone
        {
            // CellPhone and MainPhone hold two separate objects of the same type; Copy shares both
            // with the copy instead of cloning them.
            get { return _objCellPhone; }
            set { _objCellPhone = ChangedProperty(_objCellPhone, value) 
                as BRAVAFEN_USER_PHONE; }
        }

        [System.Xml.Serialization.XmlElement("main_phone")]
        public BRAVAFEN_USER_PHONE MainPhone
        {
            get { return _objMainPhone; }
            set { _objMainPhone = ChangedProperty(_objMainPhone, value) 
                as BRAVAFEN_USER_PHONE; }
        }

        [System.Xml.Serialization.XmlElement("mailing_address")]
        public BRAVAFEN_USER_ADDRESS MailingAddress
        {
            get { return _objMailingAddress; }
            set { _objMailingAddress = ChangedProperty(_objMailingAddress, value) 
                as BRAVAFEN_USER_ADDRESS; }
        }

        [System.Xml.Serialization.XmlElement("charging_address")]
        public BRAVAFEN_USER_ADDRESS ChargingAddress
        {
            get { return _objChargingAddress; }
            set { _objChargingAddress = ChangedProperty(_objChargingAddress, value) 
                as BRAVAFEN_USER_ADDRESS; }
        }

        /// <summary>
        /// Property(ies) responsible by keeping the values of these fields.
        /// </summary>
        [System.Xml.Serialization.XmlElement("name_company")]
        public string NameCompany
        {
            get { return _sNameCompany; }
            set { _sNameCompany = ChangedProperty(_sNameCompany, value) as String; }
        }

        /// <summary>
        /// Document1 and Document2 are free text, and no format is checked here.
        /// </summary>
        [System.Xml.Serialization.XmlElement("document1")]
        public string Document1
        {
            get { return _sDsDocument1; }
            set { _sDsDocument1 = ChangedProperty(_sDsDocument1, value) as String; }
        }

        [System.Xml.Serialization.XmlElement("document2")]
        public string Document2
        {
            get { return _sDsDocument2; }
            set { _sDsDocument2 = ChangedProperty(_sDsDocument2, value) as String; }
        }

        [System.Xml.Serialization.XmlElement("email_contact")]
        public string EmailContact
        {
            get { return _sEmContact; }
            set { _sEmContact = ChangedProperty(_sEmContact, value) as String; }
        }

        [System.Xml.Serialization.XmlElement("name_contact")]
        public string NameContact
        {
            get { return _sNameContact; }
            set { _sNameContact = ChangedProperty(_sNameContact, value) as String; }
        }

        #endregion Property(ies)
    }
}
