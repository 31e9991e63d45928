/*
 * A search result whose item is a library typical.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface ITypicalSearchResult : ISearchResult
    {
        ILIBRARY_TYPICAL Typical { get; }
    }
}
