using System.Runtime.Serialization;

namespace PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService
{
    [DataContract(Name = "SearchResult", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class SearchResult
    {
    }
}
