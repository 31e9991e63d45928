/*
 * Creates shared folders and shared smart searches. A folder made from a location is a root
 * folder, and one made from a parent folder sits under that parent.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Core.Factories
{
    public interface ISharedFolderFactory
    {
        ISharedFolder CreateSharedFolder(string sNumber, string sName, ILOCATION objLocation);
        ISharedFolder CreateSharedFolder(string sNumber, string sName, ISharedFolder objParent);
        ISharedSmartSearch CreateSharedSmartSearch(string sNumber, string sName, ISearch objSearch, ILOCATION objLocation);
    }
}
