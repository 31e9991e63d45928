/*
 * Evaluates each parameter's ProjectValue and Value formulas and writes the result, error text and
 * dependency list back onto the model. Each formula goes through LexiconAnalyser, then
 * SyntaxAnalyser, then SemanticAnalyser, which is handed this compiler. The public
 * Compile(FunctionWord, out) resolves a referenced parameter through the same state. Results are
 * memoized in Symbols under prefix plus 1-based index. Compiling holds the keys currently being
 * evaluated, so a reference back to one of them returns false instead of recursing. Compile()
 * clears both caches and must start each full pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.General.FriendlyEnumValues;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
	public class StringCompiler
	{
		#region 字段
		/// <summary>
		/// May be null; the ParameterModels property substitutes an empty list.
		/// </summary>
		private List<ParameterModel> _lstParameterModels;

		/// <summary>
		/// Keys pushed by CompileString while a formula is being analysed and popped when it
		/// finishes.
		/// </summary>
		private Stack<string> _stkCompiling;
		/// <summary>
		/// Memoized results: null for an empty formula, NaN for a failed one, otherwise the
		/// computed value.
		/// </summary>
		private Dictionary<string, double?> _dicCompiledSymbols;
		#endregion

		#region 构造函数
		public StringCompiler(List<ParameterModel> lstParameterModels)
		{
			_lstParameterModels = lstParameterModels;
		}
		#endregion

		#region 属性
		public List<ParameterModel> ParameterModels
		{
			get
			{
				if (_lstParameterModels == null)
					_lstParameterModels = new List<ParameterModel>();
				return _lstParameterModels;
			}
		}
		public Stack<string> Compiling
		{
			get
			{
				if (_stkCompiling == null)
					_stkCompiling = new Stack<string>();
				return _stkCompiling;
			}
		}
		public Dictionary<string, double?> Symbols
		{
			get
			{
				if (_dicCompiledSymbols == null)
					_dicCompiledSymbols = new Dictionary<string, double?>();
				return _dicCompiledSymbols;
			}
		}
		#endregion

		#region 方法
		/// <summary>
		/// 对ParameterModels进行编译
		/// </summary>
		public void Compile()
		{
			// Clearing forces every formula to be re-evaluated after edits, instead of reusing
			// results from a previous pass.
			Compiling.Clear();
			Symbols.Clear();
			for (int iIndex = 0; iIndex < _lstParameterModels.Count; iIndex++)
			{
				// Symbol keys use 1-based positions, so the third parameter resolves as prefix +
				// "3".
				Compile(_lstParameterModels[iIndex], iIndex + 1);
			}
		}
		/// <summary>
		/// 对单个ParameterModel进行编译
		/// </summary>
		/// <param name="parameterModel">模型对象</param>
		/// <param name="iIndex">所在索引，从1开始</param>
		private void Compile(ParameterModel parameterModel, int iIndex)
		{
			Double? dValue;
			// Project value is evaluated before value. If an earlier formula referenced this
			// parameter, the result is already in Symbols and is not recomputed.
			Compile(parameterModel, iIndex, FunctionWordType.PROJECT_VALUE, out dValue);
			Compile(parameterModel, iIndex, FunctionWordType.VALUE, out dValue);
		}
		private bool Compile(ParameterModel parameterModel, int iIndex, FunctionWordType eType, out double? dReturn)
		{
			dReturn = Double.NaN;
			bool bCompile = true;
			string sResolving = FunctionWord.GetPrefix(eType) + Convert.ToString(iIndex);
			// A cached result is returned without touching the model's output fields again.
			if (Symbols.ContainsKey(sResolving))
				dReturn = Symbols[sResolving];
			else
			{
				// A key still on Compiling means the formula refers back to itself through a
				// chain. The result stays NaN and false is returned.
				if (!Compiling.Contains(sResolving))
				{
					string sMessage = string.Empty;
					List<FunctionField> lstDependencies = new List<FunctionField>();
					if (eType.Equals(FunctionWordType.PROJECT_VALUE))
					{
						dReturn = CompileString(parameterModel.ProjectValue, sResolving, ref sMessage, lstDependencies);
						parameterModel.ProjectValueError = sMessage;
						parameterModel.ProjectValueOut = dReturn;
						parameterModel.ProjectValueDependencies = lstDependencies;
						// The key was absent on entry, and Compiling blocks re-entry for it, so
						// Add does not meet a duplicate. Types other than these two leave dReturn
						// NaN, cache nothing and still return true.
						Symbols.Add(sResolving, dReturn);
					}
					else if (eType.Equals(FunctionWordType.VALUE))
					{
						dReturn = CompileString(parameterModel.Value, sResolving, ref sMessage, lstDependencies);
						parameterModel.ValueError = sMessage;
						parameterModel.ValueOut = dReturn;
						parameterModel.ValueDependencies = lstDependencies;
						Symbols.Add(sResolving, dReturn);
					}
				}
				else
				{
					bCompile = false;
				}
			}
			return bCompile;
		}
		/// <summary>
		/// 编译函数单词所引用的参数值
		/// </summary>
		public bool Compile(FunctionWord oWord, out double? dReturn)
		{
			dReturn = Double.NaN;
			bool bCompiled = false;
			int iIndex = 0;
			try
			{
				// Removes every occurrence of the prefix from the upper-cased token and parses the
				// rest: prefix + "12" gives index 11. A non-numeric remainder throws, and the
				// catch sets -1.
				iIndex = Convert.ToInt32(oWord.Token.ToUpperInvariant().Replace(oWord.Prefix, "")) - 1;
			}
			catch (Exception)
			{
				iIndex = -1;
				bCompiled = false;
			}
			// An out-of-range or unparsable index returns false with dReturn left NaN.
			if (iIndex >= 0 && iIndex < ParameterModels.Count)
				if (Compile(ParameterModels[iIndex], iIndex + 1, oWord.Type, out dReturn))
					bCompiled = true;
			return bCompiled;
		}
		private double? CompileString(string sFunction, string sResolving, ref string sErrorMessage, List<FunctionField> lstDependencies)
		{
			// Empty formulas yield null rather than NaN, so they can be told apart from failed
			// ones.
			double? dReturn = Double.NaN;
			if (string.IsNullOrEmpty(sFunction))
				dReturn = null;
			else
			{
				// Pushed before analysis so that nested references made during the semantic step
				// see this key as in progress. It is popped after whichever branch runs.
				Compiling.Push(sResolving);
				LexiconAnalyser oLexiconAnalyser = new LexiconAnalyser(sFunction, lstDependencies, ParameterModels);
				if (oLexiconAnalyser.Run())
				{
					SyntaxAnalyser oSyntaxAnalyser = new SyntaxAnalyser(oLexiconAnalyser.FunctionWordList);
					if (oSyntaxAnalyser.Run())
					{
						SemanticAnalyser oSemanticAnalyser = new SemanticAnalyser(oSyntaxAnalyser.MathFunctions, this);
						if (oSemanticAnalyser.Run() == false)
						{
							dReturn = Double.NaN;
							sErrorMessage = Properties.Resources.txtInvalidSemanticExceptionMsg;
						}
						else
							dReturn = oSemanticAnalyser.LastRunOutput;
					}
					else
					{
						dReturn = Double.NaN;
						EnumResourceNameConverter oEnumNameConverter = new EnumResourceNameConverter();
						// The syntax error code is turned into localized text by the enum resource
						// converter and appended to the header.
						sErrorMessage = Properties.Resources.txtInvalidSyntaxExceptionHeader + " - "
							+ oEnumNameConverter.Convert(oSyntaxAnalyser.LastRunError, typeof(SyntaxErrorCode), null, CultureInfo.CurrentUICulture);
					}
				}
				else
				{
					dReturn = Double.NaN;
					sErrorMessage = Properties.Resources.txtInvalidWordExceptionHeader + " - " + oLexiconAnalyser.LastRunError;
				}
				Compiling.Pop();
			}

			return dReturn;
		}
		/// <summary>
		/// Treats eTypes as flags: for each enum member sharing a bit with it, the member's regex
		/// pattern is fetched through the resource converter and matched case-insensitively. A
		/// zero-valued member never passes the test.
		/// </summary>
		internal static List<FunctionWord> FindPatterns(FunctionWordType eTypes, string sFunction)
		{
			List<FunctionWord> lstOut = new List<FunctionWord>();
			Array aFunctionWordTypes = Enum.GetValues(typeof(FunctionWordType));
			foreach (FunctionWordType eType in aFunctionWordTypes)
			{
				if ((eTypes & eType) > 0)
				{
					EnumResourceNameConverter oEnumConv = new EnumResourceNameConverter();
					string sPattern = (string)oEnumConv.Convert(eType, typeof(FunctionWordType), null, CultureInfo.CurrentUICulture);
					MatchCollection oMatchs = Regex.Matches(sFunction, sPattern, RegexOptions.IgnoreCase);
					foreach (Match oCurrentMatch in oMatchs)
					{
						// Tokens are deduplicated case-insensitively across all types, so "v1" and
						// "V1" yield one FunctionWord.
						if (lstOut.Find(x => x.Token.ToUpperInvariant().Equals(oCurrentMatch.Value.ToUpperInvariant())) == null)
						{
							FunctionWord oFuncWord = new FunctionWord();
							oFuncWord.Append(oCurrentMatch.Value);
							lstOut.Add(oFuncWord);
						}
					}
				}
			}
			return lstOut;
		}
		#endregion
	}
}
