using System.Collections.Generic;
using PELRIMEX.Common.Interface.MetroContentService;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;

namespace PELRIMEX.Common.Interface.DataSources.Online
{
    /// <summary>
    /// Data loader for the recent view searches (without any browsing)
    /// </summary>
    public class OnlineRecentDataLoader : AListDataLoader
    {
        public OnlineRecentDataLoader(SearchGraphicFilter objGraphicType):base(objGraphicType)
        {            
        }

        /// <summary>
        /// Loads the first `iPageSize` items
        /// </summary>
        /// <param name="lstItems"></param>
        /// <param name="iPageSize"></param>
        protected override void LoadItems(ICollection<IMetroItem> lstItems, int iPageSize)
        {
            LoadNextItems(lstItems, 1, iPageSize);
        }

        /// <summary>
        /// Loads the page `iPage` of data of `iPageSize` amount of items.
        /// </summary>
        /// <param name="lstItems"></param>
        /// <param name="iPageSize"></param>
        protected override void LoadNextItems(ICollection<IMetroItem> lstItems, int iPage, int iPageSize)
        {
            using (var objService = OnlineDataServices.GetServiceInstance())
            {
                var sServiceKey = ServiceMain.WebServiceKey;
                var sSessionKey = ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key;

                // Page 1 gives offset 0; page 3 of size 25 gives offset 50.
                int iOffset = (iPage-1) * iPageSize;

                // Request the items from the server
                var objMainResult = objService.ListNextRecent(sServiceKey, sSessionKey, iOffset, iPageSize, (int)_objGraphicType);

                // Create the items from the results
                foreach (var objMetroItem in OnlineDataServices.CreateItems(sServiceKey, sSessionKey, objMainResult.Items))
                {
                    lstItems.Add(objMetroItem);
                }
            }
        }
    }
}
