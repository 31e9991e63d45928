namespace PELRIMEX.Core.Entities.Search
{
    /// <summary>
    /// One condition of a search: a field, a criteria and the term, formatted once by the criteria.
    /// </summary>
    public class SearchCondition
    {
        public SearchCondition(ISearchField objField, ISearchCriteria objCriteria, object objTerm)
        {
            Field = objField;
            Criteria = objCriteria;
            OriginalTerm = objTerm;
            FormattedTerm = objCriteria.FormatTerm(objTerm);
        }

        public ISearchField Field { get; private set; }
        public ISearchCriteria Criteria { get; private set; }
        public object OriginalTerm { get; private set; }
        public object FormattedTerm { get; private set; }

        public SearchCondition Clone()
        {
            return new SearchCondition(Field, Criteria, OriginalTerm);
        }
    }
}
