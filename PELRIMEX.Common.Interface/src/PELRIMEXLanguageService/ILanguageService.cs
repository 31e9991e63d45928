namespace PELRIMEX.Common.Interface.PELRIMEXLanguageService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PELRIMEXLanguageService.ILanguageService")]
    public interface ILanguageService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILanguageService/GetErrorMessage", ReplyAction="http://tempuri.org/ILanguageService/GetErrorMessageResponse")]
        string GetErrorMessage(string sErrorCode, string sCultureName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ILanguageService/GetFeatureHTMLMessage", ReplyAction="http://tempuri.org/ILanguageService/GetFeatureHTMLMessageResponse")]
        string GetFeatureHTMLMessage(string sServiceKey, string sSessionKey, string sCultureName, string sFeature);
    }
}
