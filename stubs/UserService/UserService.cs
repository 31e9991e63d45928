// Stand-in for the "NET" user service (ClientNetwork.asmx, back end in 017): the tree's MelnoNiaSoap
// contract served over WCF BasicHttpBinding, users and their data kept in memory. Errors go back as
// SOAP faults whose message is an error key; GetErrorMessage turns a key into text.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using JaldeFen.NET.Client.NetWS;

namespace UserService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single, IncludeExceptionDetailInFaults = true)]  // Mono sends a FaultException's reason only with this
    public class UserService : MelnoNiaSoap
    {
        private readonly List<BRAVAFEN_USER> _lstUsers = new List<BRAVAFEN_USER>();
        private readonly Dictionary<string, int> _mapSessions = new Dictionary<string, int>();
        private readonly Dictionary<string, int> _mapFacebookAccounts = new Dictionary<string, int>();
        private readonly List<BRAVAFEN_USER_ADDRESS> _lstAddresses = new List<BRAVAFEN_USER_ADDRESS>();
        private readonly List<BRAVAFEN_USER_PHONE> _lstPhones = new List<BRAVAFEN_USER_PHONE>();
        private readonly List<BRAVAFEN_USER_FIELD_RESPONSE> _lstResponses = new List<BRAVAFEN_USER_FIELD_RESPONSE>();
        private readonly List<BRAVAFEN_FIELD> _lstFields = new List<BRAVAFEN_FIELD>();
        private readonly List<BRAVAFEN_FIELD_OPTION> _lstOptions = new List<BRAVAFEN_FIELD_OPTION>();
        private readonly List<BRAVAFEN_COUNTRY> _lstCountries = new List<BRAVAFEN_COUNTRY>();
        private int _iLastID;

        private static readonly Dictionary<string, string> _mapMessages = new Dictionary<string, string>
        {
            { "UserNotFound", "There is no user with this e-mail address." },
            { "InvalidPassword", "The password is incorrect." },
            { "EmailAlreadyExists", "This e-mail address is already registered." },
            { "InvalidSession", "Your session is not valid. Please log in again." },
            { "FacebookAccountNotLinked", "This Facebook account is not linked to a user." },
            { "ItemDoesNotExists", "The item does not exist." },
        };

        /// <summary>E-mails the service has sent (recipient, text), newest last.</summary>
        public readonly List<KeyValuePair<string, string>> SentMails = new List<KeyValuePair<string, string>>();

        public UserService()
        {
            foreach (string sCountry in new[] { "Brazil", "Mexico", "United States" })
                _lstCountries.Add(new BRAVAFEN_COUNTRY { ID = NextID(), Name = sCountry, Description = sCountry });
            string[][] arrFields = { new[] { "Language", "English", "Portuguese", "Spanish" }, new[] { "Technical skills", "Revit", "AutoCAD" }, new[] { "Industries", "Architecture", "Engineering" }, new[] { "Avatar" } };
            for (int i = 0; i < arrFields.Length; i++)
            {
                BRAVAFEN_USER_FIELD objField = new BRAVAFEN_USER_FIELD { ID = i + 1, NameKey = arrFields[i][0], Order = i + 1, Public = true };
                _lstFields.Add(objField);
                foreach (string sOption in arrFields[i].Skip(1))
                    _lstOptions.Add(new BRAVAFEN_FIELD_OPTION { ID = NextID(), Field = objField, NameKey = sOption });
            }
        }

        private int NextID() { return ++_iLastID; }

        private static FaultException Fault(string sKey) { return new FaultException(sKey); }

        private BRAVAFEN_USER FindUser(Func<BRAVAFEN_USER, bool> fnMatch, string sErrorKey)
        {
            BRAVAFEN_USER objUser = _lstUsers.FirstOrDefault(fnMatch);
            if (objUser == null) throw Fault(sErrorKey);
            return objUser;
        }

        private BRAVAFEN_USER UserByEmail(string sEmail)
        {
            return FindUser(u => String.Equals(u.Email, sEmail, StringComparison.OrdinalIgnoreCase), "UserNotFound");
        }

        private BRAVAFEN_USER SessionUser(string sSessionKey)
        {
            int iID;
            if (sSessionKey == null || !_mapSessions.TryGetValue(sSessionKey, out iID)) throw Fault("InvalidSession");
            return FindUser(u => u.ID == iID, "InvalidSession");
        }

        private NETSessionInfo NewSession(BRAVAFEN_USER objUser)
        {
            NETSessionInfo objSession = new NETSessionInfo { Key = Guid.NewGuid().ToString("N"), User = objUser };
            _mapSessions[objSession.Key] = objUser.ID;
            return objSession;
        }

        public string PerformTest() { return "OK"; }

        public NETSessionInfo Login(string sServiceKey, string sEmail, string sPassword)
        {
            BRAVAFEN_USER objUser = UserByEmail(sEmail);
            if (objUser.Password != sPassword) throw Fault("InvalidPassword");
            return NewSession(objUser);
        }

        public NETSessionInfo LoginWithSessionKey(string sServiceKey, string sSessionKey)
        {
            return NewSession(SessionUser(sSessionKey));
        }

        /// <summary>The token is checked with the Facebook stand-in; a linked account wins over a user with the same e-mail.</summary>
        public NETSessionInfo LoginWithFacebook(string sServiceKey, string sFBToken, string sFBExpiration, string sFBUID)
        {
            string sFacebookUser = Facebook.FacebookSignIn.GetUserID(sFBToken);
            if (sFacebookUser == null || sFacebookUser != sFBUID) throw Fault("FacebookAccountNotLinked");
            int iID;
            if (_mapFacebookAccounts.TryGetValue(sFBUID, out iID)) return NewSession(FindUser(u => u.ID == iID, "UserNotFound"));
            return NewSession(FindUser(u => String.Equals(u.Email, sFacebookUser, StringComparison.OrdinalIgnoreCase), "FacebookAccountNotLinked"));
        }

        public void LinkFacebookToAccount(string sServiceKey, string sSessionKey, string sFBToken, string sFBExpiration, string sFBUID)
        {
            BRAVAFEN_USER objUser = SessionUser(sSessionKey);
            if (Facebook.FacebookSignIn.GetUserID(sFBToken) != sFBUID) throw Fault("FacebookAccountNotLinked");
            _mapFacebookAccounts[sFBUID] = objUser.ID;
        }

        public BRAVAFEN_USER VerifyEmailAddress(string sServiceKey, string sEmail) { return UserByEmail(sEmail); }

        public void RecoverPassword(string sServiceKey, string sEmail, string sCultureName)
        {
            BRAVAFEN_USER objUser = UserByEmail(sEmail);
            SentMails.Add(new KeyValuePair<string, string>(objUser.Email, "Your password is: " + objUser.Password));
        }

        public string GetPasswordHint(string sServiceKey, string sEmail) { return UserByEmail(sEmail).PasswordHint; }

        public BRAVAFEN_USER AddUser(string sServiceKey, BRAVAFEN_USER objUser)
        {
            if (_lstUsers.Any(u => String.Equals(u.Email, objUser.Email, StringComparison.OrdinalIgnoreCase))) throw Fault("EmailAlreadyExists");
            objUser.ID = NextID();
            _lstUsers.Add(objUser);
            return objUser;
        }

        public BRAVAFEN_USER EditUser(string sServiceKey, string sSessionKey, BRAVAFEN_USER objUser)
        {
            BRAVAFEN_USER objStored = SessionUser(sSessionKey);
            objStored.Name = objUser.Name;
            objStored.Country = objUser.Country;
            objStored.Birth = objUser.Birth;
            objStored.PasswordHint = objUser.PasswordHint;
            if (!String.IsNullOrEmpty(objUser.Password)) objStored.Password = objUser.Password;
            return objStored;
        }

        public void DeactivateUser(string sServiceKey, string sSessionKey, BRAVAFEN_USER objUser)
        {
            _lstUsers.Remove(SessionUser(sSessionKey));
        }

        public BRAVAFEN_USER[] PerformUserSearch(string sServiceKey, string sSessionKey, string sSearchString)
        {
            SessionUser(sSessionKey);
            return _lstUsers.Where(u => (u.Name + " " + u.Email).IndexOf(sSearchString, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
        }

        public BRAVAFENUserSearchResultItem[] PerformUserSearchResult(string sServiceKey, string sSessionKey, string sSearchString)
        {
            return PerformUserSearch(sServiceKey, sSessionKey, sSearchString).Select(u =>
            {
                BRAVAFEN_USER_ADDRESS objAddress = _lstAddresses.FirstOrDefault(a => a.User.ID == u.ID);
                return new BRAVAFENUserSearchResultItem { User = u, Address = objAddress, UserName = u.Name, CountryName = u.Country != null ? u.Country.Name : null, CityName = objAddress != null ? objAddress.CityName : null, StateName = objAddress != null ? objAddress.StateName : null };
            }).ToArray();
        }

        public BRAVAFEN_USER GetUserProfile(string sServiceKey, string sSessionKey, int iIDUser)
        {
            SessionUser(sSessionKey);
            return FindUser(u => u.ID == iIDUser, "UserNotFound");
        }

        public BRAVAFEN_USER_ADDRESS SaveUserAddress(string sServiceKey, string sSessionKey, BRAVAFEN_USER_ADDRESS objAddress)
        {
            objAddress.User = SessionUser(sSessionKey);
            _lstAddresses.RemoveAll(a => a.ID == objAddress.ID && objAddress.ID != 0);
            if (objAddress.ID == 0) objAddress.ID = NextID();
            _lstAddresses.Add(objAddress);
            return objAddress;
        }

        public BRAVAFEN_USER_ADDRESS[] GetUserAddresses(string sServiceKey, string sSessionKey)
        {
            return GetSpecificUserAddresses(sServiceKey, sSessionKey, SessionUser(sSessionKey).ID);
        }

        public BRAVAFEN_USER_ADDRESS GetUserAddress(string sServiceKey, string sSessionKey, int iAddressID)
        {
            int iUserID = SessionUser(sSessionKey).ID;
            BRAVAFEN_USER_ADDRESS objAddress = _lstAddresses.FirstOrDefault(a => a.ID == iAddressID && a.User.ID == iUserID);
            if (objAddress == null) throw Fault("ItemDoesNotExists");
            return objAddress;
        }

        public BRAVAFEN_USER_ADDRESS[] GetSpecificUserAddresses(string sServiceKey, string sSessionKey, int iIDUser)
        {
            SessionUser(sSessionKey);
            return _lstAddresses.Where(a => a.User.ID == iIDUser).ToArray();
        }

        public BRAVAFEN_USER_FIELD_RESPONSE SaveResponse(string sServiceKey, string sSessionKey, BRAVAFEN_USER_FIELD_RESPONSE objResponse)
        {
            objResponse.UserOwner = SessionUser(sSessionKey);
            _lstResponses.RemoveAll(r => r.UserOwner.ID == objResponse.UserOwner.ID && r.Field.ID == objResponse.Field.ID);
            objResponse.ID = NextID();
            _lstResponses.Add(objResponse);
            return objResponse;
        }

        public BRAVAFEN_USER_FIELD_RESPONSE[] GetUserResponses(string sServiceKey, string sSessionKey)
        {
            return GetSpecificUserResponses(sServiceKey, sSessionKey, SessionUser(sSessionKey).ID);
        }

        public BRAVAFEN_USER_FIELD_RESPONSE[] GetSpecificUserResponses(string sServiceKey, string sSessionKey, int iIDUser)
        {
            SessionUser(sSessionKey);
            return _lstResponses.Where(r => r.UserOwner.ID == iIDUser).ToArray();
        }

        public BRAVAFENFieldCultured[] GetUserFields(string sServiceKey, string sCulture)
        {
            return _lstFields.Select(f => new BRAVAFENFieldCultured { Field = f, FieldName = f.NameKey }).ToArray();
        }

        public BRAVAFENFieldOptionCultured[] GetUserFieldOptions(string sServiceKey, int iIDField, string sCulture)
        {
            return _lstOptions.Where(o => o.Field.ID == iIDField).Select(o => new BRAVAFENFieldOptionCultured { Option = o, OptionName = o.NameKey }).ToArray();
        }

        public BRAVAFENFieldOptionCultured GetUserFieldOption(string sServiceKey, int iFieldOptionID, string sCulture)
        {
            BRAVAFEN_FIELD_OPTION objOption = _lstOptions.FirstOrDefault(o => o.ID == iFieldOptionID);
            if (objOption == null) throw Fault("ItemDoesNotExists");
            return new BRAVAFENFieldOptionCultured { Option = objOption, OptionName = objOption.NameKey };
        }

        public BRAVAFEN_USER_PHONE SaveUserPhone(string sServiceKey, string sSessionKey, BRAVAFEN_USER_PHONE objPhone)
        {
            objPhone.User = SessionUser(sSessionKey);
            _lstPhones.RemoveAll(p => p.ID == objPhone.ID && objPhone.ID != 0);
            if (objPhone.ID == 0) objPhone.ID = NextID();
            _lstPhones.Add(objPhone);
            return objPhone;
        }

        public BRAVAFEN_USER_PHONE GetUserPhone(string sServiceKey, string sSessionKey, int iPhoneID)
        {
            BRAVAFEN_USER_PHONE objPhone = GetUserPhones(sServiceKey, sSessionKey).FirstOrDefault(p => p.ID == iPhoneID);
            if (objPhone == null) throw Fault("ItemDoesNotExists");
            return objPhone;
        }

        public BRAVAFEN_USER_PHONE[] GetUserPhones(string sServiceKey, string sSessionKey)
        {
            int iUserID = SessionUser(sSessionKey).ID;
            return _lstPhones.Where(p => p.User.ID == iUserID).ToArray();
        }

        public BRAVAFEN_COUNTRY[] GetCountryList(string sServiceKey) { return _lstCountries.ToArray(); }

        /// <summary>An unknown key comes back as it is.</summary>
        public string GetErrorMessage(string sKey, string sCultureName)
        {
            string sMessage;
            return _mapMessages.TryGetValue(sKey, out sMessage) ? sMessage : sKey;
        }

        public DateTime GetCurrentDate(string sServiceKey) { return DateTime.Now; }
    }

    /// <summary>Hosts the service at an address (the client's NETServiceAddress setting points at this machine).</summary>
    public static class UserServiceHost
    {
        public static IDisposable Start(UserService objService, string sAddress)
        {
            ServiceHost objHost = new ServiceHost(objService);
            objHost.AddServiceEndpoint(typeof(MelnoNiaSoap), new BasicHttpBinding { MaxReceivedMessageSize = 50000000 }, sAddress);
            objHost.Open();
            return objHost;
        }
    }
}
