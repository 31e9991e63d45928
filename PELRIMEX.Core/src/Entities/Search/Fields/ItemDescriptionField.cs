/*
 * Searches library items by their description text. Bulk searches, unscoped or limited to one
 * library, go to the search DAO with the term cast as string (null if it is not one). Hits reach
 * the result set through a list adapter, and the graphic filter travels with the DAO call.
 * Re-checking a single result is done in memory by scoring the item's Description with the
 * criteria.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    public class ItemDescriptionField : ISearchField,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0012,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007,
        R_RALMETEC2013_0008
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private DAO.IDAOFactory _objFactory;

        internal ItemDescriptionField(DAO.IDAOFactory objFactory)
        {
            _sName = "Item Description";
            // String criteria type, the same as the item ID and both tag fields.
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
            // Priority 50, tied with both tag fields.
            get { return 50; }
        }

        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            _objFactory.GetSearchDAO(objLocation).SearchDescription(objTerm as string, objListAdapter, objCriteria, objGraphicFilter);
        }

        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            _objFactory.GetSearchDAO(objLocation).SearchDescription(objTerm as string, objLibrary, objListAdapter, objCriteria, objGraphicFilter);
        }

        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            ILIBRARY_ITEM objLibItem = objResult.Item;
            // Unlike Search, the raw term object is passed here without the string cast, so a
            // non-string term is left to the criteria to handle.
            return objCriteria.Matches(objLibItem.Description, objTerm);
        }
    }
}
