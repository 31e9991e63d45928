namespace PELRIMEX.Common.Interface.PELRIMEXProductsService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.18046")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://webservices.catalogportal.example/")]
    public enum BRAVAFENUserProductUpdateEligibility : int {
        
        Updatable,
        
        HasWarning,
        
        Blocked,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservices.catalogportal.example/", ConfigurationName="PELRIMEXProductsService.JaldeFenProductsSoap")]
    public interface JaldeFenProductsSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/DoDownloadWithSerialNumber", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENFile DoDownloadWithSerialNumber(string sServiceKey, string sSessionKey, string sIP, int iIDProduct, int iIDSupplier, int iIDSupplierType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/DoDownloadWithoutSerialNumber", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENFile DoDownloadWithoutSerialNumber(string sServiceKey, string sSessionKey, string sIP, int iIDProduct);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/DoDownloadWithoutSession", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENFile DoDownloadWithoutSession(string sServiceKey, string sIP, int iIDProduct);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetProductByProductKey", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFEN_PRODUCT GetProductByProductKey(string sServiceKey, string sSessionKey, string sProductKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetProductByProductKeyWithoutSession", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFEN_PRODUCT GetProductByProductKeyWithoutSession(string sServiceKey, string sProductKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetProductChangeLog", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFEN_PRODUCT_CHANGE_LOG[] GetProductChangeLog(string sServiceKey, string sProductVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetProductDownloadReport", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        System.Data.DataSet GetProductDownloadReport(string sServiceKey, string sSessionKey, int iIDSupplier, int iIDSupplierType, System.DateTime dtBegin, System.DateTime dtEnd);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/IsProductUpdateRequired", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        bool IsProductUpdateRequired(string sProductGUID, string sCurrentVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetUpdatePackageHeader", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENPckgHeader GetUpdatePackageHeader(string sProductGUID, PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENPckgHeader objLocalHeader);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetUpdatePackage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENPckg GetUpdatePackage(string sProductGUID, PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENPckgHeader objLocalHeader);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/IsUserProductUpdatePackageGenerating", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        bool IsUserProductUpdatePackageGenerating(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sLibraryGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/IsUserProductUpdatePackageGenerated", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        bool IsUserProductUpdatePackageGenerated(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sLibraryGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/IsUserProductUpdateRequired", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        bool IsUserProductUpdateRequired(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetUserProductUpdatePackageInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENPckgHeader GetUserProductUpdatePackageInfo(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetUserProductCurrentInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENPckgHeader GetUserProductCurrentInfo(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetUserProductUpdatePackage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENPckg GetUserProductUpdatePackage(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/StartGeneratingUserProductUpdatePackage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        string StartGeneratingUserProductUpdatePackage(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/StartGeneratingUserProductUpdatePackage2013", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        string StartGeneratingUserProductUpdatePackage2013(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetUserProductUpdateEligibility", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        PELRIMEX.Common.Interface.PELRIMEXProductsService.BRAVAFENUserProductUpdateEligibilityResult GetUserProductUpdateEligibility(string sServiceKey, string sSessionKey, string sSoftwareGUID, string sSoftwareVersion, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, System.DateTime dtProductLocalVersion);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetErrorMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        string GetErrorMessage(string sKey, string sCultureName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://webservices.catalogportal.example/GetCurrentDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(PELRIMEX.Common.Interface.PELRIMEXProductsService.GSAItem))]
        System.DateTime GetCurrentDate(string sServiceKey);
    }
}
