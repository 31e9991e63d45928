/*
 * Holds one flat arithmetic expression as a list of words alternating operand and operator, which
 * SemanticAnalyser evaluates. AddWord keeps that shape as words arrive: it inserts a zero before a
 * leading low-priority operator and a multiplication between two adjacent numbers, and rejects any
 * word that would break the alternation. IsOk checks the finished list, and a parent expression
 * can be recorded for nesting.
 */
using System.Collections.Generic;

namespace PELRIMEX.Interface.Model.FSR.FunctionCompiler
{
    public class StackableMathFunction
    {
        private List<FunctionWord> _lstWords;

        /// <summary>
        /// AddWord judges each new word against this; words put straight into Words do not update
        /// it.
        /// </summary>
        private FunctionWord _oLastWord;

        private readonly StackableMathFunction _oParentFunction;


        public StackableMathFunction()
        {
            this._oParentFunction = null;
        }

        public StackableMathFunction(StackableMathFunction oParentFunction)
        {
            this._oParentFunction = oParentFunction;
        }

        /// <summary>
        /// Created on first access; callers may change the list directly, outside AddWord's rules.
        /// </summary>
        public List<FunctionWord> Words
        {
            get
            {
                if (this._lstWords == null)
                {
                    this._lstWords = new List<FunctionWord>();
                }

                return this._lstWords;
            }
        }

        public StackableMathFunction Parent
        {
            get { return this._oParentFunction; }
        }

        public bool AddWord(FunctionWord oWord)
        {
            bool bIsOk = false;
            // Be the first
            if (this.Words.Count == 0)
            {
                if (oWord.IsNumber())
                {
                    bIsOk = this.DoAddWord(oWord);
                }
                else if (oWord.IsLowPriorityOperation())
                {
                    // A zero operand is inserted first so the list still begins with an operand:
                    // an opening operator followed by 3 becomes 0, operator, 3.
                    this.Words.Add(FunctionWord.CreateZero());
                    bIsOk = this.DoAddWord(oWord);
                }
            }
            else if (this._oLastWord != null)
            {
                // if the last word was a number
                if (this._oLastWord.IsNumber())
                {
                    // if the last word was a number and this one is a number, the function need an operation symbol
                    // for times operation
                    if (oWord.IsNumber())
                    {
                        // Two numbers in a row are read as a product: 2 then 3 is stored as 2, *,
                        // 3.
                        this.Words.Add(FunctionWord.CreateMultiplication());
                        bIsOk = this.DoAddWord(oWord);
                    }
                    // or a +1-3
                    else if (oWord.IsOperation())
                    {
                        bIsOk = this.DoAddWord(oWord);
                    }
                }
                // if the last word was a symbol and the last one is a number
                else if (this._oLastWord.IsOperation() && oWord.IsNumber())
                {
                    bIsOk = this.DoAddWord(oWord);
                }
            }

            if (bIsOk)
            {
                this._oLastWord = oWord;
            }

            return bIsOk;
        }

        private bool DoAddWord(FunctionWord oWord)
        {
            this.Words.Add(oWord);
            this._oLastWord = oWord;

            return true;
        }

        public bool IsOk()
        {
            bool bOut = false;

            // is pair
            bOut = this.Words.Count % 2 == 0;

            if (!bOut)
            {
                // For an odd count every even index must hold a number and every odd index an
                // operation; the first mismatch fails the check.
                for (int i = 0; i < this.Words.Count; i++)
                {
                    FunctionWord oWord = this.Words[i];
                    if (i % 2 == 0)
                    {
                        if (oWord.IsNumber())
                        {
                            continue;
                        }
                        bOut = true;
                        break;
                    }
                    if (!oWord.IsOperation())
                    {
                        bOut = true;
                        break;
                    }
                }
            }

            return !bOut;
        }
        /// <summary>
        /// Goes through AddWord, so the reference is added only where the rules above accept its
        /// word type; AddStackRef itself reports nothing back.
        /// </summary>
        public void AddStackRef(int iIndex)
        {
            this.AddWord(FunctionWord.CreateStackRef(iIndex));
        }
    }
}
