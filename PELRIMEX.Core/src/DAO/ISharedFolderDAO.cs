/*
 * Manages shared folders as a tree of root folders and sub folders that hold library items and
 * shared smart searches. Post and Remove act on a folder or search itself, while AddItem and
 * RemoveItem act on its membership in a folder.
 */
using System.Collections.Generic;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;

namespace PELRIMEX.Core.DAO
{
    /// <summary>
    /// Shared folders of a location, the library items and shared searches they hold.
    /// </summary>
    public interface ISharedFolderDAO
    {
        void Post(ISharedFolder objFolder);
        void Post(ISharedSmartSearch objSearch);
        void Remove(ISharedFolder objFolder);
        void Remove(ISharedSmartSearch objSearch);
        void AddItem(ISharedFolder objFolder, ILIBRARY_ITEM objItem);
        void AddItem(ISharedFolder objFolder, ISharedSmartSearch objSearch);
        void RemoveItem(ISharedFolder objFolder, ILIBRARY_ITEM objItem);
        void RemoveItem(ISharedFolder objFolder, ISharedSmartSearch objSearch);
        bool Contains(ISharedFolder objFolder, ILIBRARY_ITEM objItem);
        /// <summary>
        /// Also needs the GetProductEventHandler and GetTypicalEventHandler delegates from the
        /// caller.
        /// </summary>
        void LoadItems(ISharedFolder objFolder, IList<ILIBRARY_ITEM> lstItems, GetProductEventHandler evGetProduct, GetTypicalEventHandler evGetTypical);
        void LoadSearches(ISharedFolder objFolder, IList<ISharedSmartSearch> lstSearches);
        void LoadRootFolders(IList<ISharedFolder> lstFolders);
        void LoadSubFolders(IList<ISharedFolder> lstFolders, ISharedFolder objParentFolder);
        /// <summary>
        /// Works in the other direction: it finds the folders that reference a given search.
        /// </summary>
        void LoadReferecingFolders(IList<ISharedFolder> lstFolders, ISharedSmartSearch objSearch);
        /// <summary>
        /// Changes the caller's list in place and returns nothing.
        /// </summary>
        void FilterNotVisibleFolders(IList<ISharedFolder> lstFolders);
        void ChangeFolderVisibility(ISharedFolder objFolder, bool bVisible);
        ISharedFolder GetSharedFolder(string sNumber);
    }
}
