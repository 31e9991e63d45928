namespace PELRIMEX.Common.Interface.PELRIMEXAuthorService {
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
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PELRIMEXAuthorService.IAuthorService")]
    public interface IAuthorService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorService/GetModuleFileVersion", ReplyAction="http://tempuri.org/IAuthorService/GetModuleFileVersionResponse")]
        string GetModuleFileVersion(string sAuthorNumber, string sMajorMinorBase, int iPlatformID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorService/GetModuleFileName", ReplyAction="http://tempuri.org/IAuthorService/GetModuleFileNameResponse")]
        string GetModuleFileName(string sAuthorNumber, string sMajorMinorBase, int iPlatformID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorService/SetAuthorVisibility", ReplyAction="http://tempuri.org/IAuthorService/SetAuthorVisibilityResponse")]
        void SetAuthorVisibility(string sAuthorNumber, PlatformType objPlatformType, bool bHide);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAuthorService/GetAuthorVisibility", ReplyAction="http://tempuri.org/IAuthorService/GetAuthorVisibilityResponse")]
        PELRIMEX.Common.Interface.PELRIMEXAuthorService.ContentPlatformVisibility GetAuthorVisibility(string sAuthorNumber, PlatformType objPlatformType);
    }
}
