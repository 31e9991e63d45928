/*
 * Records user actions locally. A view, an insert or a search goes to the statistics services of a
 * location manager, while a favorite toggle is only written as a log message. A view or an insert
 * counts only when ServiceCache finds the item's product by library and number; otherwise it is
 * dropped silently.
 */
using System.Collections.Generic;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// Records views, inserts and searches in the statistics of the product's location (searches in
    /// the main location's), which feed the local recent and top lists.
    /// </summary>
    public class LocalDataLogStrategy : IDataLogStrategy
    {
        public void LogFavoriteToogle(IMetroItem objItem, bool bFavorite)
        {
            ServiceLogger.LogMessage(string.Format("Favorite {0}: {1}|{2}|{3}", bFavorite, objItem.AuthorNumber, objItem.LibraryNumber, objItem.Number));
        }

        public void LogItemView(IMetroItem objItem, string sSourceIdentifier)
        {
            ModelProduct objProduct = ServiceCache.SearchProduct(objItem.LibraryNumber, objItem.Number);
            if (objProduct != null)
                objProduct.Location.Manager.StatisticsServices.LogView(objProduct.Product);
        }

        public void LogItemInsert(IMetroItem objItem, string sSourceIdentifier)
        {
            ModelProduct objProduct = ServiceCache.SearchProduct(objItem.LibraryNumber, objItem.Number);
            if (objProduct != null)
                objProduct.Location.Manager.StatisticsServices.LogUse(CurrentProjectListener.GetUniqueLibraryItems(), objProduct.Product);
        }

        public void LogSearch(string sTermSearched)
        {
            // A search has no product, so it is always recorded in the main location's statistics.
            ServiceCache.MainLocation.Manager.StatisticsServices.LogSearch(sTermSearched);
        }
    }
}
