/*
 * Manages shared folders and shared smart searches for one location, passing storage work to the
 * shared-folder DAO and using the library and typical DAOs only to resolve folder items. Most
 * write methods check location availability first and throw InvalidLocationException when it
 * fails. New folders and searches get fresh GUID numbers, are built through the entities factory
 * and are posted before being returned. Removal keeps two rules: a folder must be empty, and a
 * search is deleted only when no folder references it any longer. Load methods hand
 * caller-supplied lists to the DAO to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Errors;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Utils.IOLongPaths;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Shared folders and shared searches for one location; write operations require the location
    /// to be available.
    /// </summary>
    public class SharedFolderServices : R_RALMETEC2013_0023,
        R_RALMETEC2013_0024, R_RALMETEC2013_0025, R_RALMETEC2013_0026, R_RALMETEC2013_0027, R_RALMETEC2013_0028, R_RALMETEC2013_0029,
        R_RALMETEC2013_0030, R_RALMETEC2013_0031, R_RALMETEC2013_0032, R_RALMETEC2013_0033, R_RALMETEC2013_0034, R_RALMETEC2013_0035,
        R_RALMETEC2013_0036, R_RALMETEC2013_0037, R_RALMETEC2013_0038, R_RALMETEC2013_0039
    {
        /// <summary>
        /// The location is fixed at construction; every availability check and every root folder or
        /// copied search built here is tied to it.
        /// </summary>
        private ILOCATION _objLocation = null;
        private ISharedFolderDAO _objSharedFolderDAO = null;
        /// <summary>
        /// The library and typical DAOs are used only as the GetProduct and GetTypical lookups
        /// passed when folder items are loaded.
        /// </summary>
        private ILibraryDAO _objLibraryDAO = null;
        private ILibraryTypicalDAO _objTypicalDAO = null;

        /// <summary>
        /// The four dependencies are stored without checks, so a null DAO fails only when a method
        /// that uses it runs.
        /// </summary>
        internal SharedFolderServices(ILOCATION objLocation, ISharedFolderDAO objSharedFolderDAO, ILibraryDAO objLibraryDAO, ILibraryTypicalDAO objTypicalDAO)
        {
            this._objLocation = objLocation;
            this._objSharedFolderDAO = objSharedFolderDAO;
            this._objLibraryDAO = objLibraryDAO;
            this._objTypicalDAO = objTypicalDAO;
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Each call yields a new GUID string, so numbers never repeat across folders or searches.
        /// </summary>
        private string GetNewSharedFolderNumber()
        {
            // Guid.ToString() with no format gives 32 hex digits in five hyphen-separated groups,
            // 36 characters in all.
            return Guid.NewGuid().ToString();
        }

        private string GetNewSharedSearchNumber()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Names must be under 500 characters; empty is allowed and null throws.
        /// </summary>
        private bool IsValidFolderName(string sName)
        {
            // Only length is measured, so a 499-character name passes, a 500-character name fails,
            // and a whitespace-only name passes.
            return sName.Length < 500;
        }

        /// <summary>
        /// Only availability is checked here; the location's access mode is not.
        /// </summary>
        private bool CanWriteToLocation(ILOCATION objLocation)
        {
            return objLocation.IsAvailable;
        }
        #endregion

        #region ISHAREDFOLDER SERVICES METHODS

        public ISharedFolder CreateNewSharedFolder(string sName)
        {
            // Availability is tested before the name, so an unavailable location throws
            // InvalidLocationException even when the name is also invalid.
            if (CanWriteToLocation(this._objLocation))
            {
                if (IsValidFolderName(sName))
                {
                    string sNewSharedFolderNumber = GetNewSharedFolderNumber();
                    // The factory receives the location rather than a parent, which sets this
                    // overload apart from the one taking objParent.
                    ISharedFolder objSharedFolder = ServiceManager.Current.EntitiesFactory.SharedFolderFactory.CreateSharedFolder(sNewSharedFolderNumber, sName, this._objLocation);
                    // Post runs before the return, so the caller gets a folder already stored; if
                    // Post throws, no folder is returned.
                    this._objSharedFolderDAO.Post(objSharedFolder);

                    return objSharedFolder;
                }
                else
                {
                    throw new InvalidSharedFolderNameException();
                }
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        public ISharedFolder CreateNewSharedFolder(string sName, ISharedFolder objParent)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                if (IsValidFolderName(sName))
                {
                    string sNewSharedFolderNumber = GetNewSharedFolderNumber();
                    // The parent is passed in place of the location and is not checked for null or
                    // for belonging to this location.
                    ISharedFolder objSharedFolder = ServiceManager.Current.EntitiesFactory.SharedFolderFactory.CreateSharedFolder(sNewSharedFolderNumber, sName, objParent);
                    this._objSharedFolderDAO.Post(objSharedFolder);

                    return objSharedFolder;
                }
                else
                {
                    throw new InvalidSharedFolderNameException();
                }
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        public void LoadRootFolders(IList<ISharedFolder> lstFolders)
        {
            // Hidden folders stay in the list, unlike LoadVisibleRootFolders.
            this._objSharedFolderDAO.LoadRootFolders(lstFolders);
        }

        /// <summary>
        /// Folders are loaded in full, then hidden ones are removed from the same list.
        /// </summary>
        public void LoadVisibleRootFolders(IList<ISharedFolder> lstFolders)
        {
            this._objSharedFolderDAO.LoadRootFolders(lstFolders);
            // The filter works on the list just filled, so it has to run after the load.
            this._objSharedFolderDAO.FilterNotVisibleFolders(lstFolders);
        }

        public void LoadSubFolders(IList<ISharedFolder> lstFolders, ISharedFolder objParentFolder)
        {
            this._objSharedFolderDAO.LoadSubFolders(lstFolders, objParentFolder);
        }

        public void Post(ISharedFolder objFolder)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                // No name check is made here, so a folder whose name is 500 characters or longer
                // is still posted.
                this._objSharedFolderDAO.Post(objFolder);
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        /// <summary>
        /// Adding an item already in the folder throws rather than being ignored.
        /// </summary>
        public void AddItem(ISharedFolder objFolder, ILIBRARY_ITEM objItem)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                // Contains is checked first, so a duplicate raises
                // ItemAlreadyAddedToFolderException instead of reaching the DAO.
                if (!this._objSharedFolderDAO.Contains(objFolder, objItem))
                {
                    this._objSharedFolderDAO.AddItem(objFolder, objItem);
                }
                else
                {
                    throw new ItemAlreadyAddedToFolderException();
                }
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        public void RemoveItem(ISharedFolder objFolder, ILIBRARY_ITEM objItem)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                // This mirrors AddItem: removing an item that is not in the folder throws
                // ItemDoesNotExistsInFolderException.
                if (this._objSharedFolderDAO.Contains(objFolder, objItem))
                {
                    this._objSharedFolderDAO.RemoveItem(objFolder, objItem);
                }
                else
                {
                    throw new ItemDoesNotExistsInFolderException();
                }
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        public ISharedSmartSearch CopySearchToFolder(ISharedFolder objFolder, ISmartSearch objSmartSearch)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                string sName = objSmartSearch.Name;
                ISearch objOriginalSearch = objSmartSearch.Search;
                // The search is cloned so the shared copy stays independent of the original smart
                // search.
                ISearch objSearch = objOriginalSearch.Clone();

                // The shared search takes its number from the folder-number method; both return
                // GUID strings of the same form.
                string sNewSharedFolderNumber = GetNewSharedFolderNumber();
                // The factory gets the location, not the target folder; the folder link is made
                // only by the AddItem call below.
                ISharedSmartSearch objSharedSmartSearch = ServiceManager.Current.EntitiesFactory.SharedFolderFactory.CreateSharedSmartSearch(sNewSharedFolderNumber, sName, objSearch, this._objLocation);
                // The search is stored first, then linked to the folder.
                this._objSharedFolderDAO.Post(objSharedSmartSearch);
                this._objSharedFolderDAO.AddItem(objFolder, objSharedSmartSearch);

                return objSharedSmartSearch;
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        /// <summary>
        /// Removal comes first; if adding to the destination fails, the search is left in no
        /// folder.
        /// </summary>
        public void MoveSearch(ISharedSmartSearch objSharedSearch, ISharedFolder objFolderSource, ISharedFolder objFolderDestination)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                // No Contains check comes before these calls, so neither
                // ItemAlreadyAddedToFolderException nor ItemDoesNotExistsInFolderException is
                // raised here.
                this._objSharedFolderDAO.RemoveItem(objFolderSource, objSharedSearch);
                this._objSharedFolderDAO.AddItem(objFolderDestination, objSharedSearch);
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        public void RemoveSearch(ISharedFolder objFolder, ISharedSmartSearch objSharedSearch)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                // The search is deleted only after its last folder reference goes.
                this._objSharedFolderDAO.RemoveItem(objFolder, objSharedSearch);

                List<ISharedFolder> lstReferencingFolders = new List<ISharedFolder>();
                // The referencing folders are loaded after the unlink, so the folder just left is
                // not counted. For example, a search in folders A and B that is removed from A
                // gives a count of 1 and is kept.
                this._objSharedFolderDAO.LoadReferecingFolders(lstReferencingFolders, objSharedSearch);

                int iCount = lstReferencingFolders.Count;
                if (iCount == 0)
                {
                    this._objSharedFolderDAO.Remove(objSharedSearch);
                }
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        /// <summary>
        /// Only root folders may change visibility; this does not check location availability.
        /// </summary>
        public void ChangeFolderVisibility(ISharedFolder objFolder, bool bVisible)
        {
            // A null Parent marks a root folder; a subfolder throws
            // FolderVisibilityAccessDeniedException and its visibility stays unchanged.
            if (objFolder.Parent == null)
            {
                this._objSharedFolderDAO.ChangeFolderVisibility(objFolder, bVisible);
            }
            else
            {
                throw new FolderVisibilityAccessDeniedException();
            }
        }

        public void RemoveFolder(ISharedFolder objFolder)
        {
            if (CanWriteToLocation(this._objLocation))
            {
                List<ILIBRARY_ITEM> lstItems = new List<ILIBRARY_ITEM>();
                List<ISharedFolder> lstFolders = new List<ISharedFolder>();
                List<ISharedSmartSearch> lstSearches = new List<ISharedSmartSearch>();

                // Items are loaded with the product and typical lookups, so both DAOs are needed
                // even just to test whether the folder is empty.
                this._objSharedFolderDAO.LoadItems(objFolder, lstItems, this._objLibraryDAO.GetProduct, this._objTypicalDAO.GetTypical);
                this._objSharedFolderDAO.LoadSearches(objFolder, lstSearches);
                this._objSharedFolderDAO.LoadSubFolders(lstFolders, objFolder);

                // Only empty folders can be removed: no subfolders, items or searches.
                if (lstFolders.Count == 0 && lstItems.Count == 0 && lstSearches.Count == 0)
                {
                    this._objSharedFolderDAO.Remove(objFolder);
                }
                else
                {
                    // A folder that still holds one search, for example one made by
                    // CopySearchToFolder, stays until RemoveSearch unlinks it.
                    throw new FolderNotEmptyException();
                }
            }
            else
            {
                throw new InvalidLocationException();
            }
        }

        public void LoadFolderItems(ISharedFolder objFolder, IList<ILIBRARY_ITEM> lstItems)
        {
            // The same lookups as in RemoveFolder are used; the caller's list is passed to the DAO
            // to fill.
            this._objSharedFolderDAO.LoadItems(objFolder, lstItems, this._objLibraryDAO.GetProduct, this._objTypicalDAO.GetTypical);
        }

        public void LoadFolderSearches(ISharedFolder objFolder, IList<ISharedSmartSearch> lstSearches)
        {
            this._objSharedFolderDAO.LoadSearches(objFolder, lstSearches);
        }

        public ISharedFolder GetSharedFolder(string sNumber)
        {
            // Like the other read methods, this runs without an availability check and returns
            // whatever the DAO finds for the number.
            return _objSharedFolderDAO.GetSharedFolder(sNumber);
        }
        #endregion
    }
}
