using System.Linq;

using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities.Search.Helpers;
using PELRIMEX.Core.Entities.Search.Types;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Fields
{
    /// <summary>
    /// Search field over the family-parameter tags of library items; the searching and scoring are
    /// delegated to the search DAO for the location.
    /// </summary>
    public class FamilyParameterField : ISearchField, R_RALMETEC2013_0009, R_RALMETEC2013_0010, R_RALMETEC2013_0011, R_RALMETEC2013_0012,
        R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016, R_RALMETEC2013_0007, R_RALMETEC2013_0008
    {
        private string _sName;
        private ISearchCriteriaType _objCriteriaType;
        private IDAOFactory _objFactory;

        internal FamilyParameterField(IDAOFactory objFactory)
        {
            _sName = "Family Parameter";
            _objCriteriaType = new StringFieldType();
            _objFactory = objFactory;
        }

        /// <summary>
        /// Gets the criteria type.  Search field implementations are constrained to one criteria.
        /// </summary>
        public ISearchCriteriaType CriteriaType
        {
            get { return _objCriteriaType; }
        }

        /// <summary>
        /// Gets the name of the field.
        /// </summary>
        public string Name
        {
            get { return _sName; }
        }

        /// <summary>
        /// Gets the priority used to sort search results from multiple search fields
        /// </summary>
        public int Priority
        {
            // Fixed priority used when results from several fields are merged and sorted.
            get { return 50; }
        }

        /// <summary>
        /// Searches for search results across all libraries
        /// </summary>
        /// <param name="objTerm">Search term</param>
        /// <param name="objCriteria">Search criteria</param>
        /// <param name="objGraphicFilter">Graphic strategy for filtering results based on graphics</param>
        /// <param name="objResultSet">Result set object to populate with search results</param>
        public void Search(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            ListAdapter objList = new ListAdapter(objResultSet);
            // A non-string term reaches the DAO as null.
            _objFactory.GetSearchDAO(objLocation).SearchTermInTags(objTerm as string, objList, objCriteria, objGraphicFilter);
        }

        /// <summary>
        /// Perform a search against the given library
        /// </summary>
        /// <param name="objTerm">Search term</param>
        /// <param name="objCriteria">Search criteria</param>
        /// <param name="objGraphicFilter">Graphic strategy for filtering results based on graphics</param>
        /// <param name="objResultSet">Result set object to populate with search results</param>
        public void Search(ILOCATION objLocation, ILIBRARY objLibrary, object objTerm, ISearchCriteria objCriteria, IFilterStrategy objGraphicFilter, ISearchResultSet objResultSet)
        {
            ListAdapter objList = new ListAdapter(objResultSet);
            _objFactory.GetSearchDAO(objLocation).SearchTermInTags(objTerm as string, objLibrary, objList, objCriteria, objGraphicFilter);
        }

        /// <summary>
        /// Calculates how close the field value of the library item contained within the search result
        /// object objResult matches the search object objTerm according to the criteria objCriteria.
        /// </summary>
        /// <param name="objTerm">The term specified by search user</param>
        /// <param name="objCriteria">The critera to use when searching and matching</param>
        /// <param name="objResult">The item being searched against</param>
        /// <returns>-1 if no match, 0 for maximum match, >0 for less matching</returns>
        public int Matches(ILOCATION objLocation, object objTerm, ISearchCriteria objCriteria, ISearchResult objResult)
        {
            // The score comes from tag matching on the result's item: -1 means no match, and lower
            // non-negative values mean a closer match.
            ILIBRARY_ITEM objItem = objResult.Item;
            return _objFactory.GetSearchDAO(objLocation).MatchTags(objTerm as string, objItem, objCriteria);
        }
    }
}
