namespace JaldeFen.NET.Client.NetWS {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservices.jaldefen.com/", ConfigurationName="NetWS.MelnoNiaSoap")]
    public interface MelnoNiaSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/PerformTest", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string PerformTest();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/Login", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        NETSessionInfo Login(string sServiceKey, string sEmail, string sPassword);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/LoginWithFacebook", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        NETSessionInfo LoginWithFacebook(string sServiceKey, string sFBToken, string sFBExpiration, string sFBUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/LinkFacebookToAccount", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void LinkFacebookToAccount(string sServiceKey, string sSessionKey, string sFBToken, string sFBExpiration, string sFBUID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/VerifyEmailAddress", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER VerifyEmailAddress(string sServiceKey, string sEmail);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/RecoverPassword", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void RecoverPassword(string sServiceKey, string sEmail, string sCultureName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetPasswordHint", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetPasswordHint(string sServiceKey, string sEmail);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/LoginWithSessionKey", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        NETSessionInfo LoginWithSessionKey(string sServiceKey, string sSessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/AddUser", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER AddUser(string sServiceKey, BRAVAFEN_USER objUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/EditUser", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER EditUser(string sServiceKey, string sSessionKey, BRAVAFEN_USER objUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/DeactivateUser", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void DeactivateUser(string sServiceKey, string sSessionKey, BRAVAFEN_USER objUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/PerformUserSearch", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER[] PerformUserSearch(string sServiceKey, string sSessionKey, string sSearchString);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/PerformUserSearchResult", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFENUserSearchResultItem[] PerformUserSearchResult(string sServiceKey, string sSessionKey, string sSearchString);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserProfile", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER GetUserProfile(string sServiceKey, string sSessionKey, int iIDUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/SaveUserAddress", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_ADDRESS SaveUserAddress(string sServiceKey, string sSessionKey, BRAVAFEN_USER_ADDRESS objAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserAddresses", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_ADDRESS[] GetUserAddresses(string sServiceKey, string sSessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserAddress", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_ADDRESS GetUserAddress(string sServiceKey, string sSessionKey, int iAddressID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetSpecificUserAddresses", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_ADDRESS[] GetSpecificUserAddresses(string sServiceKey, string sSessionKey, int iIDUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/SaveResponse", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_FIELD_RESPONSE SaveResponse(string sServiceKey, string sSessionKey, BRAVAFEN_USER_FIELD_RESPONSE objResponse);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserResponses", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_FIELD_RESPONSE[] GetUserResponses(string sServiceKey, string sSessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetSpecificUserResponses", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_FIELD_RESPONSE[] GetSpecificUserResponses(string sServiceKey, string sSessionKey, int iIDUser);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserFields", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFENFieldCultured[] GetUserFields(string sServiceKey, string sCulture);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserFieldOptions", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFENFieldOptionCultured[] GetUserFieldOptions(string sServiceKey, int iIDField, string sCulture);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserFieldOption", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFENFieldOptionCultured GetUserFieldOption(string sServiceKey, int iFieldOptionID, string sCulture);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/SaveUserPhone", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_PHONE SaveUserPhone(string sServiceKey, string sSessionKey, BRAVAFEN_USER_PHONE objPhone);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserPhone", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_PHONE GetUserPhone(string sServiceKey, string sSessionKey, int iPhoneID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetUserPhones", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_USER_PHONE[] GetUserPhones(string sServiceKey, string sSessionKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetCountryList", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        BRAVAFEN_COUNTRY[] GetCountryList(string sServiceKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetErrorMessage", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetErrorMessage(string sKey, string sCultureName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.jaldefen.com/GetCurrentDate", ReplyAction="*")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFEN_FIELD_OPTION[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(GSAItem))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BRAVAFENSessionKey))]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.DateTime GetCurrentDate(string sServiceKey);
    }
}
