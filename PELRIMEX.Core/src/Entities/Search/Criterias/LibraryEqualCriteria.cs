/*
 * Matches two libraries by Number, compared case-insensitively under invariant culture, and
 * returns 0 or -1. A NullReferenceException, such as when either argument is not an ILIBRARY and
 * the as cast yields null, becomes -1.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class LibraryEqualCriteria : ASearchCriteria, R_RALMETEC2013_0011
    {
        public LibraryEqualCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            try
            {
                return (((objValue as ILIBRARY).Number.Equals((objTerm as ILIBRARY).Number, StringComparison.InvariantCultureIgnoreCase)) ? 0 : -1);
            }
            catch (NullReferenceException)
            {
                return -1;
            }
        }
    }
}
