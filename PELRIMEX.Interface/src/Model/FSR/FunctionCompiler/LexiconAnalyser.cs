using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using System.Globalization;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
    /// <summary>
    /// Identification of lexicon elements
    /// </summary>
    public class LexiconAnalyser
    {
        /// <summary>
        /// Function written by the user
        /// </summary>
        readonly string _sFunction;

        /// <summary>
        /// Word list provided by the algorithm
        /// </summary>
        List<FunctionWord> _lstFunctionWord;

        /// <summary>
        /// Collection with dependent elements (Project Value's object or Value's object)
        /// </summary>
        readonly List<FunctionField> _lstDependencies;

        /// <summary>
        /// List of QuantityParameterModel
        /// </summary>
        private readonly List<ParameterModel> _lstParameterModels;

        /// <summary>
        /// Error in the last function build
        /// </summary>
        String _sLastRunError;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sFunction"></param>
        /// <param name="lstDependencies"></param>
        /// <param name="lstParameterModels"></param>
        public LexiconAnalyser(string sFunction, List<FunctionField> lstDependencies, List<ParameterModel> lstParameterModels)
        {
            _sFunction = sFunction;
            _lstDependencies = lstDependencies;
            _lstParameterModels = lstParameterModels;
        }

        /// <summary>
        /// Function written by the user
        /// </summary>
        public string Function
        {
            get
            {
                return _sFunction;
            }
        }
        /// <summary>
        /// Word list provided by the algorithm
        /// </summary>
        public List<FunctionWord> FunctionWordList
        {
            get
            {
                return _lstFunctionWord;
            }
        }

        /// <summary>
        /// Error in the last function build
        /// </summary>
        public string LastRunError
        {
            get
            {
                if (_sLastRunError == null)
                {
                    _sLastRunError = string.Empty;
                }
                return _sLastRunError;
            }
        }

        /// <summary>
        /// Search for lexicon elements
        /// </summary>
        /// <returns></returns>
        public bool Run()
        {
            // Run can be called again; each call starts a fresh word list, but dependencies keep
            // accumulating in the list given to the constructor.
            FunctionWord oFunctionWord = new FunctionWord();
            _lstFunctionWord = new List<FunctionWord>();

            bool bFunctionOk = true;

            // Each char is appended only after any pending operator or separator handling, so a
            // separator becomes the first char of the next token. For example "V1+2" gives "V1",
            // "+", "2".
            foreach (char c in Function)
            {
                //A breakpoint could start a new token when it is an operator
                if (IsOperator(oFunctionWord.Token))
                {
                    // An operator token is one char long, so it is flushed as soon as the next
                    // char arrives, and "(-" becomes two tokens.
                    if (!InsertToList(oFunctionWord))
                    {
                        bFunctionOk = false;
                        break;
                    }
                    oFunctionWord = new FunctionWord();
                }

                //Separator is splitting point of tokens
                if (IsSeparator(c))
                {
                    //Skip double separators (normally, white spaces in sequence
                    if (oFunctionWord.Token.Length > 0 && !InsertToList(oFunctionWord))
                    {
                        bFunctionOk = false;
                        break;
                    }
                    oFunctionWord = new FunctionWord();
                }
                oFunctionWord.Append(c);
            }

            //Add last word
            if (oFunctionWord.Token.Length > 0 && !InsertToList(oFunctionWord))
            {
                // No break is needed here because the loop is already over.
                bFunctionOk = false;
            }

            return bFunctionOk;
        }

        /// <summary>
        /// Indicates if the string is an identifier with the function's operator
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        private bool IsOperator(string s)
        {
            bool bIsOperator = false;

            // Instancia o conversor de enun
            var enumResourceNameConverter = new EnumResourceNameConverter();

            if ((enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_SUM, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(s) ||
                 enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_SUBTRACTION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(s) ||
                 enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_MULTIPLICATION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(s) ||
                 enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_DIVISION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(s) ||
                 enumResourceNameConverter.Convert(FunctionWordType.OPEN_PARENTHESIS, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(s) ||
                 enumResourceNameConverter.Convert(FunctionWordType.CLOSE_PARENTHESIS, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(s)))
            {
                bIsOperator = true;
            }

            return bIsOperator;
        }


        /// <summary>
        /// Indicates if the char is a separator for tokens
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        private bool IsSeparator(char c)
        {
            bool bIsSeparator = false;

            // Instancia o conversor de enun
            var enumResourceNameConverter = new EnumResourceNameConverter();

            if (enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_SUM, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(c.ToString()) ||
                enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_SUBTRACTION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(c.ToString()) ||
                enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_MULTIPLICATION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(c.ToString()) ||
                enumResourceNameConverter.Convert(FunctionWordType.OPERATOR_DIVISION, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(c.ToString()) ||
                enumResourceNameConverter.Convert(FunctionWordType.OPEN_PARENTHESIS, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(c.ToString()) ||
                enumResourceNameConverter.Convert(FunctionWordType.CLOSE_PARENTHESIS, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture).Equals(c.ToString()) ||
                char.IsWhiteSpace(c))
            {
                bIsSeparator = true;
            }

            return bIsSeparator;
        }

        /// <summary>
        /// Insert FunctionWord in the list. Also indicates the related element (Project Value's object or Value's object) 
        /// </summary>
        /// <param name="oFunctionWord"></param>
        /// <returns></returns>
        private bool InsertToList(FunctionWord oFunctionWord)
        {
            var bRetVal = false;
            // A rejected word is not added, and its text is kept as LastRunError. A rejected
            // reference is added but sets no error.
            if (oFunctionWord.IsLexiconValid())
            {
                _lstFunctionWord.Add(oFunctionWord);

                if (oFunctionWord.IsNumberReference())
                {
                    int iIndex;

                    try
                    {
                        // The token is upper-cased before the prefix is removed, so "v2" and "V2"
                        // both give index 1. A token that fails to parse gets -1 and is rejected
                        // below.
                        iIndex = Convert.ToInt32(oFunctionWord.Token.ToUpperInvariant().Replace(oFunctionWord.Prefix, "")) - 1;
                    }
                    catch (Exception)
                    {
                        iIndex = -1;
                    }

                    //New parameters can not be used in the function
                    if (iIndex >= 0 && iIndex < _lstParameterModels.Count)
                    {

                        // Guid references pass the lexicon check but are not number references, so
                        // they reach the else branch, are accepted and add no dependency.
                        if (oFunctionWord.Type == FunctionWordType.PROJECT_VALUE)
                        {
                            _lstDependencies.Add(_lstParameterModels[iIndex].ProjectValueObj);
                            bRetVal = true;
                        }
                        else if (oFunctionWord.Type == FunctionWordType.VALUE)
                        {
                            _lstDependencies.Add(_lstParameterModels[iIndex].ValueObj);
                            bRetVal = true;
                        }

                    }


                }
                else
                {
                    bRetVal = true;
                }

            }
            else
            {
                _sLastRunError = oFunctionWord.Token;
            }

            return bRetVal;
        }

    }
}
