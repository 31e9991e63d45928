/*
 * Exercises ModelCondition, a row of the search-condition editor, against the default search
 * field. Setting a field selects the first criteria available for its type. Changing the criteria
 * raises only a Criteria notification. Setting the field again keeps the term but resets the
 * criteria to the first. A row built from a saved SearchCondition takes its criteria and term, and
 * with false as its last argument it reports CanRemove false. Clearing the field also clears the
 * criteria and term.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;
using PELRIMEX.Interface.UserControls;
using PELRIMEX.Tests.XmlDAO;
using Xunit;

namespace PELRIMEX.Tests.Interface
{
    public class SearchConditionRowTests : IClassFixture<LocationFixture>
    {
        [Fact]
        public void A_condition_row_starts_on_the_first_criteria_keeps_a_term_of_the_same_kind_and_restores_a_saved_condition()
        {
            IList<ISearchCriteria> lstCriterias = SearchServices.DefaultField.CriteriaType.AvaliableCriterias;
            ModelCondition objRow = new ModelCondition(null, true);
            List<string> lstChanged = new List<string>();
            objRow.PropertyChanged += (s, e) => lstChanged.Add(e.PropertyName);

            objRow.Field = SearchServices.DefaultField;
            Assert.Same(lstCriterias[0], objRow.Criteria);
            Assert.Same(SearchServices.DefaultField, objRow.ModelField.OriginalField);
            objRow.Term = "chair";
            // Cleared after the term is set, so only notifications from the criteria change are
            // compared.
            lstChanged.Clear();
            objRow.Criteria = lstCriterias[2];
            Assert.Equal(new[] { "Criteria" }, lstChanged);
            objRow.Field = SearchServices.DefaultField;
            Assert.Equal("chair", objRow.Term);
            Assert.Same(lstCriterias[0], objRow.Criteria);

            ModelCondition objSaved = new ModelCondition(null, new SearchCondition(SearchServices.DefaultField, lstCriterias[2], "Chair"), false);
            Assert.Same(lstCriterias[2], objSaved.Criteria);
            Assert.Equal("Chair", objSaved.Term);
            Assert.False(objSaved.CanRemove);
        }

        [Fact]
        public void Clearing_the_field_of_a_row_clears_its_criteria_and_term()
        {
            ModelCondition objRow = new ModelCondition(null, true);
            objRow.Field = SearchServices.DefaultField;
            objRow.Term = "chair";

            objRow.Field = null;

            Assert.Null(objRow.ModelField);
            Assert.Null(objRow.Criteria);
            Assert.Null(objRow.Term);
        }
    }
}
