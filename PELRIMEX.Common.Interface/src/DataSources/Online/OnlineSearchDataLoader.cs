using System.Collections.Generic;
using PELRIMEX.Common.Interface.MetroContentService;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.Common.Interface.DataSources.Online
{
    /// <summary>
    /// Data loader for the the searched items paging.
    /// </summary>
    public class OnlineSearchDataLoader : AListDataLoader
    {
        private string _sSearchedTerm;

        public OnlineSearchDataLoader(string sSearchedTerm, SearchGraphicFilter objGraphicType):base(objGraphicType)
        {
            _sSearchedTerm = sSearchedTerm;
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
                var sSessionKey = ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key;

                // Request the items from the server
                var objMainResult = objService.SearchContent(sServiceKey, sSessionKey, _sSearchedTerm, iPageSize, (int)_objGraphicType);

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
                var objMainResult = objService.SearchNextContent(sServiceKey, sSessionKey, _sSearchedTerm, iPage, iPageSize, (int)_objGraphicType);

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
