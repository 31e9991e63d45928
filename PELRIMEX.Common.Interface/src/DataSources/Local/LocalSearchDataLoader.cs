/*
 * Runs the term search once per location and caches the full result list by location number. It
 * then hands ALocalListDataLoader's paging loop slices of that list at the requested offset. Later
 * pages and repeated calls for the same location reuse the cached list, so a loader instance keeps
 * the results from its first query of each location.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;
using PELRIMEX.Common.Interface.Models;

namespace PELRIMEX.Common.Interface.DataSources.Local
{
    public class LocalSearchDataLoader : ALocalListDataLoader
    {
        private string _sTerm;
        /// <summary>
        /// Keyed by location Number, filled lazily and never cleared, so each entry lasts as long
        /// as the loader.
        /// </summary>
        private Dictionary<string, IList<ILIBRARY_ITEM>> _mapResultsByLocation;


        #region Construction
        public LocalSearchDataLoader(string sTerm, IGraphicTypeFilter iGraphicTypeFilter, SearchGraphicFilter objGraphicType):base(iGraphicTypeFilter, objGraphicType)
        {
            _sTerm = sTerm;
            _mapResultsByLocation = new Dictionary<string,IList<ILIBRARY_ITEM>>();                       
        }        
        #endregion
        
        protected override void DoLoadOriginalItems(ModelLocation objLocation, IList<ILIBRARY_ITEM> lstLibraryItems, int iOffset, int iPageSize)
        {            
            IList<ILIBRARY_ITEM> lstLocalLibraryItems = null;
            if (!_mapResultsByLocation.ContainsKey(objLocation.Number))
            {
                SearchServices objService = null;
                lstLocalLibraryItems = new List<ILIBRARY_ITEM>();
                var lstConditions = ServiceSearch.CreateNewCondition(_sTerm);
                try
                {
                    objService = objLocation.Manager.SearchServices;
                }                
                // The services may have expired, just pass
                catch (NullReferenceException)                
                {
                    // Returning without adding anything makes the base loop treat this location as
                    // exhausted. No cache entry is stored, so a later page retries the search.
                    return;
                }
                var objSearch = objService.SearchAllConditions(lstConditions, _objGraphicType);

                foreach (var objSearchResult in objSearch.Results)
                {
                    lstLocalLibraryItems.Add(objSearchResult.Item);
                }
                _mapResultsByLocation[objLocation.Number] = lstLocalLibraryItems;
            }
            else
            {
                lstLocalLibraryItems = _mapResultsByLocation[objLocation.Number];
            }

            // Example: with 50 cached results, iOffset 20 and iPageSize 10 give results 20 to 29;
            // an offset past the end yields nothing.
            var lstPartialItems = lstLocalLibraryItems.Skip(iOffset).Take(iPageSize);
            foreach (var objLocalLibraryItem in lstPartialItems)
            {
                lstLibraryItems.Add(objLocalLibraryItem);
            }
        }
    }
}
