using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Entities.Search.Criterias;
using PELRIMEX.Core.Entities.Search.Fields;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The catalogue search as the interface runs it.
    /// </summary>
    public static partial class ServiceSearch
    {
        /// <summary>
        /// The conditions of the last advanced search.
        /// </summary>
        public static IList<SearchCondition> Conditions { get; set; }

        /// <summary>
        /// The quick search: each word of the term contained in any field. Empty when there is no term.
        /// </summary>
        public static IList<SearchCondition> CreateNewCondition(string sTerm)
        {
            var lstFields = new List<ISearchField>();
            SearchServices.LoadAllFields(lstFields);
            var objField = lstFields.OfType<AllFieldsField>().First();
            var objCriteria = objField.CriteriaType.AvaliableCriterias.OfType<StringContainsCriteria>().First();
            var lstConditions = new List<SearchCondition>();
            foreach (string sWord in (sTerm ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                lstConditions.Add(SearchServices.CreateNewCondition(sWord, objField, objCriteria));
            }
            return lstConditions;
        }
    }
}
