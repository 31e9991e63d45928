/*
 * The criteria type for a library field. It offers an equal criteria and a not-equal criteria, and
 * each of them gets this type when it is made. The list is built once and wrapped read-only, so
 * callers can't change what it holds.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities.Search.Criterias;

namespace PELRIMEX.Core.Entities.Search.Types
{
    public class LibraryFieldType : ISearchCriteriaType
    {
        private readonly IList<ISearchCriteria> _lstCriterias;

        public LibraryFieldType()
        {
            _lstCriterias = new List<ISearchCriteria>
            {
                new LibraryEqualCriteria(this),
                new LibraryNotEqualCriteria(this),
            }.AsReadOnly();
        }

        public IList<ISearchCriteria> AvaliableCriterias { get { return _lstCriterias; } }
    }
}
