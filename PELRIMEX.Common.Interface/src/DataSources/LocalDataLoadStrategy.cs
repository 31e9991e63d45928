/*
 * Builds each start-page list loader from local sources, passing every one the graphic filter and
 * graphic type given to the constructor. Each Get call creates a new loader; nothing is cached
 * here. Recent, favorites and search are virtual, so a derived strategy can swap those three for
 * other sources and keep the rest.
 */
using PELRIMEX.Common.Interface.DataSources.Local;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// Every list read from the local locations.
    /// </summary>
    public class LocalDataLoadStrategy : IDataLoadStrategy
    {
        /// <summary>
        /// Protected so derived strategies can hand the same filter and type to their own loaders.
        /// </summary>
        protected readonly IGraphicTypeFilter _objGraphicFilter;
        protected readonly SearchGraphicFilter _objGraphicType;

        public LocalDataLoadStrategy(IGraphicTypeFilter objGraphicFilter, SearchGraphicFilter objGraphicType)
        {
            _objGraphicFilter = objGraphicFilter;
            _objGraphicType = objGraphicType;
        }

        /// <summary>
        /// Items are built by MetroItemFactory directly from the product.
        /// </summary>
        public IMetroItem CreateItem(ModelProduct objProduct)
        {
            return MetroItemFactory.CreateItem(objProduct);
        }

        public IListDataLoader GetTopForYouLoader()
        {
            return new LocalTopForYouDataLoader(_objGraphicFilter, _objGraphicType);
        }

        public IListDataLoader GetCurrentProjectLoader()
        {
            return new CurrentProjectDataLoader(_objGraphicFilter, _objGraphicType);
        }

        public virtual IListDataLoader GetRecentLoader()
        {
            return new LocalRecentDataLoader(_objGraphicFilter, _objGraphicType);
        }

        public virtual IListDataLoader GetFavoritesLoader()
        {
            return new LocalFavoritesLoader(_objGraphicFilter, _objGraphicType);
        }

        public IListDataLoader GetRelatedLoader(IMetroItem objItem)
        {
            return new LocalRelatedDataLoader(objItem, _objGraphicFilter, _objGraphicType);
        }

        public virtual IListDataLoader GetSearchLoader(string sTermSearched)
        {
            return new LocalSearchDataLoader(sTermSearched, _objGraphicFilter, _objGraphicType);
        }
    }
}
