/*
 * Makes user tags a string search criterion, handled by the user-tag DAO for the location. Each
 * search builds a fresh UserTagLibraryItemLoader bound to the location and factory. That loader
 * goes to the DAO together with a list adapter over the result set, the graphic filter and the
 * criteria. The term is cast as string and becomes null when it is not one. Matching a single
 * result is also delegated, to the DAO's MatchTags.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    public class UserTagsField : ISearchField,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0012,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007,
        R_RALMETEC2013_0008,
        R_RALMETEC2013_0013
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private DAO.IDAOFactory _objFactory;

        internal UserTagsField(DAO.IDAOFactory objFactory)
        {
            _sName = "User Tags";
            _objCriteriaType = new Types.StringFieldType();
            _objFactory = objFactory;
        }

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
            get { return 50; }
        }

        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            // A new loader per call keeps it tied to this search's location; it is handed to the
            // DAO along with the adapter.
            UserTagLibraryItemLoader objLoader = new UserTagLibraryItemLoader(objLocation, _objFactory);
            _objFactory.GetUserTagDAO(objLocation).SearchTerm(objTerm as string, objListAdapter, objCriteria, objGraphicFilter, objLoader);
        }

        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            UserTagLibraryItemLoader objLoader = new UserTagLibraryItemLoader(objLocation, _objFactory);
            // Library-scoped overload: identical, except the DAO restricts the search to
            // objLibrary.
            _objFactory.GetUserTagDAO(objLocation).SearchTerm(objTerm as string, objLibrary, objListAdapter, objCriteria, objGraphicFilter, objLoader);
        }

        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            ILIBRARY_ITEM objLibItem = objResult.Item;
            // The term is cast as string here too, unlike the in-memory Matches of the description
            // and ID fields.
            return _objFactory.GetUserTagDAO(objLocation).MatchTags(objTerm as string, objLibItem, objCriteria);
        }
    }
}
