/*
 * Pages through the current project's unique products, each looked up in ServiceCache by library
 * and part number. Products not found there, or rejected by the graphic filter, are skipped, and
 * each one kept is turned into a start-page item.
 */
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// The current project's unique products found in the catalogue and passing the graphic filter.
    /// </summary>
    public class CurrentProjectDataLoader : AListDataLoader
    {
        private readonly IGraphicTypeFilter _objGraphicFilter;

        public CurrentProjectDataLoader(IGraphicTypeFilter objGraphicFilter, SearchGraphicFilter objGraphicType) : base(objGraphicType)
        {
            _objGraphicFilter = objGraphicFilter;
        }

        protected override void LoadItems(ICollection<IMetroItem> lstItems, int iPageSize)
        {
            LoadNextItems(lstItems, 1, iPageSize);
        }

        protected override void LoadNextItems(ICollection<IMetroItem> lstItems, int iPage, int iPageSize)
        {
            // The query is lazy, so each call repeats the cache lookups before paging. Filtering
            // happens before Skip, so page positions count only valid products.
            var lstProducts = CurrentProjectListener.UniqueProducts
                .Select(objProduct => ServiceCache.SearchProduct(objProduct.LibraryNumber, objProduct.ProductPartNumber))
                .Where(objProduct => objProduct != null && _objGraphicFilter.IsValid(objProduct));
            // Pages are 1-based: iPage 3 with iPageSize 10 skips 20 and takes up to 10. iPage 0
            // gives a negative skip, which Skip treats as zero.
            foreach (ModelProduct objProduct in lstProducts.Skip((iPage - 1) * iPageSize).Take(iPageSize))
                lstItems.Add(MetroItemFactory.CreateItem(objProduct));
        }
    }
}
