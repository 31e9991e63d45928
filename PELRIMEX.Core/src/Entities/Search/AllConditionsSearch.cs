/*
 * Runs a search in which every condition must hold, and keeps the matching library items in a
 * results list that callers see read-only. RefreshResults splits the conditions by criteria type.
 * Author conditions pick authors, library conditions pick libraries among those authors'
 * libraries, and the remaining conditions act on items. The first remaining condition's field
 * searches each chosen library, and the others, ordered by priority, check each reported item
 * through ResultSetListAdapter and AddResult. With no remaining conditions, AllLibrariesItemsField
 * loads every product and typical of each chosen library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Services;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities.Search.Types;
using PELRIMEX.Core.Entities.Search.Helpers;

namespace PELRIMEX.Core.Entities.Search
{
    public class AllConditionsSearch : ISearch, R_RALMETEC2013_0017, R_RALMETEC2013_0018, R_RALMETEC2013_0019, R_RALMETEC2013_0031, R_RALMETEC2013_0032, R_RALMETEC2013_0007
    {
        public AllConditionsSearch(IList<SearchCondition> lstConditions, IFilterStrategy objFilterStrategy)
        {
            // The incoming list is copied, so later changes to the caller's list do not alter this
            // search, and AddCondition or RemoveCondition do not alter the caller's list.
            _lstConditions = new List<SearchCondition>(lstConditions);
            // Both read-only collections wrap the private lists instead of taking snapshots, so
            // Conditions and Results show every later Add, Remove and Clear.
            _lstReadOnlyConditions = new ReadOnlyCollection<SearchCondition>(_lstConditions);
            _lstResults = new List<ISearchResult>();
            _lstReadOnlyResults = new ReadOnlyCollection<ISearchResult>(_lstResults);
            // The same filter strategy goes to every field search in RefreshResults, and Clone
            // passes this same instance to the copy.
            _objFilterStrategy = objFilterStrategy;
        }

        private IList<SearchCondition> GetAuthorConditions(IList<SearchCondition> lstConditions)
        {
            return GetFilteredConditions(lstConditions, SearchServices.AuthorField.CriteriaType);
        }

        private IList<SearchCondition> GetLibraryConditions(IList<SearchCondition> lstConditions)
        {
            return GetFilteredConditions(lstConditions, SearchServices.LibraryField.CriteriaType);
        }

        /// <summary>
        /// Keeps, in their original order, the conditions whose field reports the given criteria
        /// type; an empty input gives an empty list. Author and library conditions are picked out
        /// this way, against the criteria types of SearchServices.AuthorField and
        /// SearchServices.LibraryField.
        /// </summary>
        private IList<SearchCondition> GetFilteredConditions(IList<SearchCondition> lstConditions, ISearchCriteriaType objCriteriaType)
        {
            List<SearchCondition> result = new List<SearchCondition>();

            foreach (SearchCondition objCondition in lstConditions)
            {
                if ( objCondition.Field.CriteriaType == objCriteriaType )
                {
                    result.Add(objCondition);
                }
            }

            return result;
        }

        private IList<SearchCondition> SortConditions(IList<SearchCondition> lstConditions)
        {
            // Returns a new list sorted by ascending field priority and leaves the input
            // unchanged; OrderBy is stable, so equal priorities keep insertion order. For example,
            // an All Tags condition (50) followed by an All Fields condition (40) comes out as All
            // Fields, then All Tags.
            return lstConditions.OrderBy(objItem => objItem.Field.Priority).ToList();
        }

        #region ISearch Members

        public ReadOnlyCollection<ISearchResult> Results
        {
            get { return _lstReadOnlyResults; }
        }

        #endregion

        #region UI Services

        public ReadOnlyCollection<SearchCondition> Conditions
        {
            get { return _lstReadOnlyConditions; }
        }

        #endregion

        /// <summary>
        /// The existing results are cleared first, so each call lists only the current matches.
        /// </summary>
        public void RefreshResults(ILOCATION objLocation)
        {
            {
                _lstResults.Clear();
                IList<SearchCondition> lstAuthorConditions = GetAuthorConditions(_lstConditions);
                IList<SearchCondition> lstLibraryConditions = GetLibraryConditions(_lstConditions);

                AuthorServices objAuthorServices = ServiceManager.Current.GetManager(objLocation).AuthorServices;
                // Authors are filtered first because the library lookup below loads libraries per
                // matched author; with no author conditions every loaded author is kept.
                IList<IAUTHOR> lstMatchedAuthors = GetMatchedAuthors(objAuthorServices, lstAuthorConditions);

                LibraryServices objLibraryServices = ServiceManager.Current.GetManager(objLocation).LibraryServices;
                // If no author matches, this list is empty, the search loop at the end never runs
                // and Results stays empty.
                IList<ILIBRARY> lstMatchedLibraries = GetMatchedLibraries(objLibraryServices, lstLibraryConditions, lstMatchedAuthors);

                // What remains after removing the author and library conditions are the item-level
                // conditions, still in insertion order; author and library conditions are never
                // checked against items.
                IList<SearchCondition> lstExtraConditions = new List<SearchCondition>(_lstConditions);
                foreach ( SearchCondition objCondition in lstAuthorConditions )
                {
                    lstExtraConditions.Remove(objCondition);
                }
                foreach (SearchCondition objCondition in lstLibraryConditions)
                {
                    lstExtraConditions.Remove(objCondition);
                }

                ISearchField objSearchField = null;
                object objSearchTerm = null;
                ISearchCriteria objSearchCriteria = null;
                IList<SearchCondition> lstCopiedConditions = null;

                // Without item-level conditions, AllLibrariesItemsField lists every product and
                // typical of each matched library, with no term, no criteria and no post-filter
                // conditions.
                if (lstExtraConditions.Count == 0)
                {
                    objSearchField = new AllLibrariesItemsField();
                    objSearchTerm = null;
                    objSearchCriteria = null;
                    lstCopiedConditions = new List<SearchCondition>();
                }
                else
                {
                    // The first item-level condition in insertion order, not the lowest-priority
                    // one, supplies the field that runs the search.
                    SearchCondition objSearchCondition = lstExtraConditions.First();
                    objSearchField = objSearchCondition.Field;
                    objSearchTerm = objSearchCondition.FormattedTerm;
                    objSearchCriteria = objSearchCondition.Criteria;

                    // The other item-level conditions are checked in priority order on each
                    // reported item; the driving condition is removed from the sorted copy so it
                    // is not checked a second time.
                    lstCopiedConditions = SortConditions(lstExtraConditions);
                    lstCopiedConditions.Remove(objSearchCondition);
                }

                // The adapter carries this search, the location and the remaining conditions, so
                // every item a field reports reaches AddResult with the same filter list.
                ResultSetListAdapter objListAdapter = new ResultSetListAdapter(this, objLocation, lstCopiedConditions);

                foreach (ILIBRARY objLibrary in lstMatchedLibraries)
                {
                    objSearchField.Search(objLocation, objLibrary, objSearchTerm, objSearchCriteria, _objFilterStrategy, objListAdapter);
                }
            }
        }

        private IList<IAUTHOR> GetMatchedAuthors(AuthorServices objAuthorServices, IList<SearchCondition> lstAuthorConditions)
        {
            List<IAUTHOR> result = new List<IAUTHOR>();
            List<IAUTHOR> lstAuthors = new List<IAUTHOR>();
            objAuthorServices.LoadAuthors(lstAuthors);

            foreach (IAUTHOR objAuthor in lstAuthors)
            {
                bool bAddAuthor = true;
                foreach ( SearchCondition objCondition in lstAuthorConditions )
                {
                    // A criteria result of -1 rejects the author and any other value accepts it,
                    // so an author is kept only when every author condition accepts it.
                    int iResult = objCondition.Criteria.Matches(objAuthor, objCondition.FormattedTerm);
                    if ( iResult == -1 )
                    {
                        bAddAuthor = false;
                        break;
                    }
                }
                if ( bAddAuthor )
                {
                    result.Add(objAuthor);
                }
            }

            return result;
        }

        private IList<ILIBRARY> GetMatchedLibraries(LibraryServices objLibraryServices, IList<SearchCondition> lstLibraryConditions, IList<IAUTHOR> lstMatchedAuthors)
        {
            IList<ILIBRARY> result = new List<ILIBRARY>();

            foreach (IAUTHOR objAuthor in lstMatchedAuthors)
            {
                IList<ILIBRARY> lstLibraries = new List<ILIBRARY>();
                // Libraries are loaded for each matched author and kept only when every library
                // condition accepts them; with no library conditions all of them are kept.
                objLibraryServices.LoadLibraries(lstLibraries, objAuthor);

                foreach (ILIBRARY objLibrary in lstLibraries)
                {
                    bool bAddLibrary = true;
                    foreach (SearchCondition objCondition in lstLibraryConditions)
                    {
                        int iResult = objCondition.Criteria.Matches(objLibrary, objCondition.FormattedTerm);
                        if (iResult == -1)
                        {
                            bAddLibrary = false;
                            break;
                        }
                    }
                    if (bAddLibrary)
                    {
                        result.Add(objLibrary);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each remaining condition's field scores the reported item, and the first -1 returns
        /// without adding it. Otherwise every score is added to its relevancy before it joins the
        /// results. For example, scores 2 then 0 raise Relevancy by 2 and keep the item, and an
        /// empty condition list keeps every reported item unchanged.
        /// </summary>
        public void AddResult(IList<SearchCondition> lstExtraConditions, ILOCATION objLocation, ISearchResult objResult)
        {
            ISearchField objSearchField;
            int iRelevance;
            foreach (SearchCondition objCondition in lstExtraConditions)
            {
                objSearchField = objCondition.Field;
                iRelevance = objSearchField.Matches(objLocation, objCondition.FormattedTerm, objCondition.Criteria, objResult);

                if (iRelevance == -1)
                {
                    return;
                }

                AddToResultRelevance(objResult, iRelevance);
            }

            _lstResults.Add(objResult);
        }

        private void AddToResultRelevance(ISearchResult objResult, int iRelevance)
        {
            objResult.Relevancy += iRelevance;
        }

        public void AddCondition(SearchCondition objCondition)
        {
            _lstConditions.Add(objCondition);
        }

        public bool RemoveCondition(SearchCondition objCondition)
        {
            // The first condition can't be removed: passing it returns false and leaves the list
            // as it is. Any other argument is removed if present, and the method returns true. The
            // list must not be empty, because index 0 is read first.
            if ( _lstConditions[0] != objCondition )
            {
                _lstConditions.Remove(objCondition);
                return true;
            }
            return false;
        }

        public void ClearCondition()
        {
            _lstConditions.Clear();
        }

        /// <summary>
        /// Each condition is cloned into a new list and the filter strategy is shared, so the copy
        /// starts with no results.
        /// </summary>
        public ISearch Clone()
        {
            List<SearchCondition> lstConditions = new List<SearchCondition>();

            foreach ( SearchCondition objCondition in _lstConditions )
            {
                lstConditions.Add(objCondition.Clone());
            }

            return new AllConditionsSearch(lstConditions, _objFilterStrategy);
        }

        private ReadOnlyCollection<ISearchResult> _lstReadOnlyResults;
        private ReadOnlyCollection<SearchCondition> _lstReadOnlyConditions;
        private IList<ISearchResult> _lstResults;
        private IList<SearchCondition> _lstConditions;
        private IFilterStrategy _objFilterStrategy;

        #region Helper Classes

        /// <summary>
        /// Forwards each item that a field reports through ISearchResultSet to
        /// AllConditionsSearch.AddResult, together with the location and post-filter conditions
        /// fixed at construction.
        /// </summary>
        private class ResultSetListAdapter : ISearchResultSet, R_RALMETEC2013_0009, R_RALMETEC2013_0010, R_RALMETEC2013_0011, R_RALMETEC2013_0012, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016, R_RALMETEC2013_0007
        {
            private AllConditionsSearch _objSearch;
            private ILOCATION _objLocation;
            private IList<SearchCondition> _lstExtraConditions;

            public ResultSetListAdapter(AllConditionsSearch objSearch, ILOCATION objLocation, IList<SearchCondition> lstExtraConditions)
            {
                _objSearch = objSearch;
                _objLocation = objLocation;
                _lstExtraConditions = lstExtraConditions;
            }

            public void AddResult(ISearchResult objResult)
            {
                _objSearch.AddResult(_lstExtraConditions, _objLocation, objResult);
            }
        }

        /// <summary>
        /// RefreshResults uses this field only when there are no item-level conditions. Only the
        /// library-scoped Search works, and every other member throws NotSupportedException, so it
        /// cannot go into a SearchCondition, be sorted or be filtered by criteria type.
        /// </summary>
        private class AllLibrariesItemsField : ISearchField, R_RALMETEC2013_0009, R_RALMETEC2013_0010, R_RALMETEC2013_0011, R_RALMETEC2013_0012, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016, R_RALMETEC2013_0007, R_RALMETEC2013_0008
        {
            public AllLibrariesItemsField()
            {
            }

            #region ISearchField Members

            public ISearchCriteriaType CriteriaType
            {
                get { throw new NotSupportedException(); }
            }

            public string Name
            {
                get { throw new NotSupportedException(); }
            }

            public int Priority
            {
                get { throw new NotSupportedException(); }
            }

            public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
            {
                throw new NotSupportedException();
            }

            public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
            {
                // Products go through an adapter that also gets the filter strategy, and typicals
                // through one that does not; the term and criteria arguments are not used.
                ListProductAdapter objProductListAdapter = new ListProductAdapter(objResultSet, objGraphicFilter);
                ListTypicalAdapter objTypicalListAdapter = new ListTypicalAdapter(objResultSet);

                ILibraryDAO objLibraryDAO = ServiceManager.Current.DAOFactory.GetLibraryDAO(objLocation);
                ILibraryTypicalDAO objTypicalDAO = ServiceManager.Current.DAOFactory.GetLibraryTypicalDAO(objLocation);

                objLibraryDAO.LoadAllProducts(objProductListAdapter, objLibrary);
                objTypicalDAO.LoadAllTypicals(objTypicalListAdapter, objLibrary);
            }

            public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
            {
                throw new NotSupportedException();
            }

            #endregion
        }

        #endregion
    }
}
