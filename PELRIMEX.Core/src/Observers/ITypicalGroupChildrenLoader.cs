/*
 * Fills the caller's list with a group's local typicals; the second overload lets the caller
 * choose whether a cache is used.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Observers
{
    public interface ITypicalGroupChildrenLoader
    {
        void LoadLocalTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals);
        void LoadLocalTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, bool bUseCache);
    }
}
