/*
 * The criteria type for an author field. It offers an equal criteria and a not-equal criteria, and
 * each of them gets this type when it is made. The list is built once and wrapped read-only, so
 * callers can't change what it holds.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities.Search.Criterias;

namespace PELRIMEX.Core.Entities.Search.Types
{
    public class AuthorFieldType : ISearchCriteriaType
    {
        private readonly IList<ISearchCriteria> _lstCriterias;

        public AuthorFieldType()
        {
            _lstCriterias = new List<ISearchCriteria>
            {
                new AuthorEqualCriteria(this),
                new AuthorNotEqualCriteria(this),
            }.AsReadOnly();
        }

        public IList<ISearchCriteria> AvaliableCriterias { get { return _lstCriterias; } }
    }
}
