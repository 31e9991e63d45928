/*
 * Splits the value at commas and semicolons and treats the term as a case-insensitive regular
 * expression, returning the index of the first token it matches, or -1 when none does.
 */
using System;
using PELRIMEX.Core.Requirements;
using System.Text.RegularExpressions;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    public class StringEqualCriteria : AStringEqualCriteria, R_RALMETEC2013_0009, R_RALMETEC2013_0012, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0015, R_RALMETEC2013_0016
    {
        public StringEqualCriteria(ISearchCriteriaType objCriteriaType)
            : base(objCriteriaType)
        {
            _sName = "Equals";
        }

        public override int Matches(object objValue, object objTerm)
        {
            string [] lstTokens = (objValue as string).Split(new char [] {',', ';'});
            Regex objRegex = new Regex(objTerm as string, RegexOptions.IgnoreCase);

            for (int i = 0; i < lstTokens.Length; i++ )
            {
                string sToken = lstTokens[i];
                // Regex.Match finds the pattern anywhere in the token, so a token need not equal
                // the term: value "red;Blue,green" with term "blue" gives 1.
                Match objMatch = objRegex.Match(sToken);
                if (objMatch != null && objMatch.Success)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
