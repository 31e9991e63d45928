/*
 * Declares logging hooks for metro item favorite toggles, views and inserts, and for search terms;
 * implementations choose where entries go.
 */
using PELRIMEX.Common.Interface.Models.Metro;

namespace PELRIMEX.Common.Interface.DataSources
{
    public interface IDataLogStrategy
    {
        void LogFavoriteToogle(IMetroItem objItem, bool bFavorite);
        
        void LogItemView(IMetroItem objItem, string sSourceIdentifier);

        void LogItemInsert(IMetroItem objItem, string sSourceIdentifier);

        void LogSearch(string sTermSearched);
    }
}
