/*
 * Persists a location's shared folders as a flat list of folder elements in one XML file, the tree
 * being held by each folder's parent attribute and the contents by child item and search elements.
 * Searches themselves live in a second file with the same layout as smart searches, and a folder
 * holds only a link carrying the search number. Each write looks the folder node up by number,
 * edits it, then calls SaveNode and Commit, so the change is written at once. Reads rebuild
 * entities through the entities factory, resolving a folder's parents recursively and library
 * items through handlers supplied by the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Shared folders of a location, in SharedFolders\folders.xml:
    /// &lt;folders&gt;&lt;folder nb nm parent visible&gt;&lt;item type author lib id/&gt;&lt;search nb/&gt;&lt;/folder&gt;&lt;/folders&gt;;
    /// the shared searches are in SharedFolders\searches.xml, as the smart searches are.
    /// </summary>
    public class XmlDAOSharedFolder : AXMLLocationAwareDAO, ISharedFolderDAO
    {
        const string CONST_S_FOLDER_TAG = "folder";
        const string CONST_S_ITEM_TAG = "item";
        const string CONST_S_SEARCH_TAG = "search";
        const string CONST_S_ATT_NUMBER = "nb";
        const string CONST_S_ATT_NAME = "nm";
        const string CONST_S_ATT_PARENT = "parent";
        const string CONST_S_ATT_VISIBLE = "visible";
        /// <summary>
        /// Attribute names of an item link, in the same positions as the values from
        /// GetIdentifiers: type, author number, library number, item identifier.
        /// </summary>
        static readonly string[] CONST_ARR_ITEM_IDENTIFIER = new string[] { "type", "author", "lib", "id" };

        /// <summary>
        /// Both DBs are created once in the constructor and shared by every method of this
        /// instance.
        /// </summary>
        SingleDepthXmlDB _objFoldersDB;
        SingleDepthXmlDB _objSearchesDB;

        public XmlDAOSharedFolder(ILOCATION objLocation) : base(objLocation)
        {
            string sFolder = Path.Combine(objLocation.Path, "SharedFolders");
            _objFoldersDB = new SingleDepthXmlDB(Path.Combine(sFolder, "folders.xml"), "folders", CONST_S_FOLDER_TAG, CONST_S_ATT_NUMBER);
            // Same element layout as the smart search store, so XmlSearchSerializer writes and
            // reads these shared searches too.
            _objSearchesDB = XmlSearchSerializer.CreateDB(Path.Combine(sFolder, "searches.xml"));
        }

        #region Nodes

        XmlNode GetFolderNode(ISharedFolder objFolder)
        {
            // Null when no folder with this number is stored; AddItem, RemoveItem and
            // ChangeFolderVisibility use the node directly, so the folder must have been posted
            // first.
            return _objFoldersDB.GetNode(objFolder.Number);
        }

        void Save(XmlNode objNode)
        {
            // Commit follows SaveNode so each change reaches the file immediately.
            _objFoldersDB.SaveNode(objNode);
            _objFoldersDB.Commit();
        }

        static string[] GetIdentifiers(ILIBRARY_ITEM objItem)
        {
            // The order must match CONST_ARR_ITEM_IDENTIFIER, since AddItem pairs the two arrays
            // by index.
            return new string[] { objItem.EntityType, objItem.Library.Author.Number, objItem.Library.Number, objItem.Identifier };
        }

        static IEnumerable<XmlNode> GetChildren(XmlNode objNode, string sTag)
        {
            // Child tag names are compared ignoring case.
            return objNode.ChildNodes.OfType<XmlNode>().Where(objChild => sTag.Equals(objChild.Name, StringComparison.InvariantCultureIgnoreCase));
        }

        static XmlNode FindItem(XmlNode objFolderNode, ILIBRARY_ITEM objItem)
        {
            // Both sides are combined by AXmlDB.GetIdentifier, the stored side from the four item
            // attributes, and compared ignoring case.
            string sIdentifier = AXmlDB.GetIdentifier(GetIdentifiers(objItem));
            return GetChildren(objFolderNode, CONST_S_ITEM_TAG).FirstOrDefault(objChild => sIdentifier.Equals(AXmlDB.GetIdentifier(objChild, CONST_ARR_ITEM_IDENTIFIER), StringComparison.InvariantCultureIgnoreCase));
        }

        static XmlNode FindSearch(XmlNode objFolderNode, ISharedSmartSearch objSearch)
        {
            // A search link matches on the search number, ignoring case.
            return GetChildren(objFolderNode, CONST_S_SEARCH_TAG).FirstOrDefault(objChild => objSearch.Number.Equals(AXmlDB.GetStringAttribute(objChild, CONST_S_ATT_NUMBER), StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// The folder a node stands for, built with its parents up to the root.
        /// </summary>
        ISharedFolder DoGetFolder(XmlNode objNode)
        {
            string sNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_NUMBER);
            string sName = AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_NAME);
            string sParent = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_ATT_PARENT, null);
            // A folder whose parent attribute is missing, empty or names no stored folder becomes
            // a root attached to the location; otherwise GetSharedFolder builds the parent through
            // this same method, so a folder two levels down gets its root built first, then the
            // middle folder, then itself.
            ISharedFolder objParent = string.IsNullOrEmpty(sParent) ? null : GetSharedFolder(sParent);
            if (objParent == null)
                return ServiceManager.Current.EntitiesFactory.SharedFolderFactory.CreateSharedFolder(sNumber, sName, _objLocation);
            return ServiceManager.Current.EntitiesFactory.SharedFolderFactory.CreateSharedFolder(sNumber, sName, objParent);
        }

        #endregion

        public void Post(ISharedFolder objFolder)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            if (objNode == null)
            {
                // A folder posted for the first time is made visible; later posts leave the
                // visible attribute as it is.
                objNode = AXmlDB.CreateNewEmptyElement(CONST_S_FOLDER_TAG);
                AXmlDB.SetStringAttribute(objNode, CONST_S_ATT_NUMBER, objFolder.Number);
                AXmlDB.SetBooleanAttribute(objNode, CONST_S_ATT_VISIBLE, true);
            }
            AXmlDB.SetStringAttribute(objNode, CONST_S_ATT_NAME, objFolder.Name);
            // Name and parent are rewritten on every post; a root gets an empty parent, which
            // LoadRootFolders and DoGetFolder both treat as no parent.
            AXmlDB.SetStringAttribute(objNode, CONST_S_ATT_PARENT, objFolder.Parent == null ? "" : objFolder.Parent.Number);
            Save(objNode);
        }

        public void Post(ISharedSmartSearch objSearch)
        {
            // The search is written as a fresh node keyed by its number, with its conditions
            // serialized by XmlSearchSerializer.
            _objSearchesDB.SaveNode(XmlSearchSerializer.WriteSearch(objSearch));
            _objSearchesDB.Commit();
        }

        public void Remove(ISharedFolder objFolder)
        {
            // The folder's node is removed by number, and its item and search links go with it as
            // its children.
            _objFoldersDB.RemoveNode(objFolder.Number);
            _objFoldersDB.Commit();
        }

        public void Remove(ISharedSmartSearch objSearch)
        {
            // Folder links to this search stay in folders.xml; LoadSearches skips links whose
            // search can no longer be found.
            _objSearchesDB.RemoveNode(objSearch.Number);
            _objSearchesDB.Commit();
        }

        public void AddItem(ISharedFolder objFolder, ILIBRARY_ITEM objItem)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            // The new item element is created under the folder node and gets one attribute per
            // identifier.
            XmlNode objItemNode = AXmlDB.CreateNewEmptyElement(CONST_S_ITEM_TAG, objNode);
            string[] arrIdentifiers = GetIdentifiers(objItem);
            for (int i = 0; i < arrIdentifiers.Length; i++)
                AXmlDB.SetStringAttribute(objItemNode, CONST_ARR_ITEM_IDENTIFIER[i], arrIdentifiers[i]);
            Save(objNode);
        }

        public void AddItem(ISharedFolder objFolder, ISharedSmartSearch objSearch)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            // A link is added only when the folder holds none for this search number yet; the
            // folder is saved either way.
            if (FindSearch(objNode, objSearch) == null)
                AXmlDB.SetStringAttribute(AXmlDB.CreateNewEmptyElement(CONST_S_SEARCH_TAG, objNode), CONST_S_ATT_NUMBER, objSearch.Number);
            Save(objNode);
        }

        public void RemoveItem(ISharedFolder objFolder, ILIBRARY_ITEM objItem)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            // Removes the first matching item link, if there is one; the folder is committed even
            // when nothing was removed.
            XmlNode objItemNode = FindItem(objNode, objItem);
            if (objItemNode != null)
                objNode.RemoveChild(objItemNode);
            Save(objNode);
        }

        public void RemoveItem(ISharedFolder objFolder, ISharedSmartSearch objSearch)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            XmlNode objSearchNode = FindSearch(objNode, objSearch);
            if (objSearchNode != null)
                objNode.RemoveChild(objSearchNode);
            Save(objNode);
        }

        public bool Contains(ISharedFolder objFolder, ILIBRARY_ITEM objItem)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            // A folder with no stored node contains nothing.
            return objNode != null && FindItem(objNode, objItem) != null;
        }

        /// <summary>
        /// Products come through evGetProduct and typicals through evGetTypical; items whose
        /// library is no longer installed are left out.
        /// </summary>
        public void LoadItems(ISharedFolder objFolder, IList<ILIBRARY_ITEM> lstItems, GetProductEventHandler evGetProduct, GetTypicalEventHandler evGetTypical)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            // An unknown folder leaves the caller's list unchanged.
            if (objNode == null)
                return;
            ILibraryDAO objLibraryDAO = ServiceManager.Current.DAOFactory.GetLibraryDAO(_objLocation);
            foreach (XmlNode objItemNode in GetChildren(objNode, CONST_S_ITEM_TAG))
            {
                // Indices follow CONST_ARR_ITEM_IDENTIFIER: 0 type, 1 author number, 2 library
                // number, 3 item identifier.
                string[] arrIdentifiers = CONST_ARR_ITEM_IDENTIFIER.Select(sAttribute => AXmlDB.GetStringAttribute(objItemNode, sAttribute)).ToArray();
                IEDITABLE_AUTHOR objAuthor = objLibraryDAO.GetAuthor(arrIdentifiers[1]);
                // An item is skipped when its author or its library cannot be found at this
                // location.
                ILIBRARY objLibrary = objAuthor == null ? null : objLibraryDAO.GetLibrary(arrIdentifiers[2], objAuthor);
                if (objLibrary == null)
                    continue;
                // Only the typical item type, compared ignoring case, goes to evGetTypical; any
                // other type is read as a product. The two handlers take library and identifier in
                // opposite order.
                ILIBRARY_ITEM objItem = LibraryTypicalServices.CONST_S_LIBRARY_ITEM_TYPE.Equals(arrIdentifiers[0], StringComparison.InvariantCultureIgnoreCase)
                    ? (ILIBRARY_ITEM)evGetTypical(objLibrary, arrIdentifiers[3])
                    : evGetProduct(arrIdentifiers[3], objLibrary);
                // A handler may return null, and such items are left out.
                if (objItem != null)
                    lstItems.Add(objItem);
            }
        }

        public void LoadSearches(ISharedFolder objFolder, IList<ISharedSmartSearch> lstSearches)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            if (objNode == null)
                return;
            foreach (XmlNode objSearchLink in GetChildren(objNode, CONST_S_SEARCH_TAG))
            {
                // Each link is resolved in the shared searches file; a link whose search is gone
                // is skipped.
                XmlNode objSearchNode = _objSearchesDB.GetNode(AXmlDB.GetStringAttribute(objSearchLink, CONST_S_ATT_NUMBER));
                if (objSearchNode != null)
                {
                    lstSearches.Add(ServiceManager.Current.EntitiesFactory.SharedFolderFactory.CreateSharedSmartSearch(
                        AXmlDB.GetStringAttribute(objSearchNode, CONST_S_ATT_NUMBER), AXmlDB.GetStringAttribute(objSearchNode, CONST_S_ATT_NAME),
                        XmlSearchSerializer.ReadSearch(objSearchNode, _objLocation), _objLocation));
                }
            }
        }

        public void LoadRootFolders(IList<ISharedFolder> lstFolders)
        {
            // Roots are the folders whose parent attribute is missing or empty.
            foreach (XmlNode objNode in _objFoldersDB.GetAllNodes().Where(objItem => string.IsNullOrEmpty(AXmlDB.GetOptionalStringAttribute(objItem, CONST_S_ATT_PARENT, null))))
                lstFolders.Add(DoGetFolder(objNode));
        }

        public void LoadSubFolders(IList<ISharedFolder> lstFolders, ISharedFolder objParentFolder)
        {
            // Parent numbers are compared ignoring case; objParentFolder.Number is the receiver of
            // Equals, so it must not be null.
            foreach (XmlNode objNode in _objFoldersDB.GetAllNodes().Where(objItem => objParentFolder.Number.Equals(AXmlDB.GetOptionalStringAttribute(objItem, CONST_S_ATT_PARENT, null), StringComparison.InvariantCultureIgnoreCase)))
                lstFolders.Add(DoGetFolder(objNode));
        }

        public void LoadReferecingFolders(IList<ISharedFolder> lstFolders, ISharedSmartSearch objSearch)
        {
            // Every folder holding a link to the search is added, each built with its parents.
            foreach (XmlNode objNode in _objFoldersDB.GetAllNodes().Where(objItem => FindSearch(objItem, objSearch) != null))
                lstFolders.Add(DoGetFolder(objNode));
        }

        public void FilterNotVisibleFolders(IList<ISharedFolder> lstFolders)
        {
            // Iterates over a copy so folders can be removed from the caller's list inside the
            // loop; folders with no stored node or no visible attribute count as visible and stay.
            foreach (ISharedFolder objFolder in lstFolders.ToList())
            {
                XmlNode objNode = GetFolderNode(objFolder);
                if (objNode != null && !AXmlDB.GetOptionalBooleanAttribute(objNode, CONST_S_ATT_VISIBLE, true))
                    lstFolders.Remove(objFolder);
            }
        }

        public void ChangeFolderVisibility(ISharedFolder objFolder, bool bVisible)
        {
            XmlNode objNode = GetFolderNode(objFolder);
            // Only the visible attribute changes before the save.
            AXmlDB.SetBooleanAttribute(objNode, CONST_S_ATT_VISIBLE, bVisible);
            Save(objNode);
        }

        public ISharedFolder GetSharedFolder(string sNumber)
        {
            // Null for an unknown number; otherwise the folder comes back with its whole parent
            // chain.
            XmlNode objNode = _objFoldersDB.GetNode(sNumber);
            return objNode == null ? null : DoGetFolder(objNode);
        }

        /// <summary>
        /// The caching switches are empty here.
        /// </summary>
        public override void DisableCaching() { }
        public override void EnableCaching() { }
    }
}
