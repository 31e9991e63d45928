// System Import(s)
using System;
using System.Security.Cryptography;

using PririNor.Utilities;

using MelnoNia.Core.Entities;

namespace MelnoNia.Core.Entities
{
    /// <summary>
    /// Basic information from the session.
    /// Using this class you can identify the session of 
    /// a specific user.
    /// </summary>
    public class OFCNETBasicSession : Basics.Entities.BRAVAFENSessionKey
    {
        #region Attribute(s)

        /// <summary>
        /// Set in Clear and, when the key carries one, from the key. Its Ticks are embedded in the
        /// generated key.
        /// </summary>
        private DateTime _dtCurrentAccess;
        private BRAVAFEN_USER _objUser;

        #endregion Attribute(s)

        #region Constructor(s)

        /// <summary>
        /// Constructor that generates a session key based on a 
        /// user access.
        /// </summary>
        /// <param name="sKey">User key access.</param>
        public OFCNETBasicSession(string sKey)
        {
            // Clear runs first so that User is not null when LoadBySessionKey reads it. The key
            // must be set before the load.
            Clear();
            this.Key = sKey;
            LoadBySessionKey();
        }

        internal OFCNETBasicSession(string sUserEmail, string sUserPassword)
        {
            Clear();
            // The user is loaded from the credentials before GenerateKey runs, because GenerateKey
            // throws while the user is still new.
            User.Load(sUserEmail, sUserPassword);
            GenerateKey();
        }

        public OFCNETBasicSession()
        {
            Clear();
        }

        #endregion Constructor(s)

        #region Method(s)

        private void Clear()
        {
            _objUser = new BRAVAFEN_USER();
            // Local time. This is the timestamp that GenerateKey embeds.
            _dtCurrentAccess = DateTime.Now;
        }

        /// <summary>
        /// Method responsible by generating a new session key
        /// based on a given user who owns the session.
        /// </summary>
        public override void GenerateKey()
        {
            if (_objUser == null || _objUser.IsNew())
            {
                throw new JaldeFen.Exception.BRAVAFENInvalidValueException();
            }

            // Plain-text layout before encryption: six random characters, the user ID, the
            // separator, then the access ticks. Example: user 42 with ticks 638000000000000000
            // gives six random characters followed by 42|638000000000000000.
            String sRandomNumber = GenerateRandomNumber();
            String sSeparator = GetSeparator();
            String sUserID = User.ID.ToString();
            String sUserActAccess = CurrentAccess.Ticks.ToString();

            // IsValid and LoadBySessionKey decrypt with the same key and parse this layout. Any
            // change here must be matched in both.
            this.Key = GSRijndaelEncrypter.Encrypt(sRandomNumber + 
                sUserID + sSeparator + sUserActAccess, GetEncripterKey());
        }

        /// <summary>
        /// Method responsible by verifying if the session key has valid
        /// information about the user and his session.
        /// Note: This method validates the internal system key if it's used.
        /// </summary>
        public override Boolean IsValid(Boolean bCheckSessionExpiration)
        {
            // A missing user or key raises an exception instead of returning false.
            if (_objUser == null || this.Key == null)
            {
                throw new JaldeFen.Exception.BRAVAFENInvalidSessionKeyException();
            }

            // Internal System Verification.
            if (this.Key == InternalSystemKey)
            {
                // The internal system key is accepted without decryption and without any
                // expiration check.
                return true;
            }

            String sPureKey = GSRijndaelEncrypter.Decrypt(this.Key, GetEncripterKey());
            // Strips the six random characters added by GenerateKey. The prefix may contain
            // digits, so it is removed by length rather than parsed.
            sPureKey = sPureKey.Remove(0, 6); // Remove(ing) Random String

            // In the example this yields "42" and leaves "638000000000000000", which the next call
            // returns.
            String sKeyUserID = GetValueFromKey(ref sPureKey);
            String sKeyAccess = GetValueFromKey(ref sPureKey);

            // The key must name this object's user and carry its exact access ticks. A session
            // built from the key takes both values from that key.
            if (sKeyUserID.CompareTo(User.ID.ToString()) != 0)
            {
                return false;
            }

            if (sKeyAccess != CurrentAccess.Ticks.ToString())
            {
                return false;
            }

            // Continues only if bCheckSessionExpiration is true
            if (bCheckSessionExpiration)
            {
                // Expiration is measured from the last event date the logger returns for this
                // session, not from CurrentAccess. The database timeout is treated as seconds.
                TimeSpan objTimeSpan = DateTime.Now - GetLastServiceDate();
                if (objTimeSpan.TotalSeconds > GetSessionTimeoutSeconds())
                { return false; }
            }
            
            return true;
        }

        /// <summary>
        /// Returns the ID of the user who owns this session object.
        /// </summary>
        /// <returns>User ID who owns the session.</returns>
        public override int GetIDOwner()
        {
            // The internal system key sets the user ID to -9999, so internal access reports -9999
            // here, not 0.
            if (_objUser == null)
                return 0; // Means that this is a system owner.
            else
                return _objUser.ID;
        }

        #region Getter Method(s)

        /// <summary>
        /// Method that keeps the encrypter key to be
        /// used by this class.
        /// </summary>
        /// <returns>Secret key to be used.</returns>
        private string GetEncripterKey()
        {
            return "ENCRYPTER_KEY_PLACEHOLDER";
        }

        /// <summary>
        /// Generates a random number.
        /// </summary>
        private String GenerateRandomNumber()
        {
            using (RandomNumberGenerator objRandom = RandomNumberGenerator.Create())
            {
                // Each value is between 0 and 67, so every character code is below 68 and the
                // separator '|' never appears in the prefix.
                int i1 = GetRandomValue(objRandom, 68);
                int i2 = GetRandomValue(objRandom, 68);
                int i3 = GetRandomValue(objRandom, 68);
                int i4 = GetRandomValue(objRandom, 68);
                int i5 = GetRandomValue(objRandom, 68);
                int i6 = GetRandomValue(objRandom, 68);

                Char c1 = Convert.ToChar(i1);
                Char c2 = Convert.ToChar(i2);
                Char c3 = Convert.ToChar(i3);
                Char c4 = Convert.ToChar(i4);
                Char c5 = Convert.ToChar(i5);
                Char c6 = Convert.ToChar(i6);

                // The result is always six characters, which matches Remove(0, 6) in IsValid and
                // LoadBySessionKey.
                return c1.ToString() + c2.ToString() +
                    c3.ToString() + c4.ToString() +
                    c5.ToString() + c6.ToString();
            }
        }

        /// <summary>
        /// Returns a random value between zero and the given maximum (exclusive).
        /// </summary>
        private static int GetRandomValue(RandomNumberGenerator objRandom, int iMaxValue)
        {
            byte[] arrBytes = new byte[4];
            objRandom.GetBytes(arrBytes);
            // Four random bytes are read as an unsigned integer and reduced modulo the maximum.
            // Example: 1000 % 68 = 48.
            return (int)(BitConverter.ToUInt32(arrBytes, 0) % (uint)iMaxValue);
        }

        /// <summary>
        /// Method responsible by getting the separator
        /// user on the internal session key.
        /// </summary>
        /// <returns>Internal separator.</returns>
        private String GetSeparator()
        { return "|"; }

        /// <summary>
        /// Get the first value in the session key.
        /// And update the session key after 
        /// removing the collected value.
        /// </summary>
        /// <param name="sKey">Session Key.</param>
        /// <returns>Returns the value collected.</returns>
        private String GetValueFromKey(ref String sKey)
        {
            String sReturn = "";
            Char c1;

            // Assigning sKey inside the loop does not affect the enumeration, which keeps running
            // over the original string.
            foreach (Char c1_loopVariable in sKey)
            {
                c1 = c1_loopVariable;
                // Stops at a space or at the separator. Neither character is added to the value.
                if (c1.CompareTo(' ') == 0 ||
                    c1.ToString().CompareTo(GetSeparator()) == 0)
                {
                    break;
                }

                sReturn += c1;
                sKey = sKey.Remove(0, 1);
            }

            String sRemove = sKey.Trim();
            // Only a separator is consumed after the value; a stopping space stays, so the next
            // call returns an empty string. The length check keeps sKey[0] from being read when
            // the remainder is empty. With no delimiter, the whole key is returned and sKey
            // becomes empty.
            if ((sRemove.Length > 0) && (sKey[0] == GetSeparator()[0]))
            {
                sKey = sKey.Remove(0, 1);
            }

            return sReturn;
        }

        /// <summary>
        /// Method responsible by loading this class
        /// backing up the information inside the session key.
        /// </summary>
        private void LoadBySessionKey()
        {
            if (_objUser == null || this.Key == null)
            {
                throw new JaldeFen.Exception.BRAVAFENInvalidSessionKeyException();
            }

            // Internal System Access
            if (this.Key == InternalSystemKey)
            {
                // The internal key maps to user ID -9999 and skips both decryption and the user
                // load.
                User.ID = -9999;
                return;
            }

            String sPureKey = GSRijndaelEncrypter.Decrypt(this.Key, GetEncripterKey());
            sPureKey = sPureKey.Remove(0, 6); // Remove(ing) Random String
            
            String sKeyUserID = GetValueFromKey(ref sPureKey);
            String sKeyActAccess = GetValueFromKey(ref sPureKey);

            // Convert.ToInt32 throws when the ID part is not numeric. The user is then loaded by
            // that ID.
            User.ID = Convert.ToInt32(sKeyUserID);
            User.Load();

            // Verifying if there is a key value
            // if there is, then set the time to, if not
            // then the time is the actual time.
            // This is useful to avoid error while loading
            // this session key object.
            if (sKeyActAccess.Trim().Length > 0)
            {
                // The value is the Ticks written by GenerateKey. When the access part is empty,
                // the time set in Clear, which is the load time, is kept.
                _dtCurrentAccess = DateTime.FromBinary(Convert.ToInt64(sKeyActAccess));
            }
        }

        /// <summary>
        /// Returns the last service date.
        /// </summary>
        private DateTime GetLastServiceDate()
        {
            return BRAVAFENLogger.GetLastEventDate(this);
        }

        /// <summary>
        /// Return(s) to the timeout date.
        /// </summary>
        private int GetSessionTimeoutSeconds()
        {
            // Reads the timeout from the database on every call, through the default DAO manager.
            return OFCNETLoginServices.GetSessionTimeout();
        }

        /// <summary>
        /// Return the date { datetime } of the current user access to the system.
        /// </summary>
        public override DateTime GetCurrentAccess()
        {
            return _dtCurrentAccess;
        }

        #endregion Getter Method(s)

        #endregion Method(s)

        #region Property(ies)

        /// <summary>
        /// Date for the current access.
        /// </summary>
        public DateTime CurrentAccess
        {
            get { return _dtCurrentAccess; }
        }

        /// <summary>
        /// Property responsible by getting or setting the 
        /// user who owns this session object.
        /// </summary>
        public BRAVAFEN_USER User
        {
            get { return _objUser; }
            // Setting null makes GenerateKey, IsValid and LoadBySessionKey throw, and makes
            // GetIDOwner return 0.
            set { _objUser = value; }
        }

        /// <summary>
        /// Internal system key.
        /// </summary>
        private static String InternalSystemKey
        { get { return "JaldeFenInternalSystemKey"; } }

        #endregion Property(ies)
    }
}
