/*
 * Creates a smart search that keeps a search under a number and a name in a location.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Core.Factories
{
    public interface ISmartSearchFactory
    {
        ISmartSearch CreateSmartSearch(string sNumber, string sName, ISearch objSearch, ILOCATION objLocation);
    }
}
