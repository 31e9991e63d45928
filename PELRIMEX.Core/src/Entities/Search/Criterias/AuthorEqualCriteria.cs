/*
 * Matches two authors by Number, compared case-insensitively with invariant culture; the term is
 * an author object, not text, and a match gives 0, anything else -1.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class AuthorEqualCriteria : ASearchCriteria, R_RALMETEC2013_0010
    {
        public AuthorEqualCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((objValue as IAUTHOR).Number.Equals((objTerm as IAUTHOR).Number, StringComparison.InvariantCultureIgnoreCase))?0:-1);
        }
    }
}
