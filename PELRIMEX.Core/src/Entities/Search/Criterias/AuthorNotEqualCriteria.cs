/*
 * Inverse of author equality: returns -1 when both authors' Numbers are equal ignoring case under
 * invariant culture, and 0 when they differ, so 0 means accepted.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class AuthorNotEqualCriteria : ASearchCriteria, R_RALMETEC2013_0010
    {
        public AuthorNotEqualCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Not Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((objValue as IAUTHOR).Number.Equals((objTerm as IAUTHOR).Number, StringComparison.InvariantCultureIgnoreCase)) ? -1 : 0);
        }
    }
}
