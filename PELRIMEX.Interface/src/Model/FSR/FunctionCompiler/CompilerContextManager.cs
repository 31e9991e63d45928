/*
 * Owns the ordered list of parameters that formulas refer to, and recompiles them through
 * StringCompiler whenever the list changes. Every parameter added through SetParameters or
 * AddParameterItem gets this manager as its Context. Formulas are shown with positional references
 * (prefix plus a 1-based index) but stored with GUID references (prefix plus {GUID}).
 * TranslateToContext converts the first form to the second and TranslateFromContext converts back,
 * both by the current list order, so reordering or removing parameters changes the number a stored
 * GUID is shown as.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
    public class CompilerContextManager
    {
        private List<ParameterModel> _lstParameterModels;

        public CompilerContextManager()
        {
            this._lstParameterModels = new List<ParameterModel>();
        }

        /// <summary>
        /// Returns a fresh ObservableCollection copied from the list on every read, so changes to
        /// the returned collection never reach the manager, and each read inside a loop copies the
        /// list again.
        /// </summary>
        public ObservableCollection<ParameterModel> ParameterItems
        {
            get
            {
                if (this._lstParameterModels == null)
                {
                    this._lstParameterModels = new List<ParameterModel>();
                }

                return new ObservableCollection<ParameterModel>(this._lstParameterModels);
            }
        }

        public void SetParameters(IList<ParameterModel> lstParameters)
        {
            // A List<ParameterModel> is kept as given; any other IList is copied into one.
            this._lstParameterModels = lstParameters as List<ParameterModel> ?? new List<ParameterModel>(lstParameters);
            foreach (ParameterModel item in this._lstParameterModels)
            {
                item.Context = this;
            }

            this.RebuildAll();
        }
        
        public void AddParameterItem(ParameterModel oParameterModel)
        {
            oParameterModel.Context = this;
            this._lstParameterModels.Add(oParameterModel);
            this.RebuildAll();
        }

        public void RemParameterItem(ParameterModel oParameterModel)
        {
            this._lstParameterModels.Remove(oParameterModel);
            this.RebuildAll();
        }

        public void RemParameterItem(List<ParameterModel> lstItemToRemove)
        {
            foreach (ParameterModel oParameterModel in lstItemToRemove)
            {
                if (this._lstParameterModels.Contains(oParameterModel))
                {
                    this._lstParameterModels.Remove(oParameterModel);
                }
            }

            this.RebuildAll();
        }

        /// <summary>
        /// Rebuilds all.
        /// </summary>
        public void RebuildAll()
        {
            // Compiles the whole current list in one pass; every mutator above except
            // ClearParameters ends with this call so the compiled state follows the list.
            StringCompiler oStringCompiler = new StringCompiler(this._lstParameterModels);
            oStringCompiler.Compile();
        }

        /// <summary>
        /// Empties the list without rebuilding and without changing the removed parameters'
        /// Context.
        /// </summary>
        public void ClearParameters()
        {
            this._lstParameterModels.Clear();
        }

        /// <summary>
        /// From view to memory.
        /// </summary>
        /// <param name="oFunctionField">The o function field.</param>
        /// <param name="sInputFunction">The s input function.</param>
        public void TranslateToContext(ref FunctionField oFunctionField, string sInputFunction)
        {
            // The field's previous dependencies and function text are discarded before the input
            // is translated.
            oFunctionField.Dependencies.Clear();
            oFunctionField.Function = string.Empty;

            if (string.IsNullOrEmpty(sInputFunction))
            {
                sInputFunction = string.Empty;
            }

            oFunctionField.Function = sInputFunction;

            List<FunctionWord> oFunctionWordList = StringCompiler.FindPatterns(FunctionWordType.PARAMETER_MODEL, sInputFunction);
            string sOut;
            int iIndex;
            ParameterModel oParameterModel;

            foreach (var item in oFunctionWordList)
            {
                sOut = string.Empty;
                try
                {
                    try
                    {
                        // The index is the upper-cased token with the prefix removed; a remainder
                        // that is not an integer gives -1, which the range check below sends to
                        // the keep-as-is branch.
                        iIndex = Convert.ToInt32(item.Token.ToUpperInvariant().Replace(item.Prefix, ""));
                    }
                    catch (Exception)
                    {
                        iIndex = -1;
                    }

                    // Indices are 1-based and valid from 1 to Count: with three parameters, a
                    // token such as V2 whose prefix is V picks the second parameter and becomes
                    // V{that parameter's GUID}, while V0 or V4 is left unchanged.
                    if (this.ParameterItems.Count >= iIndex && iIndex > 0)
                    {
                        oParameterModel = this.ParameterItems[iIndex - 1];
                        sOut = item.Prefix + "{" + oParameterModel.GUID + "}";
                    }
                    else
                    {
                        sOut = item.Token;
                    }
                }
                catch (Exception)
                {
                    sOut = item.Token;
                }

                // Only whole tokens are rewritten: "V1" neither inside "V12" nor inside "PV1".
                oFunctionField.Function = Regex.Replace(oFunctionField.Function, "(?<![A-Z])" + Regex.Escape(item.Token) + "(?!\\d)", sOut, RegexOptions.IgnoreCase);
            }
        }

        /// <summary>
        /// From memory to view.
        /// </summary>
        /// <param name="oFunctionField">The o function field.</param>
        /// <returns></returns>
        public string TranslateFromContext(FunctionField oFunctionField)
        {
            if (oFunctionField == null)
            {
                return string.Empty;
            }

            string sOut = oFunctionField.Function;

            List<FunctionWord> oFunctionWordList = StringCompiler.FindPatterns(FunctionWordType.PARAMETER_MODEL_REF, oFunctionField.Function);
            string sReplacement;

            foreach (var item in oFunctionWordList)
            {
                sReplacement = string.Empty;
                try
                {
                    // Upper-casing before removing prefix and braces lets the comparison below
                    // match the upper-cased GUID text whatever the token's case.
                    string sGuid = item.Token.ToUpperInvariant();
                    sGuid = sGuid.Replace(item.Prefix + "{", "");
                    sGuid = sGuid.Replace("}", "");

                    // A GUID that matches no current parameter, for example one whose parameter
                    // was removed, is shown as the prefix followed by empty braces.
                    sReplacement = item.Prefix + "{}";
                    for (int i = 0; i < this._lstParameterModels.Count; i++)
                    {
                        if (this._lstParameterModels[i].GUID.ToString().ToUpperInvariant().Equals(sGuid))
                        {
                            // Index starts in 1
                            i++;
                            sReplacement = item.Prefix + i;
                            break;
                        }
                    }
                }
                catch (Exception)
                {
                    sReplacement = item.Token;
                }

                // Unlike TranslateToContext, this is a plain, case-sensitive replacement of every
                // occurrence of the token.
                sOut = sOut.Replace(item.Token, sReplacement);
            }

            return sOut;
        }
    }
}
