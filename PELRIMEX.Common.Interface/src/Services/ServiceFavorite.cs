/*
 * A static facade over the current favorites DAO. Each operation runs inside a wrapper that logs
 * any exception and raises the matching error event instead of throwing. Loaded groups have their
 * stored favorites rebuilt as product or project favorites according to a Type property. Saving or
 * removing a favorite edits its group's list and then saves the whole group. Changes to the source
 * made outside the program are forwarded from each DAO instance that the property hands out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The user's favorites groups (core FavoriteDAO). Favorites are read back as product or
    /// typical favorites by the kind they were saved as; failures are logged and raised on the
    /// matching error event.
    /// </summary>
    public static class ServiceFavorite
    {
        public const string CONST_S_PRODUCT_FAVORITES_GROUP = "PRODUCTS";
        private static IFavoriteDAO _objObservedDAO;

        public static event EventHandler OnFavoritesSourceChangedOutsideSystem;
        public static event Action<Exception> OnInitializingError;
        public static event Action<Exception> OnListingFavoritesError;
        public static event Action<Exception> OnListingGroupsError;
        public static event Action<Exception> OnRemovingFavoritesError;
        public static event Action<Exception> OnRemovingGroupsError;
        public static event Action<Exception> OnSavingFavoritesError;
        public static event Action<Exception> OnSavingGroupsError;

        private static IFavoriteDAO DAO
        {
            get
            {
                try
                {
                    var objDAO = ServiceManager.Current.DAOFactory.FavoriteDAO;
                    // The handler is attached once per DAO instance: whenever the factory returns
                    // a different DAO, that DAO gets its own forwarding handler.
                    if (objDAO != _objObservedDAO)
                    {
                        objDAO.OnSourceChangedOutsideSystem += (s, e) => { var ev = OnFavoritesSourceChangedOutsideSystem; if (ev != null) ev(s, e); };
                        _objObservedDAO = objDAO;
                    }
                    return objDAO;
                }
                catch (Exception e)
                {
                    // The lookup error is logged, raised and rethrown; inside Run it is caught
                    // again, logged again and also raised on the operation's event.
                    Raise(OnInitializingError, e);
                    throw;
                }
            }
        }

        private static void Raise(Action<Exception> evError, Exception e)
        {
            ServiceLogger.LogError(e);
            if (evError != null)
                evError(e);
        }

        /// <summary>
        /// Every exception is swallowed after Raise, so callers learn of a failure only through the
        /// events.
        /// </summary>
        private static void Run(Action evAction, Action<Exception> evError)
        {
            try
            {
                evAction();
            }
            catch (Exception e)
            {
                Raise(evError, e);
            }
        }

        public static void LoadGroups(IList<PELRIMEXFavoriteGroup> lstGroups)
        {
            LoadGroups(lstGroups, true);
        }

        public static void LoadGroups(IList<PELRIMEXFavoriteGroup> lstGroups, bool bUseCache)
        {
            Run(() =>
            {
                var lstStored = new List<PELRIMEXFavoriteGroup>();
                DAO.LoadGroups(lstStored, bUseCache);
                foreach (var objGroup in lstStored)
                {
                    // The favorites are copied before the list is cleared so each can be replaced
                    // while keeping its order.
                    var lstFavorites = objGroup.Favorites.ToList();
                    objGroup.Favorites.Clear();
                    foreach (var objFavorite in lstFavorites)
                        objGroup.Favorites.Add(ToFavorite(objGroup, objFavorite));
                    // Groups are appended to the caller's list; a failure partway through leaves
                    // the groups already added.
                    lstGroups.Add(objGroup);
                }
            }, OnListingGroupsError);
        }

        /// <summary>
        /// A stored favorite as the kind it was saved from.
        /// </summary>
        private static IIDSFavorite ToFavorite(PELRIMEXFavoriteGroup objGroup, IIDSFavorite objStored)
        {
            // Type is read by reflection from the runtime type; a favorite with no Type property,
            // or whose value names neither class, is returned as stored.
            var sType = objStored.GetType().GetProperty("Type") != null ? objStored.GetType().GetProperty("Type").GetValue(objStored) as string : null;
            // For example, a Type of "PELRIMEXProductFavorite" yields a product favorite with the
            // same number, name and object number, bound to this group.
            if (sType == typeof(PELRIMEXProductFavorite).Name)
                return new PELRIMEXProductFavorite(objGroup, objStored.Number, objStored.Name, objStored.ObjectNumber);
            if (sType == typeof(PELRIMEXProjectFavorite).Name)
                return new PELRIMEXProjectFavorite(objGroup, objStored.Number, objStored.Name, objStored.ObjectNumber);
            return objStored;
        }

        public static void SaveGroup(PELRIMEXFavoriteGroup objGroup)
        {
            Run(() => DAO.SaveGroup(objGroup), OnSavingGroupsError);
        }

        public static PELRIMEXFavoriteGroup SaveNewGroup(string sNumber, string sName, bool bLocked)
        {
            var objGroup = new PELRIMEXFavoriteGroup(sNumber, sName, bLocked);
            // A failed save is only reported on OnSavingGroupsError; the new group is still
            // returned.
            SaveGroup(objGroup);
            return objGroup;
        }

        /// <summary>
        /// Keeps the favorite in its group and saves the group.
        /// </summary>
        public static void SaveFavorite(IIDSFavorite objFavorite)
        {
            Run(() =>
            {
                // Favorites already in the group are not added again, so saving after an edit
                // keeps a single entry.
                if (!objFavorite.Group.Favorites.Contains(objFavorite))
                    objFavorite.Group.Favorites.Add(objFavorite);
                DAO.SaveGroup(objFavorite.Group);
            }, OnSavingFavoritesError);
        }

        public static void Remove(IIDSFavorite objFavorite)
        {
            Run(() =>
            {
                objFavorite.Group.Favorites.Remove(objFavorite);
                DAO.SaveGroup(objFavorite.Group);
            }, OnRemovingFavoritesError);
        }

        public static void Remove(PELRIMEXFavoriteGroup objGroup)
        {
            Run(() => DAO.RemoveGroup(objGroup), OnRemovingGroupsError);
        }

        public static bool IsLinkedToGroup(string sObjectNumber, string sGroupNumber)
        {
            var lstGroups = new List<PELRIMEXFavoriteGroup>();
            // A failed listing gives false unless a matching group was added before the failure;
            // object numbers compare ignoring case.
            LoadGroups(lstGroups);
            return lstGroups.Where(objGroup => objGroup.IsEqual(sGroupNumber))
                .Any(objGroup => objGroup.Favorites.Any(objFavorite => string.Equals(objFavorite.ObjectNumber, sObjectNumber, StringComparison.InvariantCultureIgnoreCase)));
        }

        /// <summary>
        /// The locked group of favorite products, created on first use.
        /// </summary>
        public static PELRIMEXFavoriteGroup GetProductFavoritesGroup()
        {
            var lstGroups = new List<PELRIMEXFavoriteGroup>();
            LoadGroups(lstGroups);
            // When the group is missing, or listing failed before reaching it, a new locked
            // "Products" group is saved and returned.
            return lstGroups.FirstOrDefault(objGroup => objGroup.IsEqual(CONST_S_PRODUCT_FAVORITES_GROUP))
                ?? SaveNewGroup(CONST_S_PRODUCT_FAVORITES_GROUP, "Products", true);
        }

        /// <summary>
        /// The picture of the favorite typical, or null.
        /// </summary>
        public static byte[] GetPreviewImage(PELRIMEXProjectFavorite objFavorite)
        {
            var objTypical = ServiceTypical.GetLocalTypical(objFavorite.ObjectNumber);
            // No local typical or no thumbnail gives null.
            return objTypical == null || objTypical.Thumbnail == null ? null : objTypical.Thumbnail.AsArray();
        }
    }
}
