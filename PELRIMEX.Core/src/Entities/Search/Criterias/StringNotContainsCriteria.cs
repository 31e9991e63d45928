/*
 * Accepts with 0 a value that nowhere contains the term, compared case-insensitively under
 * invariant culture; any occurrence, even at position 0, gives -1, and an empty term is found at
 * 0, so it always rejects.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class StringNotContainsCriteria : ASearchCriteria, R_RALMETEC2013_0009, R_RALMETEC2013_0012, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016
    {
        public StringNotContainsCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Not Contains";
        }

        public override int Matches(object objValue, object objTerm)
        {
            string sValue = objValue as string;
            return ((sValue.IndexOf(objTerm as string, StringComparison.InvariantCultureIgnoreCase) >= 0) ? -1 : 0);
        }
    }
}
