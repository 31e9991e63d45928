using System;
using System.Text.RegularExpressions;

namespace PELRIMEX.Core.Entities.Search.Criterias
{
    /// <summary>
    /// String criteria that turn a term into a whole-word regex, keeping leading and trailing
    /// non-word characters literal.
    /// </summary>
    public abstract class AStringEqualCriteria : ASearchCriteria
    {
        public AStringEqualCriteria(ISearchCriteriaType objCriteriaType) : base(objCriteriaType) { }

        /// <summary>
        /// Formats a string search term into a regular expression
        /// </summary>
        /// <param name="objTerm">Term to be formatted before being fed into the matches method</param>
        /// <returns></returns>
        public override object FormatTerm(object objTerm)
        {
            // Formats a string search term into a regular expression
            string sTerm = objTerm as string;
            if (string.IsNullOrEmpty(sTerm)) return objTerm;
            string sPrefix = string.Empty;
            string sSuffix = string.Empty;
            // A character counts as a boundary character when it is not a word character (a
            // letter, digit or underscore).
            string sCharRegEx = @"[^\w]";
            int iStart = 0;
            Match objMatch;

            // Find the start of the actual word
            objMatch = Regex.Match(sTerm[iStart].ToString(), sCharRegEx);
            while (objMatch.Success)
            {
                // Non non-alphanumeric characters need to be escaped
                sPrefix = sPrefix + @"\" + sTerm[iStart];
                iStart++;
                if (iStart >= sTerm.Length) break;

                objMatch = Regex.Match(sTerm[iStart].ToString(), sCharRegEx);
            }

            // Find the end of the actual word
            int iEnd = sTerm.Length;
            // An all-symbol term, e.g. "--", becomes "\-\-" with no word boundaries.
            if (iEnd == iStart)
            {
                // Whole term consists of non-alphanumerics
                return sPrefix + sSuffix;
            }

            iEnd--;
            // Trailing symbols are peeled off but never past iStart, so at least one character
            // stays in the core.
            if (iEnd > iStart)
            {
                objMatch = Regex.Match(sTerm[iEnd].ToString(), sCharRegEx);
                while (objMatch.Success)
                {
                    // Non non-alphanumeric characters need to be escaped
                    sSuffix = @"\" + sTerm[iEnd] + sSuffix;
                    iEnd--;
                    if (iEnd == iStart) break;

                    objMatch = Regex.Match(sTerm[iEnd].ToString(), sCharRegEx);
                }
            }

            // Create a regular expression between the start and end boundaries
            int iLength = (iEnd - iStart) + 1;
            // For example "(abc)" becomes "\(\babc\b\)"; \b is only valid next to word characters,
            // which is why the symbols are kept outside it.
            String sRegEx = sPrefix + @"\b" + ReplaceSpecialChars(sTerm.Substring(iStart, iLength)) + @"\b" + sSuffix;

            return sRegEx;
        }

        /// <summary>
        /// Escapes special regular expression characters.
        /// </summary>
        /// <param name="sTerm"></param>
        /// <returns></returns>
        private string ReplaceSpecialChars(string sTerm)
        {
            string[] aEscapeChars = new string[] { @"\", @"*", @"&", @"[", @"]", @"{", @"}", @"(", @")", @"<", @">", 
                                                   @"%", @"$", @"?", @"!", @"-", @"+", @".", @"^", @"|", @"@" };
            string sResult = sTerm;
            // The backslash comes first in the list so that backslashes added for later characters
            // are not escaped again.
            foreach (string s in aEscapeChars)
            {
                sResult = sResult.Replace(s, @"\" + s);
            }
            return sResult;
        }
    }
}
