using System.Collections.Generic;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Saved searches of a location.
    /// </summary>
    public interface ISmartSearchDAO
    {
        void Post(ISmartSearch objSmartSearch);
        void Remove(ISmartSearch objSmartSearch);
        void LoadAll(IList<ISmartSearch> lstSmartSearches);
    }

    /// <summary>
    /// Resolves the author of a saved author condition.
    /// </summary>
    public interface ISmartSearchAuthorLoader
    {
        object GetByNumber(string sAuthorNumber, PELRIMEX.Core.Entities.ILOCATION objLocation);
    }

    /// <summary>
    /// Resolves the library of a saved library condition.
    /// </summary>
    public interface ISmartSearchLibraryLoader
    {
        object GetByNumber(string sLibraryNumber, PELRIMEX.Core.Entities.ILOCATION objLocation, PELRIMEX.Core.Entities.IEDITABLE_AUTHOR objAuthor);
    }
}
