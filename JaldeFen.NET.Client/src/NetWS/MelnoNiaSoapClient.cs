/*
 * Forwards each MelnoNiaSoap operation to the WCF channel that ClientBase builds from the binding
 * and address given to the constructor. Every operation except PerformTest and GetErrorMessage
 * takes sServiceKey first. Those acting for a signed-in user also take sSessionKey, the Key of the
 * NETSessionInfo a login call returns. Service faults reach callers as FaultException and
 * transport failures as CommunicationException. LoginForm catches them in that order because
 * FaultException derives from CommunicationException.
 */
namespace JaldeFen.NET.Client.NetWS {
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    /// <summary>
    /// WCF client of the MelnoNiaSoap contract; every call goes through the channel.
    /// </summary>
    public class MelnoNiaSoapClient : ClientBase<MelnoNiaSoap>, MelnoNiaSoap {

        /// <summary>
        /// The caller chooses the binding and address. ClientBase opens the channel from them, on
        /// first use if it was not opened before.
        /// </summary>
        public MelnoNiaSoapClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) {
        }

        public string PerformTest() {
            // Takes no keys at all, unlike every other operation here.
            return base.Channel.PerformTest();
        }

        public NETSessionInfo Login(string sServiceKey, string sEmail, string sPassword) {
            // The returned NETSessionInfo carries the session key that the session-bound
            // operations below expect.
            return base.Channel.Login(sServiceKey, sEmail, sPassword);
        }

        public NETSessionInfo LoginWithFacebook(string sServiceKey, string sFBToken, string sFBExpiration, string sFBUID) {
            // Takes the token, expiration and ID in the same order as FacebookInfo holds them, and
            // returns a session as Login does.
            return base.Channel.LoginWithFacebook(sServiceKey, sFBToken, sFBExpiration, sFBUID);
        }

        public void LinkFacebookToAccount(string sServiceKey, string sSessionKey, string sFBToken, string sFBExpiration, string sFBUID) {
            // Unlike LoginWithFacebook, this requires an existing session key, and it returns
            // nothing.
            base.Channel.LinkFacebookToAccount(sServiceKey, sSessionKey, sFBToken, sFBExpiration, sFBUID);
        }

        public BRAVAFEN_USER VerifyEmailAddress(string sServiceKey, string sEmail) {
            return base.Channel.VerifyEmailAddress(sServiceKey, sEmail);
        }

        public void RecoverPassword(string sServiceKey, string sEmail, string sCultureName) {
            base.Channel.RecoverPassword(sServiceKey, sEmail, sCultureName);
        }

        public string GetPasswordHint(string sServiceKey, string sEmail) {
            return base.Channel.GetPasswordHint(sServiceKey, sEmail);
        }

        public NETSessionInfo LoginWithSessionKey(string sServiceKey, string sSessionKey) {
            // Turns a session key back into a NETSessionInfo, without an e-mail or password.
            return base.Channel.LoginWithSessionKey(sServiceKey, sSessionKey);
        }

        public BRAVAFEN_USER AddUser(string sServiceKey, BRAVAFEN_USER objUser) {
            // Needs no session key; the service returns a BRAVAFEN_USER.
            return base.Channel.AddUser(sServiceKey, objUser);
        }

        public BRAVAFEN_USER EditUser(string sServiceKey, string sSessionKey, BRAVAFEN_USER objUser) {
            return base.Channel.EditUser(sServiceKey, sSessionKey, objUser);
        }

        public void DeactivateUser(string sServiceKey, string sSessionKey, BRAVAFEN_USER objUser) {
            base.Channel.DeactivateUser(sServiceKey, sSessionKey, objUser);
        }

        public BRAVAFEN_USER[] PerformUserSearch(string sServiceKey, string sSessionKey, string sSearchString) {
            return base.Channel.PerformUserSearch(sServiceKey, sSessionKey, sSearchString);
        }

        public BRAVAFENUserSearchResultItem[] PerformUserSearchResult(string sServiceKey, string sSessionKey, string sSearchString) {
            // Unlike PerformUserSearch, this returns result items, the type from which
            // SearchContactForm reads User and Address.
            return base.Channel.PerformUserSearchResult(sServiceKey, sSessionKey, sSearchString);
        }

        public BRAVAFEN_USER GetUserProfile(string sServiceKey, string sSessionKey, int iIDUser) {
            return base.Channel.GetUserProfile(sServiceKey, sSessionKey, iIDUser);
        }

        public BRAVAFEN_USER_ADDRESS SaveUserAddress(string sServiceKey, string sSessionKey, BRAVAFEN_USER_ADDRESS objAddress) {
            return base.Channel.SaveUserAddress(sServiceKey, sSessionKey, objAddress);
        }

        public BRAVAFEN_USER_ADDRESS[] GetUserAddresses(string sServiceKey, string sSessionKey) {
            // Takes no user ID, while GetSpecificUserAddresses below takes iIDUser. The same
            // pairing holds for GetUserResponses and GetSpecificUserResponses.
            return base.Channel.GetUserAddresses(sServiceKey, sSessionKey);
        }

        public BRAVAFEN_USER_ADDRESS GetUserAddress(string sServiceKey, string sSessionKey, int iAddressID) {
            return base.Channel.GetUserAddress(sServiceKey, sSessionKey, iAddressID);
        }

        public BRAVAFEN_USER_ADDRESS[] GetSpecificUserAddresses(string sServiceKey, string sSessionKey, int iIDUser) {
            return base.Channel.GetSpecificUserAddresses(sServiceKey, sSessionKey, iIDUser);
        }

        public BRAVAFEN_USER_FIELD_RESPONSE SaveResponse(string sServiceKey, string sSessionKey, BRAVAFEN_USER_FIELD_RESPONSE objResponse) {
            return base.Channel.SaveResponse(sServiceKey, sSessionKey, objResponse);
        }

        public BRAVAFEN_USER_FIELD_RESPONSE[] GetUserResponses(string sServiceKey, string sSessionKey) {
            return base.Channel.GetUserResponses(sServiceKey, sSessionKey);
        }

        public BRAVAFEN_USER_FIELD_RESPONSE[] GetSpecificUserResponses(string sServiceKey, string sSessionKey, int iIDUser) {
            return base.Channel.GetSpecificUserResponses(sServiceKey, sSessionKey, iIDUser);
        }

        public BRAVAFENFieldCultured[] GetUserFields(string sServiceKey, string sCulture) {
            // The field list and its options take a culture name instead of a session key.
            return base.Channel.GetUserFields(sServiceKey, sCulture);
        }

        public BRAVAFENFieldOptionCultured[] GetUserFieldOptions(string sServiceKey, int iIDField, string sCulture) {
            return base.Channel.GetUserFieldOptions(sServiceKey, iIDField, sCulture);
        }

        public BRAVAFENFieldOptionCultured GetUserFieldOption(string sServiceKey, int iFieldOptionID, string sCulture) {
            return base.Channel.GetUserFieldOption(sServiceKey, iFieldOptionID, sCulture);
        }

        public BRAVAFEN_USER_PHONE SaveUserPhone(string sServiceKey, string sSessionKey, BRAVAFEN_USER_PHONE objPhone) {
            return base.Channel.SaveUserPhone(sServiceKey, sSessionKey, objPhone);
        }

        public BRAVAFEN_USER_PHONE GetUserPhone(string sServiceKey, string sSessionKey, int iPhoneID) {
            return base.Channel.GetUserPhone(sServiceKey, sSessionKey, iPhoneID);
        }

        public BRAVAFEN_USER_PHONE[] GetUserPhones(string sServiceKey, string sSessionKey) {
            return base.Channel.GetUserPhones(sServiceKey, sSessionKey);
        }

        public BRAVAFEN_COUNTRY[] GetCountryList(string sServiceKey) {
            // Needs only the service key, so it can be called before any login.
            return base.Channel.GetCountryList(sServiceKey);
        }

        public string GetErrorMessage(string sKey, string sCultureName) {
            // Its first argument is sKey, not the service key, and it is paired with a culture
            // name.
            return base.Channel.GetErrorMessage(sKey, sCultureName);
        }

        public System.DateTime GetCurrentDate(string sServiceKey) {
            // Returns the service's DateTime and needs only the service key.
            return base.Channel.GetCurrentDate(sServiceKey);
        }
    }
}
