/*
 * One library item found by a search, with a relevancy that can be changed.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface ISearchResult
    {
        ILIBRARY_ITEM Item { get; }
        int Relevancy { get; set; }
    }
}
