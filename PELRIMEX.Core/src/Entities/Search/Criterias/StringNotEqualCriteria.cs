/*
 * Splits the value at commas and semicolons and tests each token against the term as a
 * case-insensitive regular expression, giving -1 as soon as any token matches and 0 when none
 * does.
 */
using System;
using PELRIMEX.Core.Requirements;
using System.Text.RegularExpressions;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class StringNotEqualCriteria : AStringEqualCriteria, R_RALMETEC2013_0009, R_RALMETEC2013_0012, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016
    {
        public StringNotEqualCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Not Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            string[] lstTokens = (objValue as string).Split(new char[] { ',', ';' });
            Regex objRegex = new Regex(objTerm as string, RegexOptions.IgnoreCase);

            for (int i = 0; i < lstTokens.Length; i++)
            {
                string sToken = lstTokens[i];
                // The pattern may match anywhere inside a token: value "red;Blue" with term "lu"
                // gives -1, while term "^x" gives 0 because no token starts with x.
                Match objMatch = objRegex.Match(sToken);
                if (objMatch != null && objMatch.Success)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
