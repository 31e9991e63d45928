namespace PELRIMEX.Core.Entities.Search
{
    /// <summary>
    /// Decides whether a product found by a search is kept, from the graphics it has.
    /// </summary>
    public interface IFilterStrategy
    {
        bool Filter(ISearchResult objResult, ProductSearchResultGraphics objGraphics);
    }
}
