/*
 * Evaluates a list of flat arithmetic expressions (StackableMathFunction) to doubles. Run walks
 * the list from the last entry to the first, evaluating each one and storing its result under "$"
 * plus its index, so an expression can reach the result of any higher-indexed expression through a
 * STACK_REFERENCE word. Each expression takes two passes: HighPriorityCalc folds every
 * high-priority operation into a single number word, then LowPrioriryCalc applies the remaining
 * operations strictly left to right. Operands come from literal numbers, stored results, or the
 * StringCompiler for PROJECT_VALUE and VALUE words.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
    public class SemanticAnalyser
    {
        /// <summary>
        /// The _list of functions
        /// </summary>
        private readonly List<StackableMathFunction> _lstFunctions;

        /// <summary>
        /// The o string compiler
        /// </summary>
        private StringCompiler _oStringCompiler;

        /// <summary>
        /// The _unstacked
        /// </summary>
        private Dictionary<string, double?> _dicUnstacked;

        /// <summary>
        /// The _last run output
        /// </summary>
        private double? _dLastRunOutput;

        public SemanticAnalyser(List<StackableMathFunction> lstFunctions, StringCompiler oStringCompiler)
        {
            this._lstFunctions = lstFunctions;
            this._oStringCompiler = oStringCompiler;
        }

        public List<StackableMathFunction> Functions
        {
            get { return this._lstFunctions; }
        }

        /// <summary>
        /// After a successful Run this is the result of the function at index 0, the last one
        /// evaluated; after a failed run it holds whatever the failing step left, often NaN.
        /// </summary>
        public double? LastRunOutput
        {
            get
            {
                return this._dLastRunOutput;
            }
        }

        /// <summary>
        /// Created lazily; maps "$" plus an index to the result of an already evaluated function
        /// and is cleared at the start of each Run.
        /// </summary>
        private Dictionary<string, double?> Unstacked
        {
            get
            {
                if (this._dicUnstacked == null)
                {
                    this._dicUnstacked = new Dictionary<string, double?>();
                }

                return this._dicUnstacked;
            }
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        /// <returns></returns>
        public bool Run()
        {
            bool bOutput = true;

            // Starting from NaN means an empty function list returns true with LastRunOutput still
            // NaN.
            this._dLastRunOutput = double.NaN;
            this.Unstacked.Clear();
            // Evaluating from the end makes results of higher-indexed functions available to
            // lower-indexed ones and never the reverse: a reference to $0 from function 1 is
            // looked up before $0 exists and fails.
            for (int i = this.Functions.Count - 1; i >= 0; i--)
            {
                if (!this.TwoStepsCalculation(this.Functions[i]))
                {
                    bOutput = false;
                    break;
                }

                // A null result is stored as is, while a NaN result such as 0/0 stops the run with
                // false; an infinity from dividing a non-zero value by zero is not NaN and is
                // stored.
                if (this._dLastRunOutput == null)
                {
                    // Stored results are cleared at the start of each run, so "$i" is added once
                    // per run.
                    this.Unstacked.Add("$" + Convert.ToString(i, CultureInfo.CurrentUICulture), this._dLastRunOutput);
                }
                else if (!double.IsNaN(this._dLastRunOutput.Value))
                {
                    this.Unstacked.Add("$" + Convert.ToString(i, CultureInfo.CurrentUICulture), this._dLastRunOutput);
                }
                else
                {
                    bOutput = false;
                    break;
                }
            }

            return bOutput;
        }

        /// <summary>
        /// Twoes the steps calculation.
        /// </summary>
        /// <param name="oMathFunction">The o math function.</param>
        /// <returns></returns>
        private bool TwoStepsCalculation(StackableMathFunction oMathFunction)
        {
            StackableMathFunction oMathFunctionOutput;
            bool bOk = false;

            // The second pass runs only if the first succeeded and works on the reduced copy, so
            // the original function's words are never changed.
            if (HighPriorityCalc(oMathFunction, out oMathFunctionOutput))
            {
                bOk = this.LowPrioriryCalc(oMathFunctionOutput);
            }

            return bOk;
        }

        /// <summary>
        /// Lows the prioriry calculating.
        /// </summary>
        /// <param name="oMathFunction">The o math function.</param>
        /// <returns></returns>
        private bool LowPrioriryCalc(StackableMathFunction oMathFunction)
        {
            FunctionWord oOperation = FunctionWord.CreateSubtraction();
            bool bOk = true;

            // The first operand seeds the running result, held directly in _dLastRunOutput; with a
            // single word the function's result is just that value.
            if (this.ResolveValue(oMathFunction.Words[0], out this._dLastRunOutput))
            {
                for (int i = 1; i < oMathFunction.Words.Count; i++)
                {
                    FunctionWord oWord = oMathFunction.Words[i];

                    // Words alternate operand and operator, so odd indices only record the
                    // operator and each even index applies it: [10, -, 3, +, 2] gives 10-3=7, then
                    // 7+2=9.
                    if (i % 2 == 0)
                    {
                        if (this._dLastRunOutput != null)
                        {
                            // The running total is wrapped back into a number word so Calculate
                            // can resolve it like any operand; a failed step leaves NaN in
                            // _dLastRunOutput.
                            if (this.Calculate(FunctionWord.CreateNumber(this._dLastRunOutput.Value), oMathFunction.Words[i], oOperation, out this._dLastRunOutput))
                            {
                            }
                            else
                            {
                                bOk = false;
                                break;
                            }
                        }
                        else
                        {
                            bOk = false;
                            break;
                        }
                    }
                    else
                    {
                        oOperation = oWord;
                    }
                }
            }
            else
            {
                bOk = false;
            }

            return bOk;
        }

        /// <summary>
        /// Highs the priority calculating.
        /// </summary>
        /// <param name="oMathFunction">The o math function.</param>
        /// <param name="oMathFunctionOutput">The o math function output.</param>
        /// <returns></returns>
        private bool HighPriorityCalc(StackableMathFunction oMathFunction, out StackableMathFunction oMathFunctionOutput)
        {
            // Builds a reduced copy through AddWord: operands and low-priority operators are
            // copied, while a high-priority operator is applied at once to the last copied operand
            // and the next source operand.
            oMathFunctionOutput = new StackableMathFunction();
            int i = 0;
            bool bOk = true;
            for (; i < oMathFunction.Words.Count; i++)
            {
                FunctionWord word = oMathFunction.Words[i];

                if (i % 2 == 0)
                {
                    oMathFunctionOutput.AddWord(word);
                }
                else
                {
                    if (word.IsHightPriorityOperation())
                    {
                        double? dResult;
                        FunctionWord oWord1 = oMathFunctionOutput.Words[oMathFunctionOutput.Words.Count - 1];
                        FunctionWord oOperation = word;
                        // Pre-incrementing consumes the right operand so the loop resumes at the
                        // next operator; since the result replaces the last copied word, chains
                        // fold from the left, e.g. with / treated as high priority, [8, /, 2, /,
                        // 2] gives 4 and then 2.
                        FunctionWord oWord2 = oMathFunction.Words[++i];

                        if (this.Calculate(oWord1, oWord2, oOperation, out dResult))
                        {
                            oMathFunctionOutput.Words[oMathFunctionOutput.Words.Count - 1] = FunctionWord.CreateNumber(dResult);
                        }
                        else
                        {
                            bOk = false;
                            break;
                        }
                    }
                    else
                    {
                        oMathFunctionOutput.AddWord(word);
                    }
                }
            }

            return bOk;
        }

        /// <summary>
        /// Calculates the specified o word1.
        /// </summary>
        /// <param name="oWord1">The o word1.</param>
        /// <param name="oWord2">The o word2.</param>
        /// <param name="oOperation">The o operation.</param>
        /// <param name="dResult">The d result.</param>
        /// <returns></returns>
        private bool Calculate(FunctionWord oWord1, FunctionWord oWord2, FunctionWord oOperation, out double? dResult)
        {
            double? dWord1 = double.NaN;
            double? dWord2 = double.NaN;
            dResult = double.NaN;
            bool bOk = false;

            // Both operands must resolve and be non-null; otherwise, or for an operator other than
            // the four handled here, the result stays NaN and false is returned.
            if (this.ResolveValue(oWord1, out dWord1) && this.ResolveValue(oWord2, out dWord2) && dWord1 != null && dWord2 != null)
            {
                if (oOperation.Type.Equals(FunctionWordType.OPERATOR_SUM))
                {
                    dResult = dWord1 + dWord2;
                    bOk = true;
                }
                else if (oOperation.Type.Equals(FunctionWordType.OPERATOR_SUBTRACTION))
                {
                    dResult = dWord1 - dWord2;
                    bOk = true;
                }
                else if (oOperation.Type.Equals(FunctionWordType.OPERATOR_MULTIPLICATION))
                {
                    dResult = dWord1 * dWord2;
                    bOk = true;
                }
                else if (oOperation.Type.Equals(FunctionWordType.OPERATOR_DIVISION))
                {
                    // Division follows IEEE double rules and does not throw: 5/0 gives infinity
                    // and 0/0 gives NaN.
                    dResult = dWord1 / dWord2;
                    bOk = true;
                }
            }

            return bOk;
        }

        /// <summary>
        /// Resolves the value.
        /// </summary>
        /// <param name="oWord">The o word.</param>
        /// <param name="dReturn">The d return.</param>
        /// <returns></returns>
        private bool ResolveValue(FunctionWord oWord, out double? dReturn)
        {
            bool bOk = false;
            dReturn = double.NaN;

            if (oWord.Type.Equals(FunctionWordType.DOUBLE))
            {
                try
                {
                    // Parsed with the current UI culture's number format, so the accepted decimal
                    // separator depends on that culture.
                    dReturn = Convert.ToDouble(oWord.Token, CultureInfo.CurrentUICulture);
                    bOk = true;
                }
                catch (Exception)
                {
                    bOk = false;
                    dReturn = double.NaN;
                }
            }
            else if (oWord.Type.Equals(FunctionWordType.STACK_REFERENCE))
            {
                try
                {
                    // The token itself is the key, so it must match a "$" plus index entry stored
                    // earlier in this run; a missing key throws and is reported as false.
                    dReturn = this.Unstacked[oWord.Token];
                    bOk = true;
                }
                catch (Exception)
                {
                    bOk = false;
                    dReturn = double.NaN;
                }
            }
            else if (oWord.Type.Equals(FunctionWordType.PROJECT_VALUE))
            {
                // PROJECT_VALUE and VALUE words are both resolved by the StringCompiler given at
                // construction; any other word type, such as an operator, returns false with NaN.
                if (this._oStringCompiler.Compile(oWord, out dReturn))
                {
                    bOk = true;
                }
            }
            else if (oWord.Type.Equals(FunctionWordType.VALUE))
            {
                if (this._oStringCompiler.Compile(oWord, out dReturn))
                {
                    bOk = true;
                }
            }

            return bOk;
        }
    }
}
