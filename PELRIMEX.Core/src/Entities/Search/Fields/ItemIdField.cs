/*
 * Searches library items by their identifier, shown under the label name or ID. Searches go to the
 * search DAO's SearchIdentifiers, either across the location or within one library. The term is
 * cast as string, and results flow into the result set through a list adapter. Matching a single
 * existing result scores the item's Identifier with the criteria directly.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    public class ItemIdField : ISearchField,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0012,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007,
        R_RALMETEC2013_0008,
        R_RALMETEC2013_0015
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private DAO.IDAOFactory _objFactory;

        /// <summary>
        /// Unlike the other fields here, the constructor is public, so code outside the assembly
        /// can create this field with its own factory.
        /// </summary>
        public ItemIdField(DAO.IDAOFactory objFactory)
        {
            _sName = "Item Name/ID";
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
            // Priority 30 sits between the library field's 20 and the 50 of the description and
            // tag fields.
            get { return 30; }
        }

        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            _objFactory.GetSearchDAO(objLocation).SearchIdentifiers(objTerm as string, objListAdapter, objCriteria, objGraphicFilter);
        }

        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            Helpers.ListAdapter objListAdapter = new Helpers.ListAdapter(objResultSet);
            _objFactory.GetSearchDAO(objLocation).SearchIdentifiers(objTerm as string, objLibrary, objListAdapter, objCriteria, objGraphicFilter);
        }

        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            ILIBRARY_ITEM objLibItem = objResult.Item;
            // The raw term is passed uncast, as in the description field's Matches.
            return objCriteria.Matches(objLibItem.Identifier, objTerm);
        }
    }
}
