using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    public static class NestedFamilyFunctions
    {
        /// <summary>
        /// The instances of nested families placed in a family document, filtered by family name and type name
        /// (an empty name matches any).
        /// </summary>
        public static List<FamilyInstance> GetFilteredNestedFamilyInstances(string sFamilyName, string sTypeName, Document famDoc, bool bCaseSensitive)
        {
            StringComparison cmp = bCaseSensitive ? StringComparison.InvariantCulture : StringComparison.InvariantCultureIgnoreCase;
            return new FilteredElementCollector(famDoc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(fi => (string.IsNullOrEmpty(sFamilyName) || string.Equals(fi.Symbol.Family.Name, sFamilyName, cmp))
                          && (string.IsNullOrEmpty(sTypeName) || string.Equals(fi.Symbol.Name, sTypeName, cmp)))
                .ToList();
        }
    }
}
