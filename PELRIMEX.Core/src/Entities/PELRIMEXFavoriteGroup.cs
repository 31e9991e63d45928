using System;
using System.Collections.Generic;

namespace PELRIMEX.Core.Entities
{
    /// <summary>
    /// A named group of the user's favorites; a locked group can't be renamed or removed.
    /// </summary>
    public class PELRIMEXFavoriteGroup
    {
        public PELRIMEXFavoriteGroup(string sNumber, string sName, bool bLocked)
        {
            Number = sNumber;
            Name = sName;
            Locked = bLocked;
            Favorites = new List<IIDSFavorite>();
        }

        public string Number { get; private set; }
        public string Name { get; set; }
        public bool Locked { get; private set; }
        public IList<IIDSFavorite> Favorites { get; private set; }

        public bool IsEqual(string sNumber)
        {
            return string.Equals(Number, sNumber, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
