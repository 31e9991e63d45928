/*
 * Builds shared folders and shared smart searches, returning null instead of an object when the
 * input fails simple checks. A folder name must be non-empty and at most 500 characters long; a
 * smart search needs a name and at least one search condition. Folders resolve their location
 * through ServiceCache.GetLocation.
 */
using System;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Factories;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.Factories
{
    public class SharedFolderFactory : 
        ISharedFolderFactory, 
        R_RALMETEC2013_0023, R_RALMETEC2013_0024, 
        R_RALMETEC2013_0025, R_RALMETEC2013_0026,
        R_RALMETEC2013_0031, R_RALMETEC2013_0032,
        R_RALMETEC2013_0037
    {
        #region ISharedFolderFactory Members

        public ISharedFolder CreateSharedFolder(string sNumber, string sName, ILOCATION objLocation)
        {
            // For example, a 501-character name gives null.
            if (String.IsNullOrEmpty(sName) || sName.Length > 500) return null;

            return new ModelSharedFolder(sNumber, sName, ServiceCache.GetLocation(objLocation));
        }

        public ISharedFolder CreateSharedFolder(string sNumber, string sName, ISharedFolder objParent)
        {
            if (String.IsNullOrEmpty(sName) || sName.Length > 500) return null;

            // A child folder takes its location from its parent.
            return new ModelSharedFolder(sNumber, sName, ServiceCache.GetLocation(objParent.Location), objParent);
        }

        public ISharedSmartSearch CreateSharedSmartSearch(string sNumber, string sName, ISearch objSearch, ILOCATION objLocation)
        {
            // The search must not be null, since its conditions are read.
            if (String.IsNullOrEmpty(sName) || objSearch.Conditions.Count == 0) return null;

            return new ModelSharedSmartSearch(sNumber, sName, objSearch, objLocation);
        }

        #endregion
    }
}
