namespace PELRIMEX.Common.Interface.PELRIMEXLibraryService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="PlatformType", Namespace="http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices." +
        "Entities")]
    public enum PlatformType : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RALMETEC = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        MEP = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        AEC = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SKU = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BROWSER = 5,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PELRIMEXLibraryService.ILibraryService")]
    public interface ILibraryService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetAuthors", ReplyAction="http://tempuri.org/ILibraryService/GetAuthorsResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentCommunityAuthor[] GetAuthors();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetAuthorsByService", ReplyAction="http://tempuri.org/ILibraryService/GetAuthorsByServiceResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentCommunityAuthor[] GetAuthorsByService(string sServiceKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetAuthorByNumber", ReplyAction="http://tempuri.org/ILibraryService/GetAuthorByNumberResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentCommunityAuthor GetAuthorByNumber(string sNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetLibraries", ReplyAction="http://tempuri.org/ILibraryService/GetLibrariesResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentCommunityLibrary[] GetLibraries(string sAuthorNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetLibraryByNumber", ReplyAction="http://tempuri.org/ILibraryService/GetLibraryByNumberResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentCommunityLibrary GetLibraryByNumber(string sAuthorNumber, string sLibraryNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetLibrariesByNumber", ReplyAction="http://tempuri.org/ILibraryService/GetLibrariesByNumberResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentCommunityLibrary[] GetLibrariesByNumber(string[] arrLibrariesNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetLibraryInfo", ReplyAction="http://tempuri.org/ILibraryService/GetLibraryInfoResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentCommunityInfo GetLibraryInfo(string sAuthorNumber, string sLibraryNumber, string cdVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetLibraryChangeLog", ReplyAction="http://tempuri.org/ILibraryService/GetLibraryChangeLogResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.LibraryChangeLog GetLibraryChangeLog(string sAuthorNumber, string sLibraryNumber, string sLibraryVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/SetLibraryVisibility", ReplyAction="http://tempuri.org/ILibraryService/SetLibraryVisibilityResponse")]
        void SetLibraryVisibility(string sLibraryNumber, PlatformType objPlatformType, bool bHide);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/GetLibraryVisibility", ReplyAction="http://tempuri.org/ILibraryService/GetLibraryVisibilityResponse")]
        PELRIMEX.Common.Interface.PELRIMEXLibraryService.ContentPlatformVisibility GetLibraryVisibility(string sLibraryNumber, PlatformType objPlatformType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILibraryService/ChangeLibraryActiveFlag", ReplyAction="http://tempuri.org/ILibraryService/ChangeLibraryActiveFlagResponse")]
        void ChangeLibraryActiveFlag(string sLibraryNumber, bool bChangeToActive);
    }
}
