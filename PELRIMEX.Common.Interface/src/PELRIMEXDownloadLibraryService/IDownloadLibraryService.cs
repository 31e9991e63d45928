namespace PELRIMEX.Common.Interface.PELRIMEXDownloadLibraryService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PELRIMEXDownloadLibraryService.IDownloadLibraryService")]
    public interface IDownloadLibraryService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDownloadLibraryService/LogDownloadLibrary", ReplyAction="http://tempuri.org/IDownloadLibraryService/LogDownloadLibraryResponse")]
        PELRIMEX.Common.Interface.PELRIMEXDownloadLibraryService.DownloadRequestResult LogDownloadLibrary(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDownloadLibraryService/LogDownloadLibraryPrices", ReplyAction="http://tempuri.org/IDownloadLibraryService/LogDownloadLibraryPricesResponse")]
        PELRIMEX.Common.Interface.PELRIMEXDownloadLibraryService.DownloadRequestResult LogDownloadLibraryPrices(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDownloadLibraryService/LogDownloadAuthorTextures", ReplyAction="http://tempuri.org/IDownloadLibraryService/LogDownloadAuthorTexturesResponse")]
        PELRIMEX.Common.Interface.PELRIMEXDownloadLibraryService.DownloadRequestResult LogDownloadAuthorTextures(string sServiceKey, string sSessionKey, string sAuthorNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IDownloadLibraryService/LogDownloadLibraryProduct", ReplyAction="http://tempuri.org/IDownloadLibraryService/LogDownloadLibraryProductResponse")]
        PELRIMEX.Common.Interface.PELRIMEXDownloadLibraryService.DownloadRequestResult LogDownloadLibraryProduct(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber, string sPartNumber, string sGraphicFilename);
    }
}
