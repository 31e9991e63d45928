/*
 * Search field that looks for a text term both in user tags and in the item details the search DAO
 * holds, and scores single items against the same two sources. Both Search overloads feed one
 * ListAdapter, first from the user-tag DAO and then from the search DAO. The user-tag DAO also
 * gets a loader for resolving tagged items, and the second overload limits both lookups to one
 * library.
 */
using System;
using System.Linq;
using PELRIMEX.Core.Entities.Search.Types;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Entities.Search.Helpers;
using PELRIMEX.Core.Services;
using PELRIMEX.Core.DAO;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    public class AllFieldsField : ISearchField, R_RALMETEC2013_0010, R_RALMETEC2013_0011, R_RALMETEC2013_0012, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016, R_RALMETEC2013_0007, R_RALMETEC2013_0008, R_RALMETEC2013_0009
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private IDAOFactory _objFactory;

        internal AllFieldsField(IDAOFactory objFactory)
        {
            _sName = "All Fields";
            _objCriteriaType = new StringFieldType();
            _objFactory = objFactory;
        }

        #region ISearchField Members

        public ISearchCriteriaType CriteriaType
        {
            get { return _objCriteriaType; }
        }

        public string Name
        {
            get { return _sName; }
        }

        public int Priority
        {
            // A lower value sorts earlier when AllConditionsSearch orders its post-filter
            // conditions, so this field is checked before All Tags, which returns 50.
            get { return 40; }
        }

        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            ListAdapter objListAdapter = new ListAdapter(objResultSet);
            UserTagLibraryItemLoader objLoader = new UserTagLibraryItemLoader(objLocation, _objFactory);
            _objFactory.GetUserTagDAO(objLocation).SearchTerm(objTerm as string, objListAdapter, objCriteria, objGraphicFilter, objLoader);
            _objFactory.GetSearchDAO(objLocation).SearchTerm(objTerm as string, objListAdapter, objCriteria, objGraphicFilter);
        }

        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            ListAdapter objListAdapter = new ListAdapter(objResultSet);
            UserTagLibraryItemLoader objLoader = new UserTagLibraryItemLoader(objLocation, _objFactory);
            _objFactory.GetUserTagDAO(objLocation).SearchTerm(objTerm as string, objLibrary, objListAdapter, objCriteria, objGraphicFilter, objLoader);
            _objFactory.GetSearchDAO(objLocation).SearchTerm(objTerm as string, objLibrary, objListAdapter, objCriteria, objGraphicFilter);
        }

        /// <summary>
        /// Scores an item against user tags and against details, where -1 means no match. When both
        /// match the smaller score wins, when one matches its score is returned, and otherwise the
        /// result is -1. For example, tags 3 and details 1 give 1, while tags -1 and details 4 give
        /// 4.
        /// </summary>
        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            ILIBRARY_ITEM objItem = objResult.Item;
            int iRelevancy1 = _objFactory.GetUserTagDAO(objLocation).MatchTags(objTerm as string, objItem, objCriteria);
            int iRelevancy2 = _objFactory.GetSearchDAO(objLocation).MatchDetails(objTerm as string, objItem, objCriteria);
            int result = -1;

            if (iRelevancy1 > -1 && iRelevancy2 > -1)
            {
                return Math.Min(iRelevancy1, iRelevancy2);
            }
            else if (iRelevancy1 > -1 || iRelevancy2 > -1)
            {
                return Math.Max(iRelevancy1, iRelevancy2);
            }

            return result;
        }

        #endregion
    }
}
