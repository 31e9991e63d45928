/*
 * Keeps a full-text index for each library and runs searches on it. Each index call takes one
 * library. The search overloads differ by an extra library or author argument and by whether
 * ISearchCriteria is given. Results are added to a collection the caller passes in, and each list
 * search takes an IFilterStrategy.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// The full-text index of the libraries of a location and the searches run on it.
    /// </summary>
    public interface ISearchDAO
    {
        void CheckIndex(ILIBRARY objLibrary);
        void ClearIndex(ILIBRARY objLibrary);
        void ClearIndexAndLocks(ILIBRARY objLibrary);
        void ForceClearLocks(ILIBRARY objLibrary);
        bool IsIndexBuilt(ILIBRARY objLibrary);
        int CompareIndexDate(ILIBRARY objLibrary);
        bool IsBuildingIndex(ILIBRARY objLibrary);

        /// <summary>
        /// ListAdapter is an IList&lt;ISearchResult&gt; that supports only Add. An implementation
        /// that reads, counts or enumerates lstResults therefore throws NotSupportedException when
        /// it is handed a ListAdapter.
        /// </summary>
        void SearchTerm(string sTerm, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter);
        void SearchTerm(string sTerm, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter);
        void SearchTerm(string sTerm, IAUTHOR objAuthor, ICollection<ISearchResult> lstResults, IFilterStrategy objFilter);
        void SearchTerm(string sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy);
        void SearchTerm(string sTerm, ILIBRARY objLibrary, ICollection<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter);
        void SearchTerm(string sTerm, IAUTHOR objAuthor, ICollection<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter);
        void SearchTermInTags(string sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy);
        void SearchTermInTags(string sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy);
        void SearchIdentifiers(string sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy);
        void SearchIdentifiers(string sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy);
        void SearchDescription(string sTerm, IList<ISearchResult> lstSearchResult, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy);
        void SearchDescription(string sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilterStrategy);
        /// <summary>
        /// Checks one item instead of filling a list, and returns an int, as MatchTags does.
        /// </summary>
        int MatchDetails(string sTerm, ILIBRARY_ITEM objItem, ISearchCriteria objCriteria);
        int MatchTags(string sTerm, ILIBRARY_ITEM objItem, ISearchCriteria objCriteria);
    }
}
