/*
 * Declares the data types exchanged with the web service, serialized by XmlSerializer under the
 * service's XML namespace. Every entity inherits its integer ID through GSAItem,
 * BRAVAFENBasicEntity and OFCNETBasicEntity. NETSessionInfo extends the session key with the
 * signed-in user.
 */
namespace JaldeFen.NET.Client.NetWS
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// Service-side base of every entity: its unique identifier.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public abstract class GSAItem
    {
        /// <summary>
        /// Defaults to 0 on an object created in the client, such as the user RegisterForm builds
        /// before saving.
        /// </summary>
        private int idField;

        public int ID
        {
            get { return this.idField; }
            set { this.idField = value; }
        }
    }

    /// <summary>
    /// Abstract and without members of its own; it only places its subclasses in the hierarchy
    /// under GSAItem.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public abstract class BRAVAFENBasicEntity : GSAItem
    {
    }

    /// <summary>
    /// Adds no members. BRAVAFEN_USER and BRAVAFEN_COUNTRY derive from it and so carry an ID.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public abstract class OFCNETBasicEntity : BRAVAFENBasicEntity
    {
    }

    [XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFEN_USER : OFCNETBasicEntity
    {
        private string nameField;
        private string emailField;
        private string passwordField;
        /// <summary>
        /// When unset, this holds default(DateTime), which is DateTime.MinValue.
        /// </summary>
        private DateTime birthField;
        /// <summary>
        /// This is a separate country object; the profile edit form matches countries by ID, not by
        /// this reference.
        /// </summary>
        private BRAVAFEN_COUNTRY countryField;
        private string passwordHintField;

        public string Name
        {
            get { return nameField; }
            set { nameField = value; }
        }

        public string Email
        {
            get { return emailField; }
            set { emailField = value; }
        }

        public string Password
        {
            get { return passwordField; }
            set { passwordField = value; }
        }

        public DateTime Birth
        {
            get { return birthField; }
            set { birthField = value; }
        }

        public BRAVAFEN_COUNTRY Country
        {
            get { return countryField; }
            set { countryField = value; }
        }

        public string PasswordHint
        {
            get { return passwordHintField; }
            set { passwordHintField = value; }
        }
    }

    [XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class BRAVAFEN_COUNTRY : OFCNETBasicEntity
    {
        private string nameField;
        private string descriptionField;
        private string cultureNameField;

        /// <summary>
        /// Shown in the country combo boxes, which use Name as their DisplayMember.
        /// </summary>
        public string Name
        {
            get { return nameField; }
            set { nameField = value; }
        }

        public string Description
        {
            get { return descriptionField; }
            set { descriptionField = value; }
        }

        public string CultureName
        {
            get { return cultureNameField; }
            set { cultureNameField = value; }
        }
    }

    /// <summary>
    /// The key the service hands out at login; every later call of the session sends it.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [XmlIncludeAttribute(typeof(NETSessionInfo))]
    [Serializable]
    public class BRAVAFENSessionKey
    {
        /// <summary>
        /// The XmlInclude on this class lets XmlSerializer write and read a NETSessionInfo wherever
        /// a BRAVAFENSessionKey is declared.
        /// </summary>
        private string keyField;

        /// <summary>
        /// SearchContactForm passes this value from the current session to the search engine.
        /// </summary>
        public string Key
        {
            get { return keyField; }
            set { keyField = value; }
        }
    }

    /// <summary>
    /// A session key together with the signed-in user.
    /// </summary>
    [XmlTypeAttribute(Namespace = "http://webservices.jaldefen.com/")]
    [Serializable]
    public class NETSessionInfo : BRAVAFENSessionKey
    {
        private BRAVAFEN_USER userField;

        public BRAVAFEN_USER User
        {
            get { return userField; }
            set { userField = value; }
        }
    }
}
