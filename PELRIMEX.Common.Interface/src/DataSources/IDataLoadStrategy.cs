using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Models.Metro;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// Gives the start page its items and the loaders of its lists, from one source (local or online).
    /// </summary>
    public interface IDataLoadStrategy
    {
        IMetroItem CreateItem(ModelProduct objProduct);

        IListDataLoader GetTopForYouLoader();

        IListDataLoader GetCurrentProjectLoader();

        IListDataLoader GetRecentLoader();

        IListDataLoader GetFavoritesLoader();

        IListDataLoader GetRelatedLoader(IMetroItem objItem);

        IListDataLoader GetSearchLoader(string sTermSearched);
    }
}
