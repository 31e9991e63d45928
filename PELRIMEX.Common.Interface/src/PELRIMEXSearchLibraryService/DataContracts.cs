/*
 * One search hit: the author and library by number and name, and the part by number with a
 * description; members serialize under their property names.
 */
using System.Runtime.Serialization;

namespace PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService
{
    [DataContract(Name = "SearchResult", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class SearchResult
    {
        [DataMember] public string AuthorNumber { get; set; }
        [DataMember] public string AuthorName { get; set; }
        [DataMember] public string LibraryNumber { get; set; }
        [DataMember] public string LibraryName { get; set; }
        [DataMember] public string PartNumber { get; set; }
        [DataMember] public string Description { get; set; }
    }
}
