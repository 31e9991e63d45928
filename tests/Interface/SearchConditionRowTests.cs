using System.Collections.Generic;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;
using PELRIMEX.Interface.UserControls;
using Xunit;

namespace PELRIMEX.Tests.Interface
{
    [Collection("ServiceLogger")]
    public class SearchConditionRowTests : IClassFixture<PELRIMEX.Tests.XmlDAO.LocationFixture>  // the search fields need a started ServiceManager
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
    }
}
