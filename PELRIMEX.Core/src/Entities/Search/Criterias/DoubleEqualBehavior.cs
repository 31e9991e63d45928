/*
 * Accepts a value exactly equal to the term: both are unboxed as Double and compared with ==,
 * giving 0 when equal and -1 otherwise.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class DoubleEqualBehavior : ASearchCriteria
    {
        public DoubleEqualBehavior(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((Double)objTerm == (Double)objValue) ? 0 : -1);
        }
    }
}
