/*
 * Keeps the known locations: they are looked up by number, name or path, saved from their parts
 * with the saved ILOCATION returned, and removed by number.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// The list of known locations.
    /// </summary>
    public interface ILocationDAO
    {
        void LoadLocations(ICollection<ILOCATION> lstLocations);
        ILOCATION GetMainLocation();
        ILOCATION SaveLocation(string sNumber, string sName, string sPath, LocationAccess objAccess, bool bIsActive);
        ILOCATION GetLocationByNumber(string sNumber);
        ILOCATION GetLocationByName(string sName);
        ILOCATION GetLocationByPath(string sPath);
        void RemoveLocation(string sNumber);
        /// <summary>
        /// Uses the same method names as IIDSLocationAwareDAO, but this interface does not extend
        /// it.
        /// </summary>
        void DisableCaching();
        void EnableCaching();
    }
}
