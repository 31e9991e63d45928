/*
 * Accepts values strictly above the term after unboxing both as int: term 3 with value 4 gives 0,
 * and value 3 gives -1.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class IntGreaterThanBehavior : ASearchCriteria
    {
        public IntGreaterThanBehavior(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Greater Than";
        }

        public override int Matches(object objValue, object objTerm)
        {
            return (((int)objTerm < (int)objValue) ? 0 : -1);
        }
    }
}
