namespace PELRIMEX.Common.Interface.PELRIMEXMailService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservices.catalogportal.example/", ConfigurationName="PELRIMEXMailService.JaldeFenMailingSoap")]
    public interface JaldeFenMailingSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/SendTemplateEmail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXMailService.BRAVAFEN_MAIL))]
        bool SendTemplateEmail(PELRIMEX.Common.Interface.PELRIMEXMailService.BRAVAFEN_MAIL_TEMPLATE objEmail);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/SendEmail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXMailService.BRAVAFEN_MAIL))]
        bool SendEmail(string sMailAddresses, string sSubject, string sBodyMessage, bool bIsHtml);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetErrorMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXMailService.BRAVAFEN_MAIL))]
        string GetErrorMessage(string sKey, string sCultureName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetCurrentDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXMailService.BRAVAFEN_MAIL))]
        System.DateTime GetCurrentDate(string sServiceKey);
    }
}
