/*
 * Feeds the top items of each available location into ALocalListDataLoader's paging loop, which
 * turns them into metro items through the cache and graphic filter and skips any already in the
 * list.
 */
using System.Collections.Generic;
using System.Windows;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.DataSources.Local
{
    public class LocalTopForYouDataLoader : ALocalListDataLoader
    {        

        #region Construction
        public LocalTopForYouDataLoader(IGraphicTypeFilter objGraphicTypeFilter, SearchGraphicFilter objGraphicType):base(objGraphicTypeFilter, objGraphicType)
        {                        
        }        
        #endregion

        protected override void DoLoadOriginalItems(ModelLocation objLocation, IList<ILIBRARY_ITEM> lstLibraryItems, int iOffset, int iPageSize)
        {        
            // iPageSize here is this location's share of the page, at least 1, not the page size
            // the caller asked for.
            objLocation.Manager.StatisticsServices.LoadTopItems(lstLibraryItems, iOffset, iPageSize);
        }
    }
}
