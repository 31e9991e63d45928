/*
 * The criteria type for a text field. It offers contains, not-contains, equal and not-equal
 * criteria in that order, and each of them gets this type when it is made. The list is built once
 * and wrapped read-only, so every read returns the same criteria objects.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities.Search.Criterias;

namespace PELRIMEX.Core.Entities.Search.Types
{
    public class StringFieldType : ISearchCriteriaType
    {
        private readonly IList<ISearchCriteria> _lstCriterias;

        public StringFieldType()
        {
            _lstCriterias = new List<ISearchCriteria>
            {
                new StringContainsCriteria(this),
                new StringNotContainsCriteria(this),
                new StringEqualCriteria(this),
                new StringNotEqualCriteria(this),
            }.AsReadOnly();
        }

        public IList<ISearchCriteria> AvaliableCriterias { get { return _lstCriterias; } }
    }
}
