/*
 * Plain data shapes exchanged with the library service through DataContractSerializer: a library's
 * identity and metadata length, one version's change text, a per-platform visibility flag and an
 * empty info shape. The serializer matches each type by the contract name and namespace set on it,
 * so changing those breaks the exchange even when the C# names stay.
 */
using System.Runtime.Serialization;

namespace PELRIMEX.Common.Interface.PELRIMEXLibraryService
{
    // Data contracts of ILibraryService that the service reference did not carry (its
    // ContentCommunityAuthor is in Properties).

    [DataContract(Name = "ContentCommunityLibrary", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class ContentCommunityLibrary
    {
        [DataMember] public string AuthorNumber { get; set; }
        [DataMember] public string Number { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Version { get; set; }
        [DataMember] public long MetadataLength { get; set; }
    }

    [DataContract(Name = "ContentCommunityInfo", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class ContentCommunityInfo
    {
    }

    /// <summary>
    /// The changes of one library version, shown as text.
    /// </summary>
    [DataContract(Name = "LibraryChangeLog", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices")]
    public class LibraryChangeLog
    {
        [DataMember] public string Version { get; set; }
        [DataMember] public string Log { get; set; }

        /// <summary>
        /// Only the log text is returned, so wherever an entry is turned into a string the version
        /// does not show.
        /// </summary>
        public override string ToString()
        {
            return Log;
        }
    }

    [DataContract(Name = "ContentPlatformVisibility", Namespace = "http://schemas.datacontract.org/2004/07/ContentCommunity.WCFServices.Entities")]
    public class ContentPlatformVisibility
    {
        [DataMember] public string Platform { get; set; }
        [DataMember] public bool Visible { get; set; }
    }
}
