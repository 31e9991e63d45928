using System.Linq;

using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    /// <summary>
    /// Base for search criteria: it names a criteria type, can preformat a term, and scores how
    /// well a value matches it.
    /// </summary>
    public abstract class ASearchCriteria : ISearchCriteria, R_RALMETEC2013_0009, R_RALMETEC2013_0010, R_RALMETEC2013_0011, R_RALMETEC2013_0012,
        R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016, R_RALMETEC2013_0007, R_RALMETEC2013_0008
    {
        protected string _sName;
        protected ISearchCriteriaType _objCriteriaType;

        public ASearchCriteria(ISearchCriteriaType objCriteriaType)
        {
            _objCriteriaType = objCriteriaType;
        }

        /// <summary>
        /// Gets the name of this criteria.
        /// </summary>
        public string Name { get { return _sName; } }

        /// <summary>
        /// Gets the criteria type.
        /// </summary>
        public ISearchCriteriaType CriteriaType { get { return _objCriteriaType; } }

        /// <summary>
        /// Method to format the search term based on the specified criteria implementation
        /// </summary>
        /// <param name="objTerm">Term to be formatted before being fed into the matches method.</param>
        /// <returns></returns>
        public virtual object FormatTerm(object objTerm)
        {
            // By default the term is passed on unchanged; subclasses may turn it into another
            // form, such as a regex.
            return objTerm;
        }

        /// <summary>
        /// Method must be implemented by the concrete objects. This method represents the core
        /// decision logic to determine if the search result objValue produces a match for the given searach
        /// objTerm.
        /// </summary>
        /// <param name="objValue">The field value extracted from the object being searched</param>
        /// <param name="objTerm">The search term</param>
        /// <returns>Returns -1 to indicate no match, >= 0 to indicate a match and the lower the value the more closely
        /// the match conforms to the given search term</returns>
        public abstract int Matches(object objValue, object objTerm);
    }
}
