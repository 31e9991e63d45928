/*
 * An empty result shape, matched on the wire by contract name and namespace.
 */
using System.Runtime.Serialization;

namespace PELRIMEX.Common.Interface.PELRIMEXRenderService
{
    [DataContract(Name = "RequestResult", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class RequestResult
    {
    }
}
