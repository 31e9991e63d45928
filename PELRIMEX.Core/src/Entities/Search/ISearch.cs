/*
 * A search made of conditions: RefreshResults fills the read-only Results for one location, and
 * Clone yields another search with the same conditions to work on.
 */
using System.Collections.ObjectModel;

namespace PELRIMEX.Core.Entities.Search
{
    public interface ISearch
    {
        ReadOnlyCollection<ISearchResult> Results { get; }
        ReadOnlyCollection<SearchCondition> Conditions { get; }
        void RefreshResults(ILOCATION objLocation);
        ISearch Clone();
        void AddCondition(SearchCondition objCondition);
        void ClearCondition();
    }
}
