using PELRIMEX.Common.Interface.DataSources.Online;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// The user's recent items, favorites and searches from the content service; the lists it
    /// does not serve (top for you, current project, related) stay local.
    /// </summary>
    public class OnlineDataLoadStrategy : LocalDataLoadStrategy
    {
        public OnlineDataLoadStrategy(IGraphicTypeFilter objGraphicFilter, SearchGraphicFilter objGraphicType) : base(objGraphicFilter, objGraphicType)
        {
        }

        public override IListDataLoader GetRecentLoader()
        {
            return new OnlineRecentDataLoader(_objGraphicType);
        }

        public override IListDataLoader GetFavoritesLoader()
        {
            return new OnlineFavoritesLoader(_objGraphicType);
        }

        public override IListDataLoader GetSearchLoader(string sTermSearched)
        {
            return new OnlineSearchDataLoader(sTermSearched, _objGraphicType);
        }
    }
}
