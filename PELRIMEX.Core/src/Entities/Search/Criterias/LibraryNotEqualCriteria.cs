/*
 * Rejects with -1 a library whose Number equals the term library's, ignoring case under invariant
 * culture, and accepts any other with 0; only this assembly can construct it.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class LibraryNotEqualCriteria : ASearchCriteria, R_RALMETEC2013_0011
    {
        internal LibraryNotEqualCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Not Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((objValue as ILIBRARY).Number.Equals((objTerm as ILIBRARY).Number, StringComparison.InvariantCultureIgnoreCase)) ? -1 : 0);
        }
    }
}
