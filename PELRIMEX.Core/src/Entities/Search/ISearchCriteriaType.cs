using System.Collections.Generic;

namespace PELRIMEX.Core.Entities.Search
{
    /// <summary>
    /// The kind of value a search field holds, and the criteria that can compare it.
    /// </summary>
    public interface ISearchCriteriaType
    {
        IList<ISearchCriteria> AvaliableCriterias { get; }
    }
}
