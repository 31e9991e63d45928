/*
 * Gives one location access to usage statistics by forwarding every call unchanged to the
 * IStatisticsDAO supplied at construction. Items are suggested, top, recent or related; uses,
 * views and searches are logged. The caller's list is handed to the DAO to receive results.
 */
using System.Collections.Generic;

using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public class StatisticsServices
    {
        private ILOCATION _objLocation = null;
        private IStatisticsDAO _objStatisticsDAO = null;
        private ILibraryDAO _objLibraryDAO = null;

        /// <summary>
        /// Internal, so instances are created only within this assembly.
        /// </summary>
        internal StatisticsServices(ILOCATION objLocation, IStatisticsDAO objStatisticsDAO, ILibraryDAO objLibraryDAO)
        {
            this._objLocation = objLocation;
            this._objStatisticsDAO = objStatisticsDAO;
            this._objLibraryDAO = objLibraryDAO;
        }

        /// <summary>
        /// The offset and page values are passed through without checks, so their meaning and valid
        /// range are set by the DAO.
        /// </summary>
        public void LoadSuggestedItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage)
        {
            this._objStatisticsDAO.LoadSuggestedItems(lstItems, iOffset, iPage);
        }

        public void LoadTopItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage)
        {
            this._objStatisticsDAO.LoadTopItems(lstItems, iOffset, iPage);
        }

        public void LoadRecentItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage)
        {
            this._objStatisticsDAO.LoadRecentItems(lstItems, iOffset, iPage);
        }

        public void LoadRelatedItems(IList<ILIBRARY_ITEM> lstItems, ILIBRARY_ITEM objItem, int iOffset, int iPage)
        {
            this._objStatisticsDAO.LoadRelatedItems(lstItems, objItem, iOffset, iPage);
        }

        /// <summary>
        /// The previously used items go to the DAO along with the newly used item, so it can record
        /// them together.
        /// </summary>
        public void LogUse(IList<ILIBRARY_ITEM> lstPreviouslyUsed, ILIBRARY_ITEM objItem)
        {
            this._objStatisticsDAO.LogUse(lstPreviouslyUsed, objItem);
        }

        public void LogView(ILIBRARY_ITEM objItem)
        {
            this._objStatisticsDAO.LogView(objItem);
        }

        public void LogSearch(string sSearch)
        {
            this._objStatisticsDAO.LogSearch(sSearch);
        }
    }
}
