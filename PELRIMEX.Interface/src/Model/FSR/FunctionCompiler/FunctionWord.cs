using System;
using System.Text.RegularExpressions;
using System.Globalization;
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
    /// <summary>
    /// Data Class with domain knowledge
    /// </summary>
    public class FunctionWord
    {
        /// <summary>
        /// Value of the function
        /// </summary>
        private string _sToken;

        /// <summary>
        /// Indicates the type of the function
        /// </summary>
        private FunctionWordType _eType;

        /// <summary>
        /// Indicates if the token has already been analysed
        /// </summary>
        private bool _bTokenChanged = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public FunctionWord()
        {
        }

        /// <summary>
        /// Value of the function
        /// </summary>
        public string Token
        {
            // A null token reads as empty, so Append and AddHeader can build on it without a null
            // check.
            get
            {
                if (_sToken == null)
                {
                    _sToken = string.Empty;
                }
                return _sToken;
            }
        }

        /// <summary>
        /// Indicates the type of the function
        /// </summary>
        public FunctionWordType Type
        {
            get
            {
                // The type is recomputed only after Append or AddHeader changed the token;
                // CalcType clears the flag, so repeated reads reuse the cached value.
                if (_bTokenChanged)
                {
                    _eType = CalcType();
                }
                return _eType;
            }
        }

        /// <summary>
        /// Return V if Type is Value or GuidValue, PV if Type is ProjectValue or GuidProjectValue. Else return empty
        /// </summary>
        internal string Prefix
        {
            get
            {
                return GetPrefix(Type);
            }
        }

        /// <summary>
        /// Append char to Token
        /// </summary>
        /// <param name="c"></param>
        public void Append(char c)
        {
            //Dont allow white space or multiplications wihtout operators
            if (!char.IsWhiteSpace(c))
            {
                _sToken = Token + c;
                _bTokenChanged = true;
            }
        }

        /// <summary>
        /// Add Header to token
        /// </summary>
        /// <param name="s"></param>
        public void AddHeader(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                _sToken = s + Token;
                _bTokenChanged = true;
            }
        }

        /// <summary>
        /// Append string to single word
        /// </summary>
        /// <param name="s"></param>
        public void Append(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                _sToken = Token + s;
                _bTokenChanged = true;
            }
        }

        /// <summary>
        /// Calc FunctionWord Type, based on Token
        /// </summary>
        /// <returns></returns>
        private FunctionWordType CalcType()
        {
            // Instancia o conversor de enun
            var enumResourceNameConverter = new EnumResourceNameConverter();

            // A token that matches none of the patterns below stays NONE, which IsValid and
            // IsLexiconValid treat as invalid.
            var eType = FunctionWordType.NONE;
            var sToken = Token;

            // The value and project-value patterns are anchored with ^ and $ so the whole token
            // must match; the number and stack-reference patterns are used exactly as the
            // converter returns them.
            Regex rxPv = new Regex("^" + enumResourceNameConverter.Convert(FunctionWordType.PROJECT_VALUE, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture) + "$", RegexOptions.IgnoreCase);
            Regex rxV = new Regex("^" + enumResourceNameConverter.Convert(FunctionWordType.VALUE, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture) + "$", RegexOptions.IgnoreCase);
            Regex rxGuidPv = new Regex("^" + enumResourceNameConverter.Convert(FunctionWordType.GUID_PROJECT_VALUE, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture) + "$", RegexOptions.IgnoreCase);
            Regex rxGuidV = new Regex("^" + enumResourceNameConverter.Convert(FunctionWordType.GUID_VALUE, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture) + "$", RegexOptions.IgnoreCase);
            Regex rxD = new Regex((string)enumResourceNameConverter.Convert(FunctionWordType.DOUBLE, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture), RegexOptions.IgnoreCase);
            Regex rxSr = new Regex((string)enumResourceNameConverter.Convert(FunctionWordType.STACK_REFERENCE, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture), RegexOptions.IgnoreCase);

            // Operators and parentheses are compared as exact strings against their resource text,
            // and they are checked before any pattern.
            if (enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_SUM, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(sToken))
            {
                eType = FunctionWordType.OPERATOR_SUM;
            }
            else if (enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_SUBTRACTION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(sToken))
            {
                eType = FunctionWordType.OPERATOR_SUBTRACTION;
            }
            else if (enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_MULTIPLICATION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(sToken))
            {
                eType = FunctionWordType.OPERATOR_MULTIPLICATION;
            }
            else if (enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_DIVISION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(sToken))
            {
                eType = FunctionWordType.OPERATOR_DIVISION;
            }
            else if (enumResourceNameConverter.Convert(FunctionWordType.OPEN_PARENTHESIS, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(sToken))
            {
                eType = FunctionWordType.OPEN_PARENTHESIS;
            }
            else if (enumResourceNameConverter.Convert(FunctionWordType.CLOSE_PARENTHESIS, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(sToken))
            {
                eType = FunctionWordType.CLOSE_PARENTHESIS;
            }

            else if (rxPv.IsMatch(sToken))
            {
                eType = FunctionWordType.PROJECT_VALUE;
            }
            else if (rxV.IsMatch(sToken))
            {
                eType = FunctionWordType.VALUE;
            }
            else if (rxD.IsMatch(sToken))
            {
                eType = FunctionWordType.DOUBLE;
            }
            else if (rxSr.IsMatch(sToken))
            {
                eType = FunctionWordType.STACK_REFERENCE;
            }
            else if (rxGuidPv.IsMatch(sToken))
            {
                eType = FunctionWordType.GUID_PROJECT_VALUE;
            }
            else if (rxGuidV.IsMatch(sToken))
            {
                eType = FunctionWordType.GUID_VALUE;
            }


            // Clearing the flag here makes Type reuse this result until the token changes again.
            _bTokenChanged = false;
            return eType;
        }

        /// <summary>
        /// Indicates if the function represents a number
        /// </summary>
        /// <returns></returns>
        public bool IsNumber()
        {
            // Stack references count as numbers here even though IsLexiconValid rejects them in
            // user input.
            return Type.Equals(FunctionWordType.DOUBLE) ||
                   Type.Equals(FunctionWordType.PROJECT_VALUE) ||
                   Type.Equals(FunctionWordType.VALUE) ||
                   Type.Equals(FunctionWordType.STACK_REFERENCE);
        }

        /// <summary>
        /// Indicates if the function represents a number reference (Pv or V)
        /// </summary>
        /// <returns></returns>
        public bool IsNumberReference()
        {
            return Type.Equals(FunctionWordType.PROJECT_VALUE) || Type.Equals(FunctionWordType.VALUE);
        }

        public bool IsGuidNumberReference()
        {
            return Type.Equals(FunctionWordType.GUID_PROJECT_VALUE) || Type.Equals(FunctionWordType.GUID_VALUE);
        }


        /// <summary>
        /// Indicates if the function represents a low priority operator (+, - )
        /// </summary>
        /// <returns></returns>
        public bool IsLowPriorityOperation()
        {
            return Type.Equals(FunctionWordType.OPERATOR_SUM) || Type.Equals(FunctionWordType.OPERATOR_SUBTRACTION);
        }

        /// <summary>
        /// Indicates if the function represents a high priority high operator (X, /)
        /// </summary>
        /// <returns></returns>
        public bool IsHightPriorityOperation()
        {
            return Type.Equals(FunctionWordType.OPERATOR_MULTIPLICATION) || Type.Equals(FunctionWordType.OPERATOR_DIVISION);
        }

        /// <summary>
        /// Indicates if the function represents a valid lexicon element (+, -, X, /, D, PV, V, (, ))
        /// </summary>
        /// <returns></returns>
        public bool IsLexiconValid()
        {
            // Stack references are not accepted as lexicon elements, so a user cannot type one
            // directly.
            return !Type.Equals(FunctionWordType.NONE) && !Type.Equals(FunctionWordType.STACK_REFERENCE);
        }

        /// <summary>
        /// Indicates if the function is valid (+, -, X, /, D, PV, V, (, ), NUMBER)
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            return !Type.Equals(FunctionWordType.NONE);
        }

        /// <summary>
        /// Indicates if the function represents an operation
        /// </summary>
        /// <returns></returns>
        public bool IsOperation()
        {
            return IsHightPriorityOperation() || IsLowPriorityOperation();
        }

        /// <summary>
        /// Return V if Type is Value or GuidValue, PV if Type is ProjectValue or GuidProjectValue. Else return empty
        /// </summary>
        internal static string GetPrefix(FunctionWordType eType)
        {
            string sPrefix = string.Empty;
            // The guid variants share the prefix of their plain counterparts, so InsertToList
            // strips the same letters from both.
            if (eType.Equals(FunctionWordType.PROJECT_VALUE) || eType.Equals(FunctionWordType.GUID_PROJECT_VALUE))
            {
                sPrefix = "PV";
            }
            else if (eType.Equals(FunctionWordType.VALUE) || eType.Equals(FunctionWordType.GUID_VALUE))
            {

                sPrefix = "V";
            }
            return sPrefix;
        }

        internal static FunctionWord CreateZero()
        {
            FunctionWord oFunctionWord = new FunctionWord();
            oFunctionWord.Append('0');
            return oFunctionWord;
        }

        internal static FunctionWord CreateMultiplication()
        {
            FunctionWord oFunctionWord = new FunctionWord();
            oFunctionWord.Append('*');
            return oFunctionWord;
        }

        internal static FunctionWord CreateSubtraction()
        {
            FunctionWord oFunctionWord = new FunctionWord();
            oFunctionWord.Append('-');
            return oFunctionWord;
        }

        /// <summary>
        /// Builds a token of '$' followed by the index, for example 3 gives "$3", formatted with
        /// the current UI culture.
        /// </summary>
        internal static FunctionWord CreateStackRef(int iIndex)
        {
            FunctionWord oFunctionWord = new FunctionWord();
            oFunctionWord.Append('$');
            oFunctionWord.Append(Convert.ToString(iIndex, CultureInfo.CurrentUICulture));
            return oFunctionWord;
        }

        internal static FunctionWord CreateLessOne()
        {
            FunctionWord oFunctionWord = new FunctionWord();
            oFunctionWord.Append("-1");
            return oFunctionWord;
        }

        /// <summary>
        /// A null value gives an empty token, which classifies as NONE. The number is formatted
        /// with the current UI culture, so the decimal separator depends on it.
        /// </summary>
        internal static FunctionWord CreateNumber(double? p)
        {
            FunctionWord oFunctionWord = new FunctionWord();
            oFunctionWord.Append(Convert.ToString(p, CultureInfo.CurrentUICulture));
            return oFunctionWord;
        }

    }

}
