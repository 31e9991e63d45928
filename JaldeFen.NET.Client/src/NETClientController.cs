/*
 * Wraps the remote profile service behind static calls and one shared instance. A login method
 * first creates that instance through CheckController, then signs in with an e-mail and password
 * or with Facebook values and keeps the returned session. Every instance method that reads the
 * session key must come after a successful login. Login details are kept, encrypted, under one
 * registry key of the current user and read back for the remember-me and stored-Facebook paths.
 * Countries and fields are cached for the process, and addresses and responses per session; saves
 * clear the matching cache and raise the static events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Security.Cryptography;

using PririNor.Utilities;

using Microsoft.Win32;

using JaldeFen.NET.Client.Controllers;
using JaldeFen.NET.Client.NetWS;
using JaldeFen.Utilities.Text;

namespace JaldeFen.NET.Client {
    public class NETClientController {
        #region Static attr's

        //Static variables
        public const Int32 G_I_LANGUAGE_FIELD_ID = 1;
        public const Int32 G_I_TECH_SKILS_FIELD_ID = 2;
        public const Int32 G_I_INDUSTRIES_FIELD_ID = 3;
        /// <summary>
        /// GetAvatarImage looks for the first of the user's responses whose field has this ID.
        /// </summary>
        public const Int32 G_I_AVATAR_FIELD_ID = 4;
        /// <summary>
        /// Sent as the first argument of every service call made here and by NETClientSearchEngine.
        /// </summary>
        internal const string G_S_SERVICE_KEY = @"YOUR_SERVICE_KEY";
        /// <summary>
        /// Subkey under the current user's registry hive that holds every remembered value written
        /// by this class.
        /// </summary>
        private const string CONST_S_REGISTRY_KEY_NET_LOCATION = @"SOFTWARE\JaldeFen\NET";
        private const string CONST_S_REGISTRY_KEY_NET_EMAIL_KEY = @"emailaddress";
        private const string CONST_S_REGISTRY_KEY_NET_PASS_KEY = @"pass";
        private const string CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY = @"remember_me";
        private const string CONST_S_REGISTRY_KEY_FB_TOKEN_KEY = @"fbToken";
        private const string CONST_S_REGISTRY_KEY_FB_UID_KEY = @"fbUID";
        private const string CONST_S_REGISTRY_KEY_FB_EXPIRATION_KEY = @"sFBExpiration";
        /// <summary>
        /// Written to remember_me when the password is stored; ShouldUseRememberMeInfo returns true
        /// only for an exact match.
        /// </summary>
        private const string CONST_S_REGISTRY_KEY_NET_REMEMBER_VALUE = @"1";
        /// <summary>
        /// Used only for the stored password; the e-mail and Facebook values go through the
        /// one-argument encrypt and decrypt calls.
        /// </summary>
        private const string CONST_S_REGISTRY_KEY_NET_ENC_KEY = @"YOUR_ENCRYPTION_KEY";

        /// <summary>
        /// The shared instance returned by Current. It is null until a login method runs
        /// CheckController, and is then kept, with each later login replacing its session.
        /// </summary>
        private static NETClientController _objController;
        /// <summary>
        /// Filled on the first GetCountries call and never refreshed for the life of the process.
        /// </summary>
        private static BRAVAFEN_COUNTRY[] _arrCountries;
        /// <summary>
        /// Built with the culture current at first use, so a later culture change is not seen
        /// unless the manager is rebuilt.
        /// </summary>
        private static NETFieldsManager _objFieldsController;
        #endregion Static attr's

        #region Class delegates

        public delegate void UserSavedHandler();
        public delegate void UserAddressSavedHandler(Int32 iUserAddressID);
        public delegate void UserResponsesSavedHandler();

        /// <summary>
        /// Static backing delegates for the three public events, so handlers are shared by every
        /// caller and outlive any one session.
        /// </summary>
        private static UserSavedHandler _dlgUserSaved;
        private static UserAddressSavedHandler _dlgUserAddressSaved;
        private static UserResponsesSavedHandler _dlgUserResponsesSaved;

        #endregion Class delegates

        #region Class variables
        //Class variables
        private NETSessionInfo _objSessionInfo;
        /// <summary>
        /// These two caches hold data for the current session: null means fetch on the next read,
        /// and login, logout and saves set them back to null.
        /// </summary>
        private BRAVAFEN_USER_ADDRESS[] _arrAdresses;
        private BRAVAFEN_USER_FIELD_RESPONSE[] _arrMyResponses;

        #endregion Class variables

        #region Class constructors

        /// <summary>
        /// Private so that the only instance comes from CheckController.
        /// </summary>
        private NETClientController() { }

        #endregion Class constructors

        #region Class exceptions

        /// <summary>
        /// Common base, so a caller can catch the e-mail and password validation failures in one
        /// clause.
        /// </summary>
        public abstract class NETClientLoginException : Exception { }

        public class NETClientLoginIncorrectlyFieldExcetion : NETClientLoginException { }

        public class NETClientPasswordIncorrectlyFieldExcetion : NETClientLoginException { }

        #endregion Class exceptions

        #region Login Initialization methods

        /// <summary>
        /// Needs no session key, only the service key, so it works before login.
        /// </summary>
        public static BRAVAFEN_USER LoadUserWithEmail(String sEmail) {
            return DefaultServiceConnector.GetDefaultClient().VerifyEmailAddress(G_S_SERVICE_KEY, sEmail);
        }

        /// <summary>
        /// Replays the stored e-mail and password with remember-me on, so the stored flag and
        /// password are written again on success.
        /// </summary>
        public static void LoginUsingRememberedInfo() {
            CheckController();
            _objController.DoLogin();
        }

        /// <summary>
        /// Replays the token, expiration and ID stored by the last Facebook login.
        /// </summary>
        public static void LoginUsingRememberedFacebook() {
            CheckController();
            _objController.DoLoginWithFacebook();
        }

        public static void LoginWithFacebook(String sFBToken, String sFBExpiration, string sFBUID) {
            CheckController();
            _objController.DoLoginWithFacebook(sFBToken, sFBExpiration, sFBUID);
        }


        /// <summary>
        /// A validation or service failure propagates; CheckController has already run, so Current
        /// is set even then.
        /// </summary>
        public static void Login(String sEmail, String sPassword, Boolean bRememberMe) {
            CheckController();
            _objController.DoLogin(sEmail, sPassword, bRememberMe);
        }




        #endregion Login initialization methods

        #region Static methods

        /// <summary>
        /// Any failure is caught and reads as false, such as a missing key (for which OpenSubKey
        /// gives null) or a missing value.
        /// </summary>
        public static Boolean ShouldUseRememberMeInfo() {
            RegistryKey objLocRegKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try {
                return objLocRegKey.GetValue(CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY).ToString() == CONST_S_REGISTRY_KEY_NET_REMEMBER_VALUE;
            } catch { }

            return false;
        }

        /// <summary>
        /// Stores the flag and the encrypted password; the e-mail is stored on its own by
        /// SetDefaultLoginEmail on each login. A failed Flush is ignored.
        /// </summary>
        private static void SaveRememberMeInfo(String sPassword) {
            RegistryKey objLocRegKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            objLocRegKey.SetValue(CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY, CONST_S_REGISTRY_KEY_NET_REMEMBER_VALUE);
            objLocRegKey.SetValue(CONST_S_REGISTRY_KEY_NET_PASS_KEY, GSRijndaelEncrypter.Encrypt(sPassword, CONST_S_REGISTRY_KEY_NET_ENC_KEY));
            try { objLocRegKey.Flush(); } catch { }
        }

        /// <summary>
        /// Deletes the flag, the password and all three Facebook values; the false argument means a
        /// missing value raises no error. The stored e-mail is kept, so GetDefaultLoginEmail still
        /// returns it afterwards.
        /// </summary>
        private static void ClearRememberMeInfo() {
            RegistryKey objLocRegKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            objLocRegKey.DeleteValue(CONST_S_REGISTRY_KEY_NET_REMEMBER_KEY, false);
            objLocRegKey.DeleteValue(CONST_S_REGISTRY_KEY_NET_PASS_KEY, false);
            objLocRegKey.DeleteValue(CONST_S_REGISTRY_KEY_FB_TOKEN_KEY, false);
            objLocRegKey.DeleteValue(CONST_S_REGISTRY_KEY_FB_EXPIRATION_KEY, false);
            objLocRegKey.DeleteValue(CONST_S_REGISTRY_KEY_FB_UID_KEY, false);

            try { objLocRegKey.Flush(); } catch { }
        }

        /// <summary>
        /// Returns null on any failure. DoLogin then passes the null on, and CheckToLogin throws
        /// the password exception, or the e-mail exception first if no e-mail is stored either.
        /// </summary>
        private static String GetRememberedPassword() {
            RegistryKey objLocRegKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try {
                return GSRijndaelEncrypter.Decrypt(objLocRegKey.GetValue(CONST_S_REGISTRY_KEY_NET_PASS_KEY).ToString(), CONST_S_REGISTRY_KEY_NET_ENC_KEY);
            } catch { }

            return null;
        }

        /// <summary>
        /// Called on every e-mail login, whether or not remember-me is chosen.
        /// </summary>
        private static void SetDefaultLoginEmail(String sEmail) {
            RegistryKey objLocRegKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            objLocRegKey.SetValue(CONST_S_REGISTRY_KEY_NET_EMAIL_KEY, GSRijndaelEncrypter.Encrypt(sEmail));

            try { objLocRegKey.Flush(); } catch { }
        }

        public static String GetDefaultLoginEmail() {
            RegistryKey objLocRegKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try {
                return GSRijndaelEncrypter.Decrypt(objLocRegKey.GetValue(CONST_S_REGISTRY_KEY_NET_EMAIL_KEY).ToString());
            } catch { }

            return null;
        }

        /// <summary>
        /// This and the two setters below run on every Facebook login, with no remember-me check.
        /// </summary>
        private static void SetDefaultFbToken(String sToken) {
            RegistryKey objLocRegKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            objLocRegKey.SetValue(CONST_S_REGISTRY_KEY_FB_TOKEN_KEY, GSRijndaelEncrypter.Encrypt(sToken));

            try { objLocRegKey.Flush(); } catch { }
        }

        /// <summary>
        /// Like the other getters, gives null when the key, the value or the decrypt fails.
        /// </summary>
        public static String GetDefaultFacebookToken() {
            RegistryKey objLocRegKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try {
                return GSRijndaelEncrypter.Decrypt(objLocRegKey.GetValue(CONST_S_REGISTRY_KEY_FB_TOKEN_KEY).ToString());
            } catch { }

            return null;
        }

        private static void SetDefaultFbExpiration(String sExpiration) {
            RegistryKey objLocRegKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            objLocRegKey.SetValue(CONST_S_REGISTRY_KEY_FB_EXPIRATION_KEY, GSRijndaelEncrypter.Encrypt(sExpiration));

            try { objLocRegKey.Flush(); } catch { }
        }

        public static String GetDefaultFacebookExpiration() {
            RegistryKey objLocRegKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try {
                return GSRijndaelEncrypter.Decrypt(objLocRegKey.GetValue(CONST_S_REGISTRY_KEY_FB_EXPIRATION_KEY).ToString());
            } catch { }

            return null;
        }

        private static void SetDefaultFbUID(String sUID) {
            RegistryKey objLocRegKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);
            objLocRegKey.SetValue(CONST_S_REGISTRY_KEY_FB_UID_KEY, GSRijndaelEncrypter.Encrypt(sUID));

            try { objLocRegKey.Flush(); } catch { }
        }

        public static String GetDefaultFacebookUID() {
            RegistryKey objLocRegKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY_NET_LOCATION);

            try {
                return GSRijndaelEncrypter.Decrypt(objLocRegKey.GetValue(CONST_S_REGISTRY_KEY_FB_UID_KEY).ToString());
            } catch { }

            return null;
        }

        /// <summary>
        /// Needs no session. Birth is overwritten with today before sending, whatever the caller
        /// set, and UserSaved fires only after AddUser returns without throwing.
        /// </summary>
        public static void SaveNewUser(BRAVAFEN_USER objUser) {
            MelnoNiaSoapClient objClient = DefaultServiceConnector.GetDefaultClient();
            objUser.Birth = DateTime.Today;
            objClient.AddUser(G_S_SERVICE_KEY, objUser);

            if (_dlgUserSaved != null) _dlgUserSaved();
        }

        /// <summary>
        /// Check the login e-mail
        /// </summary>
        /// <exception cref="NETClientLoginIncorrectlyFieldExcetion">Exception launched if Login is Invalid</exception>
        private static void CheckForRecoverPassword(String sLoginEmail) {
            // Null or empty is rejected before the format check, so IsValidEmail never sees
            // either.
            if((sLoginEmail == null) || (sLoginEmail == "")) {
                throw new NETClientLoginIncorrectlyFieldExcetion();
            }
            if(!BRAVAFENText.IsValidEmail(sLoginEmail)) {
                throw new NETClientLoginIncorrectlyFieldExcetion();
            }
        }

        /// <summary>Recover forgotten password</summary>
        /// <param name="sLoginEmail">Email of user used to recover the log in password</param>
        /// <exception cref="NETClientLoginIncorrectlyFieldExcetion">Exception launched if Login is Invalid</exception>
        public static void RecoverPassword(String sLoginEmail) {
            CheckForRecoverPassword(sLoginEmail);
            // The current culture's name, such as en-US, is sent along with the address.
            String sCurrentUserLocation = CultureInfo.CurrentCulture.Name;
            DefaultServiceConnector.GetDefaultClient().RecoverPassword(G_S_SERVICE_KEY, sLoginEmail, sCurrentUserLocation);
        }

        /// <summary>Return all Countries</summary>
        /// <remarks>Return all Countries</remarks>
        public static BRAVAFEN_COUNTRY[] GetCountries() {
            // The same array is returned to every caller, so a change made to it by one caller is
            // seen by the rest.
            if(_arrCountries == null) {
                _arrCountries = DefaultServiceConnector.GetDefaultClient().GetCountryList(G_S_SERVICE_KEY);
            }
            return _arrCountries;
        }

        /// <summary>
        /// Get Field Options
        /// </summary>
        /// <param name="iFieldID">Field ID</param>
        /// <returns>return: List &lt; BRAVAFENFieldOptionCultured &gt; </returns>
        public static List<BRAVAFENFieldOptionCultured> GetFieldOptions(Int32 iFieldID) {
            // Creates the manager on first use. If a lookup throws NullReferenceException, the
            // manager is rebuilt and the lookup tried once more; a second such error propagates.
            // GetFieldByID and GetFields below follow the same pattern.
            try {
                if(_objFieldsController == null) {
                    _objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);
                }
                return _objFieldsController[iFieldID];
            } catch(NullReferenceException) {
                NETClientController._objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);
                return _objFieldsController[iFieldID];
            }
        }

        /// <summary>
        /// Get Field By ID
        /// </summary>
        /// <param name="iFieldID">Field Number</param>
        public static BRAVAFENFieldCultured GetFieldByID(int iFieldID) {
            try {
                if(_objFieldsController == null) {
                    _objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);
                }
                return _objFieldsController.GetFieldByID(iFieldID);
            } catch(NullReferenceException) {
                NETClientController._objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);
                return _objFieldsController.GetFieldByID(iFieldID);
            }
        }

        /// <summary>
        /// Get Fields
        /// </summary>
        /// <returns>Return a collection with all fields</returns>
        public static System.Collections.Generic.ICollection<BRAVAFENFieldCultured> GetFields() {
            try {
                if(_objFieldsController == null) {
                    _objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);
                }
                return _objFieldsController.Fields;
            } catch(NullReferenceException) {
                NETClientController._objFieldsController = new NETFieldsManager(CultureInfo.CurrentCulture);
                return _objFieldsController.Fields;
            }
        }

        /// <summary>
        /// Creates the instance only once; later logins reuse it.
        /// </summary>
        private static void CheckController() {
            if(_objController == null) {
                _objController = new NETClientController();
            }
        }

        #endregion Static methods

        /// <summary>
        /// Handlers go to the static delegate and stay until removed; SaveUser and SaveNewUser
        /// invoke it.
        /// </summary>
        public static event UserSavedHandler UserSaved {
            add {
                NETClientController._dlgUserSaved += value;
            }
            remove {
                NETClientController._dlgUserSaved -= value;
            }
        }

        public static event NETClientController.UserAddressSavedHandler UserAddressSaved {
            add {
                NETClientController._dlgUserAddressSaved += value;
            }
            remove {
                NETClientController._dlgUserAddressSaved -= value;
            }
        }

        public static event NETClientController.UserResponsesSavedHandler UserResponsesSaved {
            add {
                NETClientController._dlgUserResponsesSaved += value;
            }
            remove {
                NETClientController._dlgUserResponsesSaved -= value;
            }
        }

           #region Class properties

        /// <summary>
        /// Null until a login method has run. A non-null value does not mean the login succeeded,
        /// since the instance is created before the service call.
        /// </summary>
        public static NETClientController Current { get { return NETClientController._objController; } }


        #endregion Class Properties

        #region Class methods

        /// <summary>
        /// Checks run in order and the first failure decides: an invalid e-mail with an empty
        /// password throws the e-mail exception, not the password one.
        /// </summary>
        private void CheckToLogin(String sLoginEmail, String sPassword) {
            if((sLoginEmail == null) || (sLoginEmail == "")) {
                throw new NETClientLoginIncorrectlyFieldExcetion();
            }
            if(!BRAVAFENText.IsValidEmail(sLoginEmail)) {
                throw new NETClientLoginIncorrectlyFieldExcetion();
            }
            if((sPassword == null) || (sPassword == "")) {
                throw new NETClientPasswordIncorrectlyFieldExcetion();
            }
        }

        private void DoLogin() {
            DoLogin(GetDefaultLoginEmail(), GetRememberedPassword(), true);
        }

        private void DoLoginWithFacebook() {
            DoLoginWithFacebook(GetDefaultFacebookToken(), GetDefaultFacebookExpiration(), GetDefaultFacebookUID());
        }



        /// <summary>
        /// Validation comes before the service call, and nothing after it runs if Login throws, so
        /// the old session, caches and registry values stay as they were.
        /// </summary>
        private void DoLogin(String sEmail, String sPassword, Boolean bRememberMe) {
            CheckToLogin(sEmail, sPassword);

            _objSessionInfo = DefaultServiceConnector.GetDefaultClient().Login(G_S_SERVICE_KEY, sEmail, sPassword);
            // Cleared after the new session is stored, so cached data of a former session is not
            // served to this one.
            _arrAdresses = null;
            _arrMyResponses = null;
            SetDefaultLoginEmail(sEmail);
            // Without remember-me, the stored password and Facebook values are removed too.
            if(bRememberMe) {
                SaveRememberMeInfo(sPassword);
            } else {
                ClearRememberMeInfo();
            }
        }

        /// <summary>
        /// Unlike DoLogin, nothing is validated here, and the remember-me flag is neither set nor
        /// cleared.
        /// </summary>
        private void DoLoginWithFacebook(String sFBToken, String sFBExpiration, String sFBUID) {
            _objSessionInfo = DefaultServiceConnector.GetDefaultClient().LoginWithFacebook(G_S_SERVICE_KEY, sFBToken, sFBExpiration, sFBUID);
            _arrAdresses = null;
            _arrMyResponses = null;
            SetDefaultFbToken(sFBToken);
            SetDefaultFbExpiration(sFBExpiration);
            SetDefaultFbUID(sFBUID);
        }

        public void LinkFacebookAccount(FacebookInfo objFbInfo) {
            // Needs a logged-in session for its key.
            DefaultServiceConnector.GetDefaultClient().LinkFacebookToAccount(G_S_SERVICE_KEY, _objSessionInfo.Key, objFbInfo.Token, objFbInfo.Expiration, objFbInfo.ID);
        }


        /// <summary>
        /// Clears remembered login data and the session. Current stays set, so instance calls that
        /// read the session fail after this.
        /// </summary>
        public void Logout() {
            ClearRememberMeInfo();
            _objSessionInfo = null;
            _arrAdresses = null;
            _arrMyResponses = null;
        }

        /// <summary>
        /// Fetched once per session and reused until a login, logout or SaveAddress clears it.
        /// </summary>
        public BRAVAFEN_USER_ADDRESS[] GetUserAddresses() {
            if(_arrAdresses == null) {
                _arrAdresses = DefaultServiceConnector.GetDefaultClient().GetUserAddresses(G_S_SERVICE_KEY, _objSessionInfo.Key);
            }

            return _arrAdresses;
        }

        /// <summary>
        /// Another user's addresses are fetched on each call and not cached.
        /// </summary>
        public BRAVAFEN_USER_ADDRESS[] GetUserAddresses(int iUserID) {
            return DefaultServiceConnector.GetDefaultClient().GetSpecificUserAddresses(G_S_SERVICE_KEY, _objSessionInfo.Key, iUserID);
        }

        public void SaveUser(BRAVAFEN_USER objUser) {
            // The ID is forced to the session user's, so an edit always targets the logged-in
            // account; the user the service returns then replaces the session copy.
            objUser.ID = _objSessionInfo.User.ID;
            BRAVAFEN_USER userEdited = DefaultServiceConnector.GetDefaultClient().EditUser(G_S_SERVICE_KEY, _objSessionInfo.Key, objUser);
            _objSessionInfo.User = userEdited;
            if(_dlgUserSaved != null) {
                _dlgUserSaved();
            }
        }

        public void SaveAddress(BRAVAFEN_USER_ADDRESS objAddress) {
            objAddress.User = _objSessionInfo.User;

            BRAVAFEN_USER_ADDRESS newAdress = DefaultServiceConnector.GetDefaultClient().SaveUserAddress(G_S_SERVICE_KEY, _objSessionInfo.Key, objAddress);

            // The cache is cleared so the next GetUserAddresses fetches the new list; the handler
            // gets the ID the service assigned.
            _arrAdresses = null;
            if(_dlgUserAddressSaved != null) {
                _dlgUserAddressSaved(newAdress.ID);
            }
        }

        public void SaveResponses(List<BRAVAFEN_USER_FIELD_RESPONSE> lstResponses) {
            MelnoNiaSoapClient objClient = DefaultServiceConnector.GetDefaultClient();
            // One service call is made per response. If one throws, earlier ones stay saved, the
            // cache is kept and no event fires. An empty list makes no call but still clears the
            // cache and fires the event.
            foreach(BRAVAFEN_USER_FIELD_RESPONSE objResponse in lstResponses) {
                objResponse.UserOwner = _objSessionInfo.User;
                objClient.SaveResponse(G_S_SERVICE_KEY, _objSessionInfo.Key, objResponse);
            }
            _arrMyResponses = null;
            if(_dlgUserResponsesSaved != null) {
                _dlgUserResponsesSaved();
            }
        }


        /// <summary>
        /// Not cached, unlike the parameterless overload below.
        /// </summary>
        public BRAVAFEN_USER_FIELD_RESPONSE[] GetUserResponses(int iUserID) {
            return DefaultServiceConnector.GetDefaultClient().GetSpecificUserResponses(G_S_SERVICE_KEY, _objSessionInfo.Key, iUserID);
        }

        public BRAVAFEN_USER_FIELD_RESPONSE[] GetUserResponses() {
            if(_arrMyResponses == null) {
                _arrMyResponses = DefaultServiceConnector.GetDefaultClient().GetUserResponses(G_S_SERVICE_KEY, _objSessionInfo.Key);
            }

            return _arrMyResponses;
        }

        public BRAVAFENFieldOptionCultured GetFieldOptionCultured(int iOptionID) {
            // Fetched from the service on every call, in the current culture.
            return DefaultServiceConnector.GetDefaultClient().GetUserFieldOption(G_S_SERVICE_KEY, iOptionID, CultureInfo.CurrentCulture.Name);
        }


        public NETSessionInfo SessionInfo {
            get { return this._objSessionInfo; }
        }

        /// <summary>
        /// Throws NullReferenceException when there is no session.
        /// </summary>
        public String UserName {
            get { return this._objSessionInfo.User.Name; }
        }

        /// <summary>Get the user Avatar</summary>
        /// <remarks>Get the user Avatar as Image</remarks>
        /// <returns>Image of User Avatar</returns>
        public Image GetAvatarImage() {
            BRAVAFEN_USER_FIELD_RESPONSE foundResponse = null;
            BRAVAFEN_USER_FIELD_RESPONSE[] arrResponses = GetUserResponses();
            // Takes the first response with the avatar field; if none is found, foundResponse
            // stays null and the catch below turns that into a null image.
            foreach(BRAVAFEN_USER_FIELD_RESPONSE response in arrResponses) {
                if(response.Field.ID == NETClientController.G_I_AVATAR_FIELD_ID) {
                    foundResponse = response;
                    break;
                }
            }

            Image imgAvatar;

            /* Transform the byte[] into an image */
            try {
                imgAvatar = NETClientAPIUtilities.GetImage((byte[])foundResponse.Value);
            } catch(NullReferenceException) {
                imgAvatar = null;
            }


            return imgAvatar;
        }
        #endregion Class methods
    }
}
