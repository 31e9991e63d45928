namespace PELRIMEX.Common.Interface.PELRIMEXTypicalRenderService {    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PELRIMEXTypicalRenderService.ITypicalCloudRenderServices")]
    public interface ITypicalCloudRenderServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITypicalCloudRenderServices/StartTypicalRenderRequest", ReplyAction="http://tempuri.org/ITypicalCloudRenderServices/StartTypicalRenderRequestResponse")]
        PELRIMEX.Common.Interface.PELRIMEXTypicalRenderService.TypicalRequestResult StartTypicalRenderRequest(string sServiceKey, string sSessionKey, byte[] arrTypical, int iWidth, int iHeight);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITypicalCloudRenderServices/StartTypicalRenderRequestFromWarehouse", ReplyAction="http://tempuri.org/ITypicalCloudRenderServices/StartTypicalRenderRequestFromWarehouse" +
            "Response")]
        PELRIMEX.Common.Interface.PELRIMEXTypicalRenderService.TypicalRequestResult StartTypicalRenderRequestFromWarehouse(string sServiceKey, string sSessionKey, string sProjectID, int iWidth, int iHeight);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ITypicalCloudRenderServices/GetTypicalRequestStatus", ReplyAction="http://tempuri.org/ITypicalCloudRenderServices/GetTypicalRequestStatusResponse")]
        PELRIMEX.Common.Interface.PELRIMEXTypicalRenderService.TypicalRequestResult GetTypicalRequestStatus(string sServiceKey, string sSessionKey, string sRequestNumber);
    }
}
