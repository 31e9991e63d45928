/*
 * Collects search results; ListTypicalAdapter feeds it typicals with relevancy 0.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface ISearchResultSet
    {
        void AddResult(ISearchResult objResult);
    }
}
