namespace PELRIMEX.Common.Interface.PELRIMEXCloudService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PELRIMEXCloudService.ICloudService")]
    public interface ICloudService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudService/GetProduct", ReplyAction="http://tempuri.org/ICloudService/GetProductResponse")]
        PELRIMEX.Common.Interface.PELRIMEXCloudService.ContentCommunityProductResult GetProduct(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber, string sPartNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudService/GetTextureActualImage", ReplyAction="http://tempuri.org/ICloudService/GetTextureActualImageResponse")]
        byte[] GetTextureActualImage(string sServiceKey, string sSessionKey, string sAuthorNumber, string sTextureNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudService/GetTextureThumbnailImage", ReplyAction="http://tempuri.org/ICloudService/GetTextureThumbnailImageResponse")]
        byte[] GetTextureThumbnailImage(string sServiceKey, string sSessionKey, string sAuthorNumber, string sTextureNumber, int iWidth, int iHeight);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudService/GetFSRParameters", ReplyAction="http://tempuri.org/ICloudService/GetFSRParametersResponse")]
        PELRIMEX.Common.Interface.PELRIMEXCloudService.FSRParameter[] GetFSRParameters(string sServiceKey, string sSessionKey, string sCultureName, int iConstructionType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudService/GetTrialDaysForProduct", ReplyAction="http://tempuri.org/ICloudService/GetTrialDaysForProductResponse")]
        int GetTrialDaysForProduct(string sServiceKey, string sSessionKey, int iUsedDays, string sFeatureRequested);
    }
}
