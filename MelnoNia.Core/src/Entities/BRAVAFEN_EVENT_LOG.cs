// System Import(s)
using System;
using System.Xml.Serialization;
using System.Web;

// Service Import(s)
using MelnoNia.Core.DAO;
using MelnoNia.Core.XmlEntities;
using PririNor.Utilities;
using JaldeFen.Basics.Entities;

namespace MelnoNia.Core.Entities
{
    /// <summary>
    /// Entity that represents a Event log.
    /// </summary>
    [XmlType("event_log")]
    public sealed class BRAVAFEN_EVENT_LOG : OFCNETBasicEntity, OFCIInvokeProperty
    {
        #region Attribute(s)

        /// <summary>
        /// Field(s) that keeps the Entity(ies).
        /// </summary>
        private int _iUserID;
        /// <summary>
        /// These event fields are filled by Post from the session key, the HTTP request and the
        /// event, and their properties have only private setters.
        /// </summary>
        private string _sUserRequestIP;
        private string _sEventNumber;
        private string _sEventName;
        private string _sEventDescription;

        #endregion Attribute(s)

        #region Constructor(s)

        /// <summary>
        /// Parameterless so that a blank entity can be created and then filled, either by Post or
        /// by the log DAO's load from a command.
        /// </summary>
        public BRAVAFEN_EVENT_LOG()
        { }

        #endregion Constructor(s)

        #region Method(s)

        #region Private

        /// <summary>
        /// These overrides are empty because the entity has no child objects to create or reset and
        /// needs no check before loading.
        /// </summary>
        protected override void InitializeObjects()
        { }

        /// <summary>
        /// Method responsible by cleaning up the Entity objects.
        /// </summary>
        protected override void Clear()
        {
        }

        #endregion Private

        #region Check Method(s)

        protected override void CheckForLoad(BRAVAFENSessionKey objKey)
        { }

        #endregion Check Method(s)

        /// <summary>
        /// Method responsible by posting the Event Log.
        /// </summary>
        internal void Post(
            BRAVAFENSessionKey objKey, HttpRequest objRequest, OFCIEvent objEvent)
        {
            // If objKey is null, GetIDOwner throws NullReferenceException and the catch still
            // tries to record the IP; with a valid key and a null objRequest, the IP is simply
            // left unset.
            try
            {
                _iUserID = objKey.GetIDOwner();
                if (objRequest != null)
                {
                    SetUserRequestIP(objRequest);
                }
            }
            catch (NullReferenceException objException)
            {
                // Reached only when the key lookup failed; if objRequest is also null here,
                // SetUserRequestIP raises OFCNETUserRequestIPException and the post stops.
                SetUserRequestIP(objRequest);
            }

            // The event data is copied only after the user and IP steps, and DoPost saves straight
            // away, so objEvent must be non-null by this point.
            _sEventNumber = objEvent.Number;
            _sEventName = objEvent.Name;
            _sEventDescription = objEvent.Description;
            DoPost(objKey);
        }

        private void SetUserRequestIP(HttpRequest objRequest)
        {
            try
            {
                _sUserRequestIP = objRequest.UserHostAddress;
            }
            catch (NullReferenceException objException)
            {
                throw new MelnoNia.Core.Error.OFCNETUserRequestIPException();
            }
        }

        /// <summary>
        /// Throws on every call, so any path that runs this check refuses to post; Post itself
        /// calls DoPost directly and does not go through it.
        /// </summary>
        protected override void CheckForPost(BRAVAFENSessionKey objKey)
        {
            throw new JaldeFen.Exception.BRAVAFENAccessDeniedException();
        }

        /// <summary>
        /// Saves through the BasicDAO of the manager held by DAOController, so DAOController must
        /// be initialized before any event is posted.
        /// </summary>
        protected override void DoPost(BRAVAFENSessionKey objKey)
        {
            DAOController.DefaultManager.BasicDAO.Save(this);
        }

        #region OFCIInvokeProperty Members

        /// <summary>
        /// Finds the named property whether it is public or not and calls its getter, allowing a
        /// non-public getter; the catch repeats the lookup and asks for a public getter only.
        /// </summary>
        public object InvokeGetProperty(string sPropertyName)
        {
            try
            {
                return base.GetType().GetProperty(
                        sPropertyName, System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.Public).
                    GetGetMethod(true).
                        Invoke(this, null);
            }
            catch (NullReferenceException e)
            {
                return base.GetType().GetProperty(
                        sPropertyName, System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.Public).
                    GetGetMethod(false).
                        Invoke(this, null); 
            }
        }

        /// <summary>
        /// Uses the same lookup for the setter; passing true lets it reach the private setters
        /// below, which is how code outside the class can assign these fields.
        /// </summary>
        public void InvokeSetProperty(string sPropertyName, object objValue)
        {
            try
            {
                base.GetType().GetProperty(
                        sPropertyName, System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.Public).
                    GetSetMethod(true).
                        Invoke(this, new object[] { objValue });
            }
            catch (NullReferenceException e)
            {
                base.GetType().GetProperty(
                        sPropertyName, System.Reflection.BindingFlags.NonPublic |
                            System.Reflection.BindingFlags.Instance |
                            System.Reflection.BindingFlags.Public).
                    GetSetMethod(false).
                        Invoke(this, new object[] { objValue });
            }
        }

        #endregion OFCIInvokeProperty Members

        #endregion Method(s)

        #region Property(ies)

        [XmlElement("user_id")]
        public int UserID
        {
            get { return _iUserID; }
            // Each setter passes the new value through ChangedProperty and casts the result back;
            // for the string properties, 'as' gives null if that result is not a string.
            private set { _iUserID = (int)ChangedProperty(_iUserID, value); }
        }

        [XmlElement("request_ip")]
        public string UserRequestIP
        {
            get { return _sUserRequestIP; }
            private set { _sUserRequestIP = ChangedProperty(_sUserRequestIP, value) as String; }
        }

        [XmlElement("event_name")]
        public string EventName
        {
            get { return _sEventName; }
            private set { _sEventName = ChangedProperty(_sEventName, value) as String; }
        }

        [XmlElement("event_number")]
        public string EventNumber
        {
            get { return _sEventNumber; }
            private set { _sEventNumber = ChangedProperty(_sEventNumber, value) as String; }
        }

        [XmlElement("event_description")]
        public string EventDescription
        {
            get { return _sEventDescription; }
            private set { _sEventDescription = ChangedProperty(_sEventDescription, value) as string; }
        }

        #endregion Property(ies)
    }
}
