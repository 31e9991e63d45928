/*
 * Tests the formula lexer and parser. FunctionWord classifies a token by its text.
 * StackableMathFunction takes words one at a time and refuses any word that cannot follow the last
 * one. SyntaxAnalyser splits a word list into functions, replacing each bracketed group with a $n
 * reference to a later function and recording the first error in LastRunError.
 */
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Interface.Model.FSR.FunctionCompiler;
using Xunit;

namespace PELRIMEX.Tests.FSR
{
    public class FormulaTests
    {
        /// <summary>
        /// A braced GUID that builds the PV and V tokens which refer to values by GUID.
        /// </summary>
        const string Guid = "{0f8fad5b-d9cb-469f-a165-70867728950e}";

        static FunctionWord Word(string sToken)
        {
            FunctionWord oWord = new FunctionWord();
            oWord.Append(sToken);
            return oWord;
        }

        static SyntaxAnalyser Analyse(string sSpacedTokens)
        {
            // RemoveEmptyEntries drops extra spaces, so an empty string gives no words at all.
            SyntaxAnalyser oAnalyser = new SyntaxAnalyser(sSpacedTokens.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(Word).ToList());
            oAnalyser.Run();
            return oAnalyser;
        }

        static string Text(StackableMathFunction oFunction)
        {
            // Joins the tokens with single spaces, so expected results can be written like the
            // input.
            return string.Join(" ", oFunction.Words.Select(w => w.Token));
        }

        [Theory]
        [InlineData("+", FunctionWordType.OPERATOR_SUM)]
        [InlineData("-", FunctionWordType.OPERATOR_SUBTRACTION)]
        [InlineData("*", FunctionWordType.OPERATOR_MULTIPLICATION)]
        [InlineData("/", FunctionWordType.OPERATOR_DIVISION)]
        [InlineData("(", FunctionWordType.OPEN_PARENTHESIS)]
        [InlineData(")", FunctionWordType.CLOSE_PARENTHESIS)]
        [InlineData("PV12", FunctionWordType.PROJECT_VALUE)]
        [InlineData("v3", FunctionWordType.VALUE)]
        [InlineData("-PV2", FunctionWordType.PROJECT_VALUE)]
        [InlineData("33.33", FunctionWordType.DOUBLE)]
        [InlineData("-1", FunctionWordType.DOUBLE)]
        [InlineData("1E-05", FunctionWordType.DOUBLE)]
        [InlineData("$2", FunctionWordType.STACK_REFERENCE)]
        [InlineData("PV" + Guid, FunctionWordType.GUID_PROJECT_VALUE)]
        [InlineData("V" + Guid, FunctionWordType.GUID_VALUE)]
        [InlineData("V1x", FunctionWordType.NONE)]
        [InlineData("2V1", FunctionWordType.NONE)]
        public void Grammar_classifies_tokens(string sToken, FunctionWordType eExpected)
        {
            // A leading sign stays part of the token: "-PV2" is still a project value and "-1" is
            // a double, while "V1x" and "2V1" fit no rule and are NONE.
            Assert.Equal(eExpected, Word(sToken).Type);
        }

        [Fact]
        public void Stack_references_are_numbers_but_not_typed_words_and_guid_references_the_reverse()
        {
            // "$1" counts as a number for parsing but is not a lexicon word, and a GUID reference
            // is the reverse.
            Assert.True(Word("$1").IsNumber());
            Assert.False(Word("$1").IsLexiconValid());
            Assert.True(Word("PV" + Guid).IsLexiconValid());
            Assert.False(Word("PV" + Guid).IsNumber());
        }

        [Fact]
        public void Parentheses_become_stack_references_and_a_sign_after_an_operator_joins_its_number()
        {
            SyntaxAnalyser oAnalyser = Analyse("( V1 + 2 ) * - 3");
            Assert.Equal(SyntaxErrorCode.NULL, oAnalyser.LastRunError);
            // "( V1 + 2 )" becomes function 1, shown as $1 in function 0. The "- 3" after "*"
            // joins into "-3", giving "$1 * -3".
            Assert.Equal(new[] { "$1 * -3", "V1 + 2" }, oAnalyser.MathFunctions.Select(Text));

            oAnalyser = Analyse("- ( PV2 ) * - ( 4 )");
            // A leading minus becomes "0 -". A minus before a group after "*" becomes "-1 *" with
            // the group as $2.
            Assert.Equal(new[] { "0 - $1 * -1 * $2", "PV2", "4" }, oAnalyser.MathFunctions.Select(Text));
        }

        [Fact]
        public void Adjacent_operands_multiply_and_misplaced_operators_are_refused()
        {
            StackableMathFunction oFunction = new StackableMathFunction();
            Assert.True(oFunction.AddWord(Word("2")));
            // Adjacent operands are accepted with a "*" inserted between them, as the text "2 * V3
            // +" shows.
            Assert.True(oFunction.AddWord(Word("V3")));
            // A closing parenthesis here is refused and the words stay unchanged.
            Assert.False(oFunction.AddWord(Word(")")));
            Assert.True(oFunction.AddWord(Word("+")));
            // An operator right after "+" is refused.
            Assert.False(oFunction.AddWord(Word("*")));
            Assert.Equal("2 * V3 +", Text(oFunction));
            // A function ending in an operator is not complete until another operand follows.
            Assert.False(oFunction.IsOk());
            Assert.True(oFunction.AddWord(Word("4")));
            Assert.True(oFunction.IsOk());
        }

        /// <summary>
        /// Each input fails at its first bad word. For example, "2 * - *" fails while the sign
        /// waits for its number, and "( ( 2 )" ends with a group still open.
        /// </summary>
        [Theory]
        [InlineData("* 2", SyntaxErrorCode.ERROR_STARTUP_EXPECTED)]
        [InlineData("2 )", SyntaxErrorCode.INVALID_PARENTHESIS_CLOSING)]
        [InlineData("2 V" + Guid, SyntaxErrorCode.INVALID_AFTER_NUMBER_VALUE)]
        [InlineData("2 + *", SyntaxErrorCode.AFTER_LOW_PRIORITY_OPERATION_ERROR)]
        [InlineData("2 * )", SyntaxErrorCode.AFTER_HIGH_PRIORITY_OPERATION_ERROR)]
        [InlineData("( *", SyntaxErrorCode.ERROR_AFTER_PARENTHESIS_OPENING)]
        [InlineData("( 2 ) (", SyntaxErrorCode.ERROR_AFTER_PARENTHESIS_CLOSING)]
        [InlineData("( ( 2 )", SyntaxErrorCode.PARENTHESIS_CLOSING_MISSING)]
        [InlineData("2 * - *", SyntaxErrorCode.ERROR_FLAGGING_NUMBER)]
        [InlineData("2 +", SyntaxErrorCode.UNEXPECTED_TERMINATION)]
        [InlineData("", SyntaxErrorCode.UNEXPECTED_TERMINATION)]
        public void Syntax_errors_are_reported(string sTokens, SyntaxErrorCode eExpected)
        {
            // Built like Analyse but run here, so that Run's false result can be checked.
            SyntaxAnalyser oAnalyser = new SyntaxAnalyser(sTokens.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries).Select(Word).ToList());
            Assert.False(oAnalyser.Run());
            Assert.Equal(eExpected, oAnalyser.LastRunError);
        }
    }
}
