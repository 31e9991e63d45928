/*
 * Returns the position of the first case-insensitive occurrence of the term in the value, or -1
 * when absent, so the position becomes the relevance: "cable" in "Power Cable" gives 6.
 */
using System;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class StringContainsCriteria : ASearchCriteria, R_RALMETEC2013_0009, R_RALMETEC2013_0012, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016, R_RALMETEC2013_0006
    {
        public StringContainsCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Contains";
        }

        public override int Matches(object objValue, object objTerm)
        {
            string sValue = objValue as string;
            return sValue.IndexOf(objTerm as string, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
