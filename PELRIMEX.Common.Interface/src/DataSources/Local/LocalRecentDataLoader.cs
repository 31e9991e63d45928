/*
 * Feeds the recent-items list into ALocalListDataLoader's shared paging loop, which asks each
 * available location in turn for a slice that starts at that location's own offset.
 */
using System.Collections.Generic;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.DataSources.Local
{
    public class LocalRecentDataLoader : ALocalListDataLoader
    {        

        #region Construction
        public LocalRecentDataLoader(IGraphicTypeFilter iGraphicTypeFilter, SearchGraphicFilter objGraphicType):base(iGraphicTypeFilter, objGraphicType)
        {                        
        }        
        #endregion

        protected override void DoLoadOriginalItems(ModelLocation objLocation, IList<ILIBRARY_ITEM> lstLibraryItems, int iOffset, int iPageSize)
        {        
            // When any appended item survives the cache lookup and graphic filter, the base loop
            // advances this location's offset by the number appended here.
            objLocation.Manager.StatisticsServices.LoadRecentItems(lstLibraryItems, iOffset, iPageSize);
        }
    }
}
