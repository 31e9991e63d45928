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
    /// Loader for the web based favorites.
    /// </summary>
    public class OnlineFavoritesLoader : AListDataLoader
    {
        public OnlineFavoritesLoader(SearchGraphicFilter objGraphicType):base(objGraphicType)
        {            
        }
        

        #region Data Loader override
        /// <summary>
        /// Loads the first `iPageSize` items
        /// </summary>
        /// <param name="lstItems"></param>
        /// <param name="iPageSize"></param>
        protected override void LoadItems(ICollection<IMetroItem> lstItems, int iPageSize)
        {
            using (var objService = OnlineDataServices.GetServiceInstance())
            {
                var sServiceKey = ServiceMain.WebServiceKey;
                // The cast assumes the current session is a key-based online session; another
                // session type throws here.
                var sSessionKey = ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key;

                // Request the items from the server
                var objMainResult = objService.ListFavorites(sServiceKey, sSessionKey, iPageSize, (int)_objGraphicType);

                // Create the items from the results
                foreach (var objMetroItem in OnlineDataServices.CreateItems(sServiceKey, sSessionKey, objMainResult.Items))
                {
                    lstItems.Add(objMetroItem);
                }
            }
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

                // Request the items from the server
                var objMainResult = objService.ListNextFavorites(sServiceKey, sSessionKey, iPage, iPageSize, (int)_objGraphicType);

                // Create the items from the results
                foreach (var objMetroItem in OnlineDataServices.CreateItems(sServiceKey, sSessionKey, objMainResult.Items))
                {
                    lstItems.Add(objMetroItem);
                }
            }
        }
        #endregion
    }
}
