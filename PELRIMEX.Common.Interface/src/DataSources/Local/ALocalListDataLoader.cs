using System;
using System.Collections.Generic;
using System.Windows;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.DataSources.Local
{
    /// <summary>
    /// Base for loaders that spread one page across every available library location, asking each
    /// in turn and re-queuing those that still yield items.
    /// </summary>
    public abstract class ALocalListDataLoader : AListDataLoader
    {
        /// <summary>
        /// Static, so all loader instances share one lock; every cache lookup in GetItem runs under
        /// it, even when pages load in parallel.
        /// </summary>
        private static readonly object _objParallelListLocker = new object();

        private IGraphicTypeFilter _iGraphicTypeFilter;        

        #region Construction
        public ALocalListDataLoader(IGraphicTypeFilter iGraphicTypeFilter, SearchGraphicFilter objGraphicType):base(objGraphicType)
        {
            _iGraphicTypeFilter = iGraphicTypeFilter;
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Iterate over the source items and load the real data of every item found if possible.
        /// The method is thread safe.
        /// </summary>
        /// <param name="lstItems"></param>
        /// <param name="lstSourceItems"></param>
        protected void DoListItems(ICollection<IMetroItem> lstItems, IEnumerable<ILIBRARY_ITEM> lstSourceItems)
        {
            IMetroItem objMetroItem;
            // Iterate through all items and load the product.
            // We do this so we can verify the product exists in our catalog
            foreach(var objSourceItem in lstSourceItems)
            {
                objMetroItem = GetItem(objSourceItem);
                if (objMetroItem != null)
                {
                    lstItems.Add(objMetroItem);
                }
            }
        }

        /// <summary>
        /// Returns null when the item is neither found in the cache nor passes the graphic type
        /// filter, or when lookup fails; callers drop nulls.
        /// </summary>
        protected virtual IMetroItem GetItem(ILIBRARY_ITEM objSourceItem)
        {
            try
            {
                // A product that fails the filter does not return here; it falls through to the
                // exact search below.
                if (objSourceItem is IPRODUCT)
                {
                    lock (_objParallelListLocker)
                    {
                        var objProduct = ServiceCache.GetProduct(objSourceItem as IPRODUCT);
                        if (_iGraphicTypeFilter.IsValid(objProduct))
                        {
                            return MetroItemFactory.CreateItem(objProduct);
                        }
                    }
                }
                // Null references from an incomplete library, author or location chain are
                // swallowed here without logging, so such items are skipped quietly.
                try
                {
                    // Otherwise, do an exact search for the item in its location.
                    // With this, we avoid the full explore of the library.
                    lock (_objParallelListLocker)
                    {
                        var objProduct = ServiceCache.SearchProduct(objSourceItem.Library.Location.Number, objSourceItem.Library.Author.Number, objSourceItem.Library.Number, objSourceItem.Identifier);
                        if (objProduct != null && _iGraphicTypeFilter.IsValid(objProduct))
                        {
                            return MetroItemFactory.CreateItem(objProduct);
                        }
                    }
                }
                catch (NullReferenceException)
                {
                }
                catch (ArgumentNullException)
                {
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);                
            }
            return null;
        }
        #endregion

        #region Methods
        protected override void LoadItems(ICollection<IMetroItem> lstItems, int iPageSize)
        {
            LoadNextItems(lstItems, 1, iPageSize);            
        }

        /// <summary>
        /// Offsets are kept per location, all starting at (iPage-1)*iPageSize; page 3 of size 20
        /// starts every location at 40.
        /// </summary>
        protected override void LoadNextItems(ICollection<IMetroItem> lstItems, int iPage, int iPageSize)
        {
            int iOffset = (iPage-1) * iPageSize;
            int iItemsToRetrieve = iPageSize;
            IList<ModelLocation> lstLocationsToCheck = new List<ModelLocation>();
            var mapOffsetByLocation = new Dictionary<string, int>();
            // Load all locations that are available.
            foreach (var objLocation in ServiceCache.Locations)
            {
                if (objLocation.IsAvailable)
                {
                    lstLocationsToCheck.Add(objLocation.Location);
                    // Keyed by location number, so two available locations sharing a number share
                    // one offset entry.
                    mapOffsetByLocation[objLocation.Number] = iOffset;
                }
            }
            
            // If no loaction is available, just leave..
            if (lstLocationsToCheck.Count == 0)
            {
                return;
            }

            var objLocationsToExplore = new Queue<ModelLocation>(lstLocationsToCheck);

            // Integer share per location, never below 1; 20 items over 3 locations asks each for
            // 6, 2 items over 5 locations asks each for 1.
            int iItemsPerLocation = Math.Max(iItemsToRetrieve / objLocationsToExplore.Count, 1);
            int iItemsLoaded;
            // Ends once the page is full or every location has come back empty; it may add more
            // than iPageSize items because each location is asked for its full share.
            while (iItemsToRetrieve > 0 && objLocationsToExplore.Count > 0)
            {
                var objLocation = objLocationsToExplore.Dequeue();

                var lstLibraryItems = new List<ILIBRARY_ITEM>();
                DoLoadOriginalItems(objLocation, lstLibraryItems, mapOffsetByLocation[objLocation.Number], iItemsPerLocation);

                var lstLocalItems = new List<IMetroItem>();
                DoListItems(lstLocalItems, lstLibraryItems);
                iItemsLoaded = 0;

                if (lstLocalItems.Count > 0)
                {
                    // Add to the final list of items.
                    foreach (var objListItem in lstLocalItems)
                    {
                        // Skips items already in the output, so duplicates across locations or
                        // earlier pages do not count toward the page.
                        if (!lstItems.Contains(objListItem))
                        {
                            lstItems.Add(objListItem);
                            iItemsLoaded++;
                        }
                    }
                    iItemsToRetrieve -= iItemsLoaded;
                }

                // If we loaded items, we have to go again for more of them.
                if (iItemsLoaded > 0)
                {
                    objLocationsToExplore.Enqueue(objLocation);
                    // Advances by the raw items fetched, not the ones kept, so filtered or
                    // duplicate items are not fetched again.
                    mapOffsetByLocation[objLocation.Number] += lstLibraryItems.Count;
                }
                // If there are still items to check on other servers, just recalculate the amount to get
                else if (objLocationsToExplore.Count > 0)
                {
                    // Only shrinks the share after a location is exhausted, spreading what is left
                    // over the remaining ones.
                    iItemsPerLocation = Math.Max(iItemsToRetrieve / objLocationsToExplore.Count, 1);
                }
            }
        }

        /// <summary>
        /// Loads the original library items of the location, starting at the given offset.
        /// </summary>
        /// <returns></returns>
        protected abstract void DoLoadOriginalItems(ModelLocation objLocation, IList<ILIBRARY_ITEM> lstLibraryItems, int iOffset, int iPageSize);
        #endregion    
    }
}
