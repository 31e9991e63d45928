using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Common.Interface.DataSources.Listeners;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Common.Interface.DataSources.Local
{
    /// <summary>
    /// Loader of favorites for the local and mixed modes.
    /// It bases itself on locally saved favorites.
    /// </summary>
    public class LocalFavoritesLoader : AListDataLoader
    {
        private IList<IMetroItem> _lstProductFavorites;
        private IGraphicTypeFilter _objLocalGraphicFilter;

        public LocalFavoritesLoader(IGraphicTypeFilter objGraphicTypeFilter, SearchGraphicFilter objGraphicType) : base(objGraphicType)
        {
            _objLocalGraphicFilter = objGraphicTypeFilter;

            _lstProductFavorites = new List<IMetroItem>();
            IMetroItem objMetroItem;
            // Saved product favorites come first, in group order; those not found in the cache are
            // left out.
            PELRIMEXFavoriteGroup objFavoriteGroup = ServiceFavorite.GetProductFavoritesGroup();
            // First the local ones...
            foreach (var objFavorite in objFavoriteGroup.Favorites)
            {
                if (objFavorite is PELRIMEXProductFavorite)
                {
                    objMetroItem = DoCreateItem(objFavorite as PELRIMEXProductFavorite);
                    if (objMetroItem != null)
                    {
                        _lstProductFavorites.Add(objMetroItem);
                    }
                }
            }
            // Then the ones known by the favorites listener
            var lstFavorites = FavoritesListener.GetAllFavorites();
            if (lstFavorites != null)
            {              
                foreach (var objFavorite in lstFavorites)
                {
                    _lstProductFavorites.Add(objFavorite);
                }
            }
        }

        #region Helper methods
        /// <summary>
        /// Creates the item from the favorite.
        /// </summary>
        /// <param name="objProduct"></param>
        /// <returns></returns>
        private IMetroItem DoCreateItem(PELRIMEXProductFavorite objProduct)
        {
            if (objProduct.Product == null)
            {
                return null;
            }
            ModelProduct objModelProduct = ServiceCache.GetProduct(objProduct.Product);
            if (objModelProduct != null)
            {
                return MetroItemFactory.CreateItem(objModelProduct);
            }
            return null;
        }

        private void DoListItems(ICollection<IMetroItem> lstItems, IEnumerable<IMetroItem> lstProducts)
        {
            foreach (var objItem in lstProducts)
            {
                lstItems.Add(objItem);
            }
        }
        #endregion

        #region DataLoaders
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
            // Works out how much of the page the caller's list already holds, then loads only the
            // rest from the following index.
            int iOffset = (iPage-1) * iPageSize;

            // With page 2 of size 10 and 14 items already listed, 4 of this page exist, so loading
            // starts at index 14 and asks for 6.
            int iAlreadyLoadedCount = Math.Max(0, lstItems.Count - iOffset);
            int iToLoadCount = iPageSize - iAlreadyLoadedCount;

            iOffset += iAlreadyLoadedCount;

            // Stops at the end of the favorites or when the page is full.
            while (iOffset < _lstProductFavorites.Count && iToLoadCount > 0)
            {
                int initialCount = lstItems.Count;

                DoListItems(lstItems, _lstProductFavorites.Skip(iOffset).Take(iToLoadCount));
                
                int afterCount = lstItems.Count;
                int differenceLoaded = afterCount - initialCount;

                iOffset += differenceLoaded;

                // If none of the items was found (perhaps because of a broken original connection) we just skip those items already.
                if (differenceLoaded == 0)
                {
                    iOffset += iToLoadCount;
                }

                iToLoadCount -= differenceLoaded;
            }
        }
        #endregion
    }
}
