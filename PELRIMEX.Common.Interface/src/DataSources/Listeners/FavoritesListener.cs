/*
 * Keeps a session list of favorite items under a lock and broadcasts additions and removals
 * through two static events. Adding skips items already present, judged by Contains and so by the
 * items' equality. Removing drops one matching entry per item. GetAllFavorites hands out a copy
 * taken under the lock.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.Common.Interface.Models.Metro;

namespace PELRIMEX.Common.Interface.DataSources.Listeners
{
    /// <summary>
    /// Passes items marked or unmarked as favorite to every start page, and remembers the ones
    /// marked during this session.
    /// </summary>
    public static class FavoritesListener
    {
        private static readonly List<IMetroItem> _lstFavorites = new List<IMetroItem>();

        public static event Action<ICollection<IMetroItem>> FavoritesAdded;
        public static event Action<ICollection<IMetroItem>> FavoritesRemoved;

        public static void RaiseFavoritesAdded(ICollection<IMetroItem> lstItems)
        {
            lock (_lstFavorites)
            {
                foreach (IMetroItem objItem in lstItems)
                    if (!_lstFavorites.Contains(objItem))
                        _lstFavorites.Add(objItem);
            }
            // The delegate is copied to a local so an unsubscribe between the null check and the
            // call cannot leave a null. Handlers run outside the lock and receive the caller's
            // whole collection, including items that were already stored.
            Action<ICollection<IMetroItem>> evAdded = FavoritesAdded;
            if (evAdded != null)
                evAdded(lstItems);
        }

        public static void RaiseFavoritesRemoved(ICollection<IMetroItem> lstItems)
        {
            lock (_lstFavorites)
            {
                foreach (IMetroItem objItem in lstItems)
                    _lstFavorites.Remove(objItem);
            }
            Action<ICollection<IMetroItem>> evRemoved = FavoritesRemoved;
            if (evRemoved != null)
                evRemoved(lstItems);
        }

        public static IList<IMetroItem> GetAllFavorites()
        {
            lock (_lstFavorites)
            {
                return new List<IMetroItem>(_lstFavorites);
            }
        }
    }
}
