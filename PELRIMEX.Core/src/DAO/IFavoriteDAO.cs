using System;
using System.Collections.Generic;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// The user's favorite groups and the favorites they hold, kept outside any location.
    /// </summary>
    public interface IFavoriteDAO
    {
        /// <summary>
        /// Raised when the stored favorites were changed by someone else (another process).
        /// </summary>
        event EventHandler OnSourceChangedOutsideSystem;

        void LoadGroups(IList<PELRIMEXFavoriteGroup> lstGroups, bool bUseCache);
        void SaveGroup(PELRIMEXFavoriteGroup objGroup);
        void RemoveGroup(PELRIMEXFavoriteGroup objGroup);
    }
}
