/*
 * Declares the client side of a WCF content service: five paged queries return a
 * MetroContentResult and four logging calls return nothing. MetroContentServiceClient implements
 * the same contract by forwarding every call unchanged to the channel that ClientBase builds.
 * Every operation takes sServiceKey and sSessionKey first. The caller supplies the binding and
 * endpoint when constructing the client. The two data contracts give the shape of the returned
 * content, and their contract names and namespace must match the service's for the replies to
 * deserialize.
 */
namespace PELRIMEX.Common.Interface.MetroContentService {
    
    /// <summary>
    /// The start-page content service: the user's favorites, recently inserted items and search
    /// over the catalogue, in pages; and the user's actions it learns from.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="MetroContentService.IMetroContentService")]
    public interface IMetroContentService {
        
        /// <summary>
        /// Each Action and ReplyAction pair names the request and reply messages on the wire;
        /// changing either string makes the call no longer match the service's operation.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/ListFavorites", ReplyAction="http://tempuri.org/IMetroContentService/ListFavoritesResponse")]
        MetroContentResult ListFavorites(string sServiceKey, string sSessionKey, int iPageSize, int iGraphicType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/ListNextFavorites", ReplyAction="http://tempuri.org/IMetroContentService/ListNextFavoritesResponse")]
        MetroContentResult ListNextFavorites(string sServiceKey, string sSessionKey, int iPage, int iPageSize, int iGraphicType);
        
        /// <summary>
        /// Takes iOffset where the other paging calls take iPage; the client passes either through
        /// untouched, so callers must use the form each operation expects.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/ListNextRecent", ReplyAction="http://tempuri.org/IMetroContentService/ListNextRecentResponse")]
        MetroContentResult ListNextRecent(string sServiceKey, string sSessionKey, int iOffset, int iPageSize, int iGraphicType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/SearchContent", ReplyAction="http://tempuri.org/IMetroContentService/SearchContentResponse")]
        MetroContentResult SearchContent(string sServiceKey, string sSessionKey, string sTerm, int iPageSize, int iGraphicType);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/SearchNextContent", ReplyAction="http://tempuri.org/IMetroContentService/SearchNextContentResponse")]
        MetroContentResult SearchNextContent(string sServiceKey, string sSessionKey, string sTerm, int iPage, int iPageSize, int iGraphicType);
        
        /// <summary>
        /// None of the logging operations sets IsOneWay, so each is request-reply: the call waits
        /// for the service's reply and a service fault comes back to the caller as an exception.
        /// </summary>
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/LogFavorite", ReplyAction="http://tempuri.org/IMetroContentService/LogFavoriteResponse")]
        void LogFavorite(string sServiceKey, string sSessionKey, MetroContentItem objItem, bool bFavorite);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/LogItemView", ReplyAction="http://tempuri.org/IMetroContentService/LogItemViewResponse")]
        void LogItemView(string sServiceKey, string sSessionKey, MetroContentItem objItem, string sSource);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/LogItemInsert", ReplyAction="http://tempuri.org/IMetroContentService/LogItemInsertResponse")]
        void LogItemInsert(string sServiceKey, string sSessionKey, MetroContentItem objItem, string sSource);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IMetroContentService/LogSearch", ReplyAction="http://tempuri.org/IMetroContentService/LogSearchResponse")]
        void LogSearch(string sServiceKey, string sSessionKey, string sTerm);
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="MetroContentResult", Namespace="http://schemas.datacontract.org/2004/07/MetroContent")]
    public partial class MetroContentResult {
        /// <summary>
        /// DataMember without a Name serializes under the property name, so renaming Items or Total
        /// changes the wire format and the service's values stop arriving.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public MetroContentItem[] Items { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Total { get; set; }
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Name="MetroContentItem", Namespace="http://schemas.datacontract.org/2004/07/MetroContent")]
    public partial class MetroContentItem {
        /// <summary>
        /// The six string members are all the service sends for an item; MetroOnlineItem maps
        /// AuthorName and LibraryName onto its Author and Library.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AuthorNumber { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AuthorName { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LibraryNumber { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LibraryName { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Number { get; set; }
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description { get; set; }
    }
    
    public partial class MetroContentServiceClient : System.ServiceModel.ClientBase<IMetroContentService>, IMetroContentService {
        
        /// <summary>
        /// This is the client's only constructor, and it uses the binding and address given;
        /// nothing is read from configuration, so ConfigurationName on the contract has no effect
        /// here.
        /// </summary>
        public MetroContentServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// Channel is created and opened by ClientBase on first use; communication and fault
        /// exceptions are not caught here and reach the caller.
        /// </summary>
        public MetroContentResult ListFavorites(string sServiceKey, string sSessionKey, int iPageSize, int iGraphicType) {
            return base.Channel.ListFavorites(sServiceKey, sSessionKey, iPageSize, iGraphicType);
        }
        
        public MetroContentResult ListNextFavorites(string sServiceKey, string sSessionKey, int iPage, int iPageSize, int iGraphicType) {
            return base.Channel.ListNextFavorites(sServiceKey, sSessionKey, iPage, iPageSize, iGraphicType);
        }
        
        public MetroContentResult ListNextRecent(string sServiceKey, string sSessionKey, int iOffset, int iPageSize, int iGraphicType) {
            return base.Channel.ListNextRecent(sServiceKey, sSessionKey, iOffset, iPageSize, iGraphicType);
        }
        
        /// <summary>
        /// SearchContent and SearchNextContent both take sTerm; the Next form adds iPage, so
        /// callers resend the term with each page.
        /// </summary>
        public MetroContentResult SearchContent(string sServiceKey, string sSessionKey, string sTerm, int iPageSize, int iGraphicType) {
            return base.Channel.SearchContent(sServiceKey, sSessionKey, sTerm, iPageSize, iGraphicType);
        }
        
        public MetroContentResult SearchNextContent(string sServiceKey, string sSessionKey, string sTerm, int iPage, int iPageSize, int iGraphicType) {
            return base.Channel.SearchNextContent(sServiceKey, sSessionKey, sTerm, iPage, iPageSize, iGraphicType);
        }
        
        /// <summary>
        /// The item object is serialized as a MetroContentItem; only its six data members travel.
        /// </summary>
        public void LogFavorite(string sServiceKey, string sSessionKey, MetroContentItem objItem, bool bFavorite) {
            base.Channel.LogFavorite(sServiceKey, sSessionKey, objItem, bFavorite);
        }
        
        public void LogItemView(string sServiceKey, string sSessionKey, MetroContentItem objItem, string sSource) {
            base.Channel.LogItemView(sServiceKey, sSessionKey, objItem, sSource);
        }
        
        public void LogItemInsert(string sServiceKey, string sSessionKey, MetroContentItem objItem, string sSource) {
            base.Channel.LogItemInsert(sServiceKey, sSessionKey, objItem, sSource);
        }
        
        public void LogSearch(string sServiceKey, string sSessionKey, string sTerm) {
            base.Channel.LogSearch(sServiceKey, sSessionKey, sTerm);
        }
    }
}
