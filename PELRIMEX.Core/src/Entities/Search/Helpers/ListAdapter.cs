namespace PELRIMEX.Core.Entities.Search.Helpers
{
    /// <summary>
    /// Hands each search result the DAO adds on to the result set.
    /// </summary>
    public class ListAdapter : AAddOnlyList<ISearchResult>
    {
        private ISearchResultSet _objSearchResultSet;

        public ListAdapter(ISearchResultSet objSearchResultSet)
        {
            _objSearchResultSet = objSearchResultSet;
        }

        public override void Add(ISearchResult objItem)
        {
            _objSearchResultSet.AddResult(objItem);
        }
    }
}
