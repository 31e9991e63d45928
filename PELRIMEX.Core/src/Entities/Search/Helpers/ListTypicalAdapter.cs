namespace PELRIMEX.Core.Entities.Search.Helpers
{
    /// <summary>
    /// Turns each typical the DAO adds into a search result with relevancy 0.
    /// </summary>
    public class ListTypicalAdapter : AAddOnlyList<IEDITABLE_TYPICAL>
    {
        private ISearchResultSet _objSearchResultSet;

        public ListTypicalAdapter(ISearchResultSet objSearchResultSet)
        {
            _objSearchResultSet = objSearchResultSet;
        }

        public override void Add(IEDITABLE_TYPICAL objItem)
        {
            _objSearchResultSet.AddResult(new TypicalSearchResult(objItem, 0));
        }
    }
}
