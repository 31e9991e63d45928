using System.Runtime.Serialization;

namespace PELRIMEX.Common.Interface.PELRIMEXCloudService
{
    /// <summary>
    /// One FSR parameter with its defaults; Rule, Unit and SelectionType carry the numbers of
    /// the FSR enums.
    /// </summary>
    [DataContract(Name = "FSRParameter", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class FSRParameter
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public int Rule { get; set; }
        [DataMember] public int Unit { get; set; }
        [DataMember] public int SelectionType { get; set; }
        [DataMember] public string DefaultValue { get; set; }
        [DataMember] public string DefaultProjectValue { get; set; }
    }

    [DataContract(Name = "ContentCommunityProductResult", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class ContentCommunityProductResult
    {
    }
}
