using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Use, view and search history of a location and the item lists drawn from it. iOffset is the
    /// number of items skipped and iPage the number of items returned.
    /// </summary>
    public interface IStatisticsDAO
    {
        void LoadSuggestedItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage);
        void LoadTopItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage);
        void LoadRecentItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage);
        void LoadRelatedItems(IList<ILIBRARY_ITEM> lstItems, ILIBRARY_ITEM objItem, int iOffset, int iPage);
        void LogUse(IList<ILIBRARY_ITEM> lstPreviouslyUsed, ILIBRARY_ITEM objItem);
        void LogView(ILIBRARY_ITEM objItem);
        void LogSearch(string sSearch);
    }
}
