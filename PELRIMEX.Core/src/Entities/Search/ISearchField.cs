/*
 * A field that searches can run on, with a criteria type and a priority. Search adds what it finds
 * to a result set, either in a whole location or in one library, applying a graphic filter.
 * Matches checks a result that was already found.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface ISearchField
    {
        ISearchCriteriaType CriteriaType { get; }
        string Name { get; }
        int Priority { get; }
        void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet);
        void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet);
        int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult);
    }
}
