/*
 * Checks the match rules of the search criteria. Each Matches call returns an int: the tests
 * expect -1 for no match, and 0 or a position for a match. String criteria are run against plain
 * text and number behaviors against boxed values. Author and library criteria are run against
 * transparent proxies that answer only their Number.
 */
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Entities.Search.Criterias;
using PELRIMEX.Core.Entities.Search.Types;
using Xunit;

namespace PELRIMEX.Tests.Core
{
    public class SearchCriteriaTests
    {
        // An author or library that only knows its number.
        private class NumberedProxy : RealProxy
        {
            private readonly string _sNumber;
            public NumberedProxy(System.Type objType, string sNumber) : base(objType) { _sNumber = sNumber; }
            /// <summary>
            /// Every call on the proxy lands here. The Number getter returns the stored text and
            /// any other member returns null, so the criteria under test can only rely on Number.
            /// </summary>
            public override IMessage Invoke(IMessage objMessage)
            {
                IMethodCallMessage objCall = (IMethodCallMessage)objMessage;
                return new ReturnMessage(objCall.MethodName == "get_Number" ? _sNumber : null, null, 0, null, objCall);
            }
        }

        /// <summary>
        /// RealProxy can only wrap an interface or a MarshalByRefObject type, so T here is always
        /// IAUTHOR or ILIBRARY.
        /// </summary>
        private static T Numbered<T>(string sNumber) { return (T)new NumberedProxy(typeof(T), sNumber).GetTransparentProxy(); }

        /// <summary>
        /// Formats the term first and then matches. The Equal and NotEqual cases go through this
        /// helper, while the Contains cases call Matches with the raw term.
        /// </summary>
        private static int Match(ISearchCriteria objCriteria, object objValue, object objTerm)
        {
            return objCriteria.Matches(objValue, objCriteria.FormatTerm(objTerm));
        }

        [Fact]
        public void StringCriteriaMatchAndRejectByTheirRule()
        {
            ISearchCriteriaType objType = new StringFieldType();
            // "desk" starts at index 4 of "Oak desk" (O0 a1 k2 space3 d4), and the upper-case term
            // still finds it.
            Assert.Equal(4, new StringContainsCriteria(objType).Matches("Oak desk", "DESK"));
            Assert.Equal(-1, new StringContainsCriteria(objType).Matches("Oak desk", "chair"));
            // The negated criterion returns 0 when the text is absent and -1 when it is present.
            // Because "oak" counts as present in "Oak desk", it also ignores case.
            Assert.Equal(0, new StringNotContainsCriteria(objType).Matches("Oak desk", "chair"));
            Assert.Equal(-1, new StringNotContainsCriteria(objType).Matches("Oak desk", "oak"));
            // Equal matches a whole word of one of the ","/";"-separated tokens, and gives its index.
            Assert.Equal(1, Match(new StringEqualCriteria(objType), "chair;oak desk", "Desk"));
            // "desktop" contains "desk" but not as a whole word, so Equal gives -1.
            Assert.Equal(-1, Match(new StringEqualCriteria(objType), "desktop", "desk"));
            // A term with symbols such as "c++" still matches as a word of the single token, at
            // index 0.
            Assert.Equal(0, Match(new StringEqualCriteria(objType), "c++ kit", "c++"));
            Assert.Equal(0, Match(new StringNotEqualCriteria(objType), "desktop", "desk"));
            // "a,desk" splits into "a" and "desk"; the second equals the term, so NotEqual gives
            // -1.
            Assert.Equal(-1, Match(new StringNotEqualCriteria(objType), "a,desk", "desk"));
        }

        [Fact]
        public void NumberCriteriaCompareValueWithTerm()
        {
            Assert.Equal(0, new IntEqualBehavior(null).Matches(5, 5));
            // A boxed long 5 does not match the int 5, so the type of the boxed value matters, not
            // just the number.
            Assert.Equal(-1, new IntEqualBehavior(null).Matches(5L, 5));
            Assert.Equal(0, new IntGreaterThanBehavior(null).Matches(6, 5));
            // The comparison is strict: equal numbers are not greater.
            Assert.Equal(-1, new IntGreaterThanBehavior(null).Matches(5, 5));
            Assert.Equal(0, new IntLessThanBehavior(null).Matches(4, 5));
            Assert.Equal(-1, new IntLessThanBehavior(null).Matches(5, 5));
            Assert.Equal(0, new DoubleEqualBehavior(null).Matches(2.5, 2.5));
            Assert.Equal(-1, new DoubleEqualBehavior(null).Matches(2.5, 2.0));
            Assert.Equal(0, new DoubleGreaterThanBehavior(null).Matches(2.5, 2.0));
            Assert.Equal(-1, new DoubleGreaterThanBehavior(null).Matches(2.0, 2.5));
            Assert.Equal(0, new DoubleLessThanBehavior(null).Matches(2.0, 2.5));
            Assert.Equal(-1, new DoubleLessThanBehavior(null).Matches(2.5, 2.0));
        }

        [Fact]
        public void AuthorAndLibraryCriteriaCompareNumbersIgnoringCase()
        {
            // Only Number is compared, and case is ignored, so "ab1" matches "AB1".
            Assert.Equal(0, new AuthorEqualCriteria(new AuthorFieldType()).Matches(Numbered<IAUTHOR>("ab1"), Numbered<IAUTHOR>("AB1")));
            // A null field type is enough for Matches to work.
            Assert.Equal(-1, new AuthorEqualCriteria(null).Matches(Numbered<IAUTHOR>("ab1"), Numbered<IAUTHOR>("ab2")));
            Assert.Equal(-1, new AuthorNotEqualCriteria(null).Matches(Numbered<IAUTHOR>("ab1"), Numbered<IAUTHOR>("AB1")));
            Assert.Equal(0, new AuthorNotEqualCriteria(null).Matches(Numbered<IAUTHOR>("ab1"), Numbered<IAUTHOR>("ab2")));
            Assert.Equal(0, new LibraryEqualCriteria(new LibraryFieldType()).Matches(Numbered<ILIBRARY>("L"), Numbered<ILIBRARY>("l")));
            Assert.Equal(-1, new LibraryEqualCriteria(null).Matches(Numbered<ILIBRARY>("L"), Numbered<ILIBRARY>("M")));
            // A value that is not a library gives -1 rather than throwing.
            Assert.Equal(-1, new LibraryEqualCriteria(null).Matches("not a library", Numbered<ILIBRARY>("L")));
            // The second entry of AvaliableCriterias acts as the negated rule: -1 for numbers
            // equal ignoring case, 0 for different ones.
            Assert.Equal(-1, new LibraryFieldType().AvaliableCriterias[1].Matches(Numbered<ILIBRARY>("L"), Numbered<ILIBRARY>("l")));
            Assert.Equal(0, new LibraryFieldType().AvaliableCriterias[1].Matches(Numbered<ILIBRARY>("L"), Numbered<ILIBRARY>("M")));
        }
    }
}
