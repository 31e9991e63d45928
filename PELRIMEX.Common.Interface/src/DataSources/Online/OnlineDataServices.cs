using System.Collections.Generic;
using System.ServiceModel;
using PELRIMEX.Common.Interface.MetroContentService;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.DataSources.Online
{
    /// <summary>
    /// Reaches the start-page content service (ServiceWeb.BaseAddress + "MetroContentService") and
    /// turns its answers into start-page items.
    /// </summary>
    public static class OnlineDataServices
    {
        public static MetroContentServiceClient GetServiceInstance()
        {
            BasicHttpBinding objBinding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            return new MetroContentServiceClient(objBinding, new EndpointAddress(ServiceWeb.BaseAddress + "MetroContentService"));
        }

        /// <summary>
        /// An item whose product is installed becomes that product's item; the others stay online items.
        /// </summary>
        public static IEnumerable<IMetroItem> CreateItems(string sServiceKey, string sSessionKey, MetroContentItem[] arrItems)
        {
            foreach (MetroContentItem objContent in arrItems ?? new MetroContentItem[0])
            {
                ModelProduct objProduct = ServiceCache.SearchProduct(objContent.LibraryNumber, objContent.Number);
                yield return objProduct != null ? MetroItemFactory.CreateItem(objProduct) : new MetroOnlineItem(objContent);
            }
        }

        public static MetroContentItem ToContentItem(IMetroItem objItem)
        {
            return new MetroContentItem { AuthorNumber = objItem.AuthorNumber, LibraryNumber = objItem.LibraryNumber, Number = objItem.Number, Description = objItem.Description };
        }
    }
}
