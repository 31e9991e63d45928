namespace PELRIMEX.Common.Interface.PELRIMEXRenderService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RenderStatus", Namespace="http://schemas.datacontract.org/2004/07/PELRIMEX.Render.Core.Entities")]
    public enum RenderStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        InQueue = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WaitingSimilar = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Refused = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Processing = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Processed = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedStarting = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ready = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ProcessingTimeout = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedRequesting = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedProcessing = 9,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FailedCaching = 10,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        IncompleteProduct = 11,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="PELRIMEXRenderService.ICloudRenderServices")]
    public interface ICloudRenderServices {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudRenderServices/StartRenderRequest", ReplyAction="http://tempuri.org/ICloudRenderServices/StartRenderRequestResponse")]
        PELRIMEX.Common.Interface.PELRIMEXRenderService.RequestResult StartRenderRequest(string sServiceKey, string sSessionKey, string sAuthorNumber, string sLibraryNumber, string sPartNumber, string sAppliedOptions, int iWidth, int iHeight);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudRenderServices/GetRequestStatus", ReplyAction="http://tempuri.org/ICloudRenderServices/GetRequestStatusResponse")]
        PELRIMEX.Common.Interface.PELRIMEXRenderService.RequestResult GetRequestStatus(string sServiceKey, string sSessionKey, string sRequestNumber);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ICloudRenderServices/GetRequestResultCount", ReplyAction="http://tempuri.org/ICloudRenderServices/GetRequestResultCountResponse")]
        int GetRequestResultCount(string sServiceKey, string sSessionKey, string sRequestNumber);
    }
}
