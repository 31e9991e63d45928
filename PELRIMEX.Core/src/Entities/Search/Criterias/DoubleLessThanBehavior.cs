/*
 * Accepts values strictly below the term: term 10.0 with value 3.0 gives 0, and with value 10.0 it
 * gives -1.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class DoubleLessThanBehavior : ASearchCriteria
    {
        public DoubleLessThanBehavior(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Less Then";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((Double)objTerm > (Double)objValue) ? 0 : -1);
        }
    }
}
