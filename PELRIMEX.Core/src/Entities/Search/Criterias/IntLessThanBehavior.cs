/*
 * Accepts values strictly below the term after unboxing both as int: term 3 with value 2 gives 0,
 * and value 3 gives -1.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class IntLessThanBehavior : ASearchCriteria
    {
        public IntLessThanBehavior(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Less Then";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((int)objTerm > (int)objValue) ? 0 : -1);
        }
    }
}
