/*
 * Makes author-assigned tags a string search criterion by handing the whole search to the search
 * DAO for the location. The term is cast with as string, so a non-string term reaches the DAO as
 * null. Hits enter the result set through a plain list adapter, and the graphic filter is passed
 * on to the DAO rather than applied here.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    public class AuthorTagsField : ISearchField,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007,
        R_RALMETEC2013_0008,
        R_RALMETEC2013_0012
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private DAO.IDAOFactory _objFactory;

        internal AuthorTagsField(DAO.IDAOFactory objFactory)
        {
            _sName = "Author Tags";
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
            // Shares priority 50 with the description and user-tag fields.
            get { return 50; }
        }

        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            _objFactory.GetSearchDAO(objLocation).SearchTermInTags(objTerm as string, objListAdapter, objCriteria, objGraphicFilter);
        }

        /// <summary>
        /// Same as the unscoped search, but the DAO overload restricts it to objLibrary.
        /// </summary>
        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            _objFactory.GetSearchDAO(objLocation).SearchTermInTags(objTerm as string, objLibrary, objListAdapter, objCriteria, objGraphicFilter);
        }

        /// <summary>
        /// Scoring of an existing result is also delegated, to the DAO's MatchTags, so the tags are
        /// looked up by the DAO rather than read from the item here.
        /// </summary>
        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            ILIBRARY_ITEM objLibItem = objResult.Item;
            return _objFactory.GetSearchDAO(objLocation).MatchTags(objTerm as string, objLibItem, objCriteria);
        }
    }
}
