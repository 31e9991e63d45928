/*
 * A named comparison that belongs to one criteria type; FormatTerm prepares a term, and Matches
 * compares a value with that term.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface ISearchCriteria
    {
        string Name { get; }
        ISearchCriteriaType CriteriaType { get; }
        object FormatTerm(object objTerm);
        int Matches(object objValue, object objTerm);
    }
}
