/*
 * Accepts values strictly above the term, giving 0 or -1; for example, term 5.0 with value 7.5
 * gives 0, while value 5.0 gives -1.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class DoubleGreaterThanBehavior : ASearchCriteria
    {
        public DoubleGreaterThanBehavior(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Greater Than";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((Double)objTerm < (Double)objValue) ? 0 : -1);
        }
    }
}
