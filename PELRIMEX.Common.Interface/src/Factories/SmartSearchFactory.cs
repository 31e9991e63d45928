/*
 * Creates a ModelSmartSearch from a number, name, search and location, or returns null when the
 * name is null or empty or the search has no conditions, so callers must check the result for
 * null.
 */
using System;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Factories;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Common.Interface.Factories
{
    public class SmartSearchFactory :ISmartSearchFactory ,
        R_RALMETEC2013_0017, R_RALMETEC2013_0018, R_RALMETEC2013_0019, R_RALMETEC2013_0020, R_RALMETEC2013_0021, R_RALMETEC2013_0022
    {
        public ISmartSearch CreateSmartSearch(string sNumber, string sName, ISearch objSearch, ILOCATION objLocation)
        {
            if (String.IsNullOrEmpty(sName) || objSearch.Conditions.Count == 0) return null;
            
            return new ModelSmartSearch(sNumber, sName, objSearch, objLocation);
        }
    }
}
