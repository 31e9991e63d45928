/*
 * Compares term and value with object.Equals, so the boxed types must agree: boxed int 5 against
 * boxed long 5 gives -1, not 0.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class IntEqualBehavior : ASearchCriteria
    {
        public IntEqualBehavior(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((objTerm).Equals(objValue)) ? 0 : -1);
        }
    }
}
