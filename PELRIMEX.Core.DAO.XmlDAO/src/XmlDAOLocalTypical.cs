/*
 * Stores local typicals, which are saved projects with optional preview images, in a directory and
 * groups them through an XML index. The index file index.typ.xml holds group elements, and each
 * group holds typical link elements that carry only a number. A typical's data lives beside the
 * index as a "{number}.typ.pelrimex" project, saved and loaded through the project manager, plus
 * an optional "{number}.typ.img" preview. Exported inbox packages use the same layout with an
 * extra package.typ.xml descriptor, and package operations open a fresh index for the package path
 * on every call. Loaded typicals and product lookups are cached in three dictionaries that Refresh
 * clears, and index reads and writes made through the helper methods take one static lock.
 */
namespace PELRIMEX.Core.DAO.XmlDAO
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using PELRIMEX.Core.Entities;
    using PELRIMEX.Core.Services;
    using PELRIMEX.Core.Utils.IOLongPaths;
    using PELRIMEX.Requirements;

    /// <summary>
    /// Public operations work on the main directory given to the constructor, except the overloads
    /// that take an inbox package, which open that package's own index and files.
    /// </summary>
    public class XmlDAOLocalTypical : ILocalTypicalDAO, R0002, R0003, R0027, R0001, R0005, R0006, R0010, R0011, R0013
    {
        #region Constants

        /// <summary>
        /// The typical number fills the placeholder; filled with "*" the format becomes a directory
        /// search pattern for all project files.
        /// </summary>
        const string CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT = "{0}.typ.pelrimex";
        /// <summary>
        /// The preview image is stored next to the project file under the same typical number.
        /// </summary>
        const string CONST_S_TYPICALS_PREVIEW_FILENAME_FORMAT = "{0}.typ.img";

        const string CONST_S_TYPICAL_INDEX_DOCUMENT = "index.typ.xml";
        
        const string CONST_S_TYPICAL_TAG = "typical";
        const string CONST_S_TYPICAL_GROUP_TAG = "group";
        /// <summary>
        /// This is the root element of the index: group elements sit directly under it and typical
        /// link elements under each group.
        /// </summary>
        const string CONST_S_TYPICALS_GROUPS_TAG = "typicals";
        const string CONST_S_TYPICAL_PACKAGE_TAG = "typicalpack";

        const string CONST_S_ATTRIBUTE_NUMBER = "number";
        const string CONST_S_ATTRIBUTE_NAME = "name";
        const string CONST_S_ATTRIBUTE_COMPUTER = "computer";
        const string CONST_S_ATTRIBUTE_AUTHOR = "author";
        const string CONST_S_ATTRIBUTE_VERSION = "version";
        /// <summary>
        /// This value is written as the version attribute of every package descriptor.
        /// </summary>
        const string CONST_S_ATTRIBUTE_VERSION_VALUE_V1 = "1.0";

        /// <summary>
        /// LoadInboxPackages recognizes a package directory by the presence of this file.
        /// </summary>
        const string CONST_S_PACKAGE_INFO_DOCUMENT = "package.typ.xml";

        #endregion

        #region Fields
        /// <summary>
        /// Because the lock is static, index access is serialized across all instances and across
        /// the package indexes opened per call, not only within one object.
        /// </summary>
        readonly static object _objXmlFileLock = new Object();

        string _sTypicalDirectoryPath;
        IProjectManager _objProjectManager;
        
        /// <summary>
        /// This is the index of the main directory; package indexes are separate instances created
        /// per call.
        /// </summary>
        SingleMultiLevelXmlDB _objDB;

        /// <summary>
        /// Both tag types identify elements by their number attribute, so group numbers and typical
        /// numbers are the keys used for node lookup and removal.
        /// </summary>
        XmlTagType _objGroupTag;
        XmlTagType _objTypicalsTag;

        /// <summary>
        /// Keys come from GetKey(path, number), so the same typical number in the main directory
        /// and in a package is cached as two distinct instances.
        /// </summary>
        Dictionary<string, ALocalTypical> _mapTypicalByFilepath;
        /// <summary>
        /// Holds the results of LoadTypicalsByProduct per product key; only non-empty results are
        /// stored.
        /// </summary>
        Dictionary<string, List<ITypical>> _mapAllTypicalsByPartNumber;
        /// <summary>
        /// Holds the results of LoadTypicalsByMainProduct per product key; only non-empty results
        /// are stored.
        /// </summary>
        Dictionary<string, List<ITypical>> _mapTypicalsByMainPartNumber;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the typical directory if needed, opens its index, and starts with empty caches.
        /// </summary>
        public XmlDAOLocalTypical(string sTypicalDirectoryPath, IProjectManager objProjectManager)
        {
            _sTypicalDirectoryPath = sTypicalDirectoryPath;
            _objProjectManager = objProjectManager;

            _objGroupTag = new XmlTagType(CONST_S_TYPICAL_GROUP_TAG, CONST_S_ATTRIBUTE_NUMBER);
            _objTypicalsTag = new XmlTagType(CONST_S_TYPICAL_TAG, CONST_S_ATTRIBUTE_NUMBER);

            // The directory must exist before the index file inside it is opened.
            if (!Directory.Exists(_sTypicalDirectoryPath)) Directory.CreateDirectory(_sTypicalDirectoryPath);

            // Index levels are given from outer to inner: group elements first, then the typical
            // link elements nested under them.
            _objDB = new SingleMultiLevelXmlDB(Path.Combine(_sTypicalDirectoryPath, CONST_S_TYPICAL_INDEX_DOCUMENT),
                                               CONST_S_TYPICALS_GROUPS_TAG,
                                               new XmlTagType[] { _objGroupTag, _objTypicalsTag });

            InitializeDictionaries();
        }

        void InitializeDictionaries()
        {
            // All caches compare keys case-insensitively, so "T42" and "t42" share one entry.
            // Replacing the dictionaries with new instances is how Refresh drops cached data.
            _mapTypicalByFilepath = new Dictionary<string, ALocalTypical>(StringComparer.InvariantCultureIgnoreCase);
            _mapAllTypicalsByPartNumber = new Dictionary<string, List<ITypical>>(StringComparer.InvariantCultureIgnoreCase);
            _mapTypicalsByMainPartNumber = new Dictionary<string, List<ITypical>>(StringComparer.InvariantCultureIgnoreCase);
        }

        #endregion

        #region Private methods

        #region Database 

        XmlNode GetNode(XmlTagType objTag, string sIdentifier, IXmlDB objDB)
        {
            return GetNode(objTag, sIdentifier, objDB, true);
        }

        /// <summary>
        /// bUseCache is passed through to the database; false asks it to bypass its own cache.
        /// </summary>
        XmlNode GetNode(XmlTagType objTag, string sIdentifier, IXmlDB objDB, bool bUseCache)
        {
            lock (_objXmlFileLock)
                return objDB.GetNode(objTag, sIdentifier, bUseCache);
        }

        /// <summary>
        /// The node is checked first, so a missing identifier causes neither a removal nor a
        /// commit. The check, removal and commit run under the lock as one step.
        /// </summary>
        void RemoveNode(XmlTagType objTag, string sIdentifier, IXmlDB objDB)
        {
            lock (_objXmlFileLock)
            {
                if (objDB.GetNode(objTag, sIdentifier) != null)
                {
                    objDB.RemoveNode(objTag, sIdentifier);
                    objDB.Commit();
                }
            }
        }

        /// <summary>
        /// Every save is committed at once, so each call writes the index.
        /// </summary>
        void SaveNode(XmlNode objNode, IXmlDB objDB)
        {
            lock (_objXmlFileLock)
            {
                objDB.SaveNode(objNode);
                objDB.Commit();
            }
        }
        #endregion

        #region Group management

        /// <summary>
        /// Link numbers are compared case-insensitively against every child of the group node.
        /// </summary>
        bool IsAlreadyLinked(XmlNode objGroupNode, ALocalTypical objTypical)
        {
            foreach (XmlNode objLinkNode in objGroupNode.ChildNodes)
            {
                String sTypicalNumber = ReadTypicalNumber(objLinkNode);
                if (objTypical.Number.Equals(sTypicalNumber, StringComparison.InvariantCultureIgnoreCase)) return true;
            }

            return false;
        }

        /// <summary>
        /// Appends a new typical link under the group node without checking for an existing one, so
        /// callers that must avoid duplicates call IsAlreadyLinked first.
        /// </summary>
        void AddTypicalLink(ALocalTypical objTypical, XmlNode objGroupNode)
        {
            XmlNode objLinkNode = AXmlDB.CreateNewEmptyElement(_objTypicalsTag.TagName, objGroupNode);
            AXmlDB.SetStringAttribute(objLinkNode, CONST_S_ATTRIBUTE_NUMBER, objTypical.Number);
        }

        void RemoveTypicalLink(XmlNode objGroupNode, ALocalTypical objTypical)
        {
            foreach (XmlNode objLinkNode in objGroupNode.ChildNodes)
            {
                String sTypicalNumber = ReadTypicalNumber(objLinkNode);
                if (objTypical.Number.Equals(sTypicalNumber, StringComparison.InvariantCultureIgnoreCase))
                {
                    // Only the first matching link is removed; the break also ends the enumeration
                    // right after the child list is changed.
                    objGroupNode.RemoveChild(objLinkNode);

                    break;
                }
            }
        }

        String ReadGroupNumber(XmlNode objNode)
        {
            return AXmlDB.GetStringAttribute(objNode, CONST_S_ATTRIBUTE_NUMBER);
        }

        String ReadGroupName(XmlNode objNode)
        {
            return AXmlDB.GetStringAttribute(objNode, CONST_S_ATTRIBUTE_NAME);
        }

        XmlNode ReadGroupNode(String sNumber, IXmlDB objDB)
        {
            return ReadGroupNode(sNumber, objDB, true);
        }
        
        XmlNode ReadGroupNode(String sNumber, IXmlDB objDB, Boolean bUseCache)
        {
            return GetNode(_objGroupTag, sNumber, objDB, bUseCache);
        }

        IList<XmlNode> GetGroupNodeList(IXmlDB objDB)
        {
            return objDB.GetAllNodes();
        }

        /// <summary>
        /// Returns the stored group node when one exists, otherwise a new unsaved element. In both
        /// cases number and name are set from the group, and the caller must save the node.
        /// </summary>
        XmlNode GetOrCreateGroupNode(ALocalTypicalGroup objGroup, IXmlDB objDB, Boolean bRemoveAllChildren)
        {
            XmlNode objGroupNode = GetNode(_objGroupTag, objGroup.Number, objDB);
            if (objGroupNode == null)
                objGroupNode = DoCreateNewGroupNode(objGroup);
            else
            {
                // XmlNode.RemoveAll drops attributes as well as children, which is why number and
                // name are written again right after.
                if (bRemoveAllChildren) objGroupNode.RemoveAll();

                AXmlDB.SetStringAttribute(objGroupNode, CONST_S_ATTRIBUTE_NUMBER, objGroup.Number);
                AXmlDB.SetStringAttribute(objGroupNode, CONST_S_ATTRIBUTE_NAME, objGroup.Name);
            }

            return objGroupNode;
        }

        XmlNode DoCreateNewGroupNode(ALocalTypicalGroup objGroup)
        {
            XmlNode objGroupNode = AXmlDB.CreateNewEmptyElement(_objGroupTag.TagName);

            AXmlDB.SetStringAttribute(objGroupNode, CONST_S_ATTRIBUTE_NUMBER, objGroup.Number);
            AXmlDB.SetStringAttribute(objGroupNode, CONST_S_ATTRIBUTE_NAME, objGroup.Name);

            return objGroupNode;
        }

        /// <summary>
        /// Appends one group instance per group node, in the order the database returns them; items
        /// already in the list are kept.
        /// </summary>
        void DoLoadGroups(IList<ALocalTypicalGroup> lstGroups, IXmlDB objDB)
        {
            IList<XmlNode> objGroupNodeList = GetGroupNodeList(objDB);
            foreach (XmlNode objGroupNode in objGroupNodeList)
            {
                ALocalTypicalGroup objGroup = DoGetGroup(objGroupNode);
                lstGroups.Add(objGroup);
            }
        }

        /// <summary>
        /// Builds a group with only its number and name; its typicals are loaded separately through
        /// LoadTypicals.
        /// </summary>
        ALocalTypicalGroup DoGetGroup(XmlNode objGroupNode)
        {
            String sNumber = ReadGroupNumber(objGroupNode);
            String sName = ReadGroupName(objGroupNode);

            ALocalTypicalGroup objGroup = ServiceManager.Current.EntitiesFactory.LocalTypicalFactory.CreateGroupInstance(sNumber, sName);

            return objGroup;
        }
        #endregion

        #region Typical management

        String ReadTypicalNumber(XmlNode objLinkNode)
        {
            return AXmlDB.GetStringAttribute(objLinkNode, CONST_S_ATTRIBUTE_NUMBER);
        }

        /// <summary>
        /// The preview counts as changed when no file exists or when the file's byte length differs
        /// from the stream's; contents of equal length are not compared. Only Length is read, so
        /// the stream position stays where it was for the later copy.
        /// </summary>
        Boolean HasChanged(ITypical objTypical, Stream objStream, String sBasePath)
        {
            String sPathToTypicalThumbnail = Path.Combine(sBasePath, String.Format(CONST_S_TYPICALS_PREVIEW_FILENAME_FORMAT, objTypical.Number));
            if (!File.Exists(sPathToTypicalThumbnail)) return true;

            using (FileStream objFileStream = File.OpenRead(sPathToTypicalThumbnail))
            {
                if (objFileStream.Length != objStream.Length) return true;
            }

            return false;
        }

        /// <summary>
        /// The project is written on every call, while the preview is written only when the
        /// thumbnail yields a stream and HasChanged reports a difference. A thumbnail without an
        /// image file leaves any existing preview at the target untouched.
        /// </summary>
        void SaveTypicalInfo(ALocalTypical objTypical, String sTargetPath)
        {
            SaveProject(objTypical, sTargetPath);

            using (Stream objFileStream = objTypical.Thumbnail.GetNewImageStreamInstance())
            {
                if (objFileStream != null && HasChanged(objTypical, objFileStream, sTargetPath))
                    SaveTypicalThumbnail(objTypical, objFileStream, sTargetPath);
            }
        }

        void SaveTypicalThumbnail(ITypical objTypical, Stream objStream, String sBasePath)
        {
            String sPathToTypicalThumbnail = Path.Combine(sBasePath, String.Format(CONST_S_TYPICALS_PREVIEW_FILENAME_FORMAT, objTypical.Number));
            // File.OpenWrite does not truncate, so deleting the file first keeps a shorter new
            // image from leaving bytes of the old one at its end.
            if (File.Exists(sPathToTypicalThumbnail)) File.Delete(sPathToTypicalThumbnail);

            using (FileStream objFileStream = File.OpenWrite(sPathToTypicalThumbnail))
            {
                // Copies from the stream's current position in 2048-byte chunks until Read returns
                // 0; for example, a 5000-byte image is written as 2048, 2048 and 904 bytes.
                Byte[] bytes = new Byte[2048];
                int iBytesRead = objStream.Read(bytes, 0, 2048);
                while (iBytesRead > 0)
                {
                    objFileStream.Write(bytes, 0, iBytesRead);
                    iBytesRead = objStream.Read(bytes, 0, 2048);
                }
                objFileStream.Flush();
            }
        }

        /// <summary>
        /// Writes the typical's project, with its number, name and description, to
        /// "{number}.typ.pelrimex" in the given directory through the project manager.
        /// </summary>
        void SaveProject(ALocalTypical objTypical, String sBasePath)
        {
            String sPathToTypicalProject = Path.Combine(sBasePath, String.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, objTypical.Number));
            _objProjectManager.SaveProject(objTypical.Project, sPathToTypicalProject, objTypical.Number, objTypical.Name, objTypical.Description);
        }

        /// <summary>
        /// The thumbnail only records the path and checks and reads the file later, so a missing
        /// preview yields a thumbnail whose IsValid is false.
        /// </summary>
        IThumbnail ReadTypicalThumbnail(String sTypicalNumber, String sBasePath)
        {
            String sPathToTypicalThumbnail = Path.Combine(sBasePath, String.Format(CONST_S_TYPICALS_PREVIEW_FILENAME_FORMAT, sTypicalNumber));

            return new LocalThumbnail(sPathToTypicalThumbnail);
        }

        /// <summary>
        /// Returns whatever the project manager yields for the project file; callers treat null as
        /// meaning no such typical exists.
        /// </summary>
        IProject ReadTypicalProject(String sTypicalNumber, String sBasePath)
        {
            String sPathToTypicalProject = Path.Combine(sBasePath, String.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, sTypicalNumber));
            return _objProjectManager.GetProject(sPathToTypicalProject);
        }

        void RemoveProject(ALocalTypical objTypical, String sBasePath)
        {
            String sPathToTypicalProject = Path.Combine(sBasePath, String.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, objTypical.Number));
            if (File.Exists(sPathToTypicalProject)) File.Delete(sPathToTypicalProject);
        }

        void RemoveTypicalThumbnail(ITypical objTypical, String sBasePath)
        {
            String sPathToTypicalThumbnail = Path.Combine(sBasePath, String.Format(CONST_S_TYPICALS_PREVIEW_FILENAME_FORMAT, objTypical.Number));
            if (File.Exists(sPathToTypicalThumbnail)) File.Delete(sPathToTypicalThumbnail);
        }

        /// <summary>
        /// Removes the typical's index node, its project file and its preview, then its group
        /// links. With no group set, every group is scanned and each one that links the typical is
        /// updated and committed. Otherwise only its own group node is changed, and only if that
        /// node still exists.
        /// </summary>
        void DoRemoveTypical(ALocalTypical objTypical, String sPath, SingleMultiLevelXmlDB objDB)
        {
            RemoveNode(_objTypicalsTag, objTypical.Number, objDB);
            RemoveProject(objTypical, sPath);
            RemoveTypicalThumbnail(objTypical, sPath);

            if (objTypical.Group == null)
            {
                foreach (XmlNode objNode in GetGroupNodeList(objDB))
                {
                    if (IsAlreadyLinked(objNode, objTypical))
                    {
                        RemoveTypicalLink(objNode, objTypical);
                        SaveNode(objNode, objDB);
                    }
                }
                return;
            }
            XmlNode objGroupNode = ReadGroupNode(objTypical.Group.Number, objDB);
            if (objGroupNode != null)
            {
                RemoveTypicalLink(objGroupNode, objTypical);
                SaveNode(objGroupNode, objDB);
            }
        }

        void DoLoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, IXmlDB objDB, String sPath)
        {
            DoLoadTypicals(objGroup, lstTypicals, objDB, sPath, true);
        }

        /// <summary>
        /// Builds a typical for each link under the group node and skips links whose project cannot
        /// be loaded; a missing group node leaves the list unchanged.
        /// </summary>
        void DoLoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, IXmlDB objDB, String sPath, Boolean bUseCache)
        {
            XmlNode objGroupNode = ReadGroupNode(objGroup.Number, objDB, bUseCache);
            if (objGroupNode == null) return;

            foreach (XmlNode objLinkNode in objGroupNode.ChildNodes)
            {
                String sTypicalNumber = ReadTypicalNumber(objLinkNode);
                ALocalTypical objTypical = DoGetTypical(objGroup, sPath, sTypicalNumber);
                if (objTypical != null)
                    lstTypicals.Add(objTypical);
            }
        }

        /// <summary>
        /// A cached instance for this path and number is returned as is, even if it was created
        /// with another group. Otherwise the project is read; if it is null, null is returned and
        /// nothing is cached, so the next call reads it again. Name and description come from the
        /// project, not from the index.
        /// </summary>
        ALocalTypical DoGetTypical(ALocalTypicalGroup objGroup, String sPath, String sTypicalNumber)
        {
            String sKey = GetKey(sPath, sTypicalNumber);
            if (_mapTypicalByFilepath.ContainsKey(sKey)) return _mapTypicalByFilepath[sKey];

            IProject objProject = ReadTypicalProject(sTypicalNumber, sPath);
            if (objProject == null) return null;

            IThumbnail objThumbnail = ReadTypicalThumbnail(sTypicalNumber, sPath);

            ALocalTypical objTypical = ServiceManager.Current.EntitiesFactory.LocalTypicalFactory.CreateTypicalInstance(objGroup, sTypicalNumber, objProject.Name, objProject.Description,
                                                                                                   objProject, objThumbnail);
            _mapTypicalByFilepath[sKey] = objTypical;

            return objTypical;
        }
        #endregion

        #region Package management

        /// <summary>
        /// The package number is the name of the directory holding the descriptor, not the
        /// descriptor's number attribute. Author and computer stay null when no typicalpack element
        /// is found.
        /// </summary>
        ATypicalInboxPackage ReadPackageInfo(String sPackageInfoPath)
        {
            String sPath = Path.GetDirectoryName(sPackageInfoPath);

            DirectoryInfo objDirInfo = new DirectoryInfo(sPath);
            String sNumber = objDirInfo.Name;

            String sAuthor = null;
            String sComputer = null;

            XmlReaderSettings objSettings = new XmlReaderSettings();
            objSettings.IgnoreComments = true;
            objSettings.IgnoreWhitespace = true;

            XmlReader objReader = XmlReader.Create(sPackageInfoPath, objSettings);
            // ReadToFollowing moves to the first typicalpack element anywhere in the file.
            if (objReader.ReadToFollowing(CONST_S_TYPICAL_PACKAGE_TAG))
            {
                sAuthor = objReader.GetAttribute(CONST_S_ATTRIBUTE_AUTHOR);
                sComputer = objReader.GetAttribute(CONST_S_ATTRIBUTE_COMPUTER);
            }
            objReader.Close();

            return ServiceManager.Current.EntitiesFactory.LocalTypicalFactory.CreateInboxPackage(sNumber, sPath, sComputer, sAuthor);
        }

        /// <summary>
        /// A null author or computer is written as an empty attribute, so reading the package back
        /// gives empty strings instead of nulls.
        /// </summary>
        void WritePackageInfo(String sPackageInfoPath, ATypicalInboxPackage objPackage)
        {
            XmlWriterSettings objSettings = new XmlWriterSettings();
            objSettings.Indent = true;

            XmlWriter objWriter = XmlWriter.Create(sPackageInfoPath, objSettings);
            objWriter.WriteStartDocument();
            objWriter.WriteStartElement(CONST_S_TYPICAL_PACKAGE_TAG);
            objWriter.WriteAttributeString(CONST_S_ATTRIBUTE_NUMBER, objPackage.Number);
            objWriter.WriteAttributeString(CONST_S_ATTRIBUTE_AUTHOR, objPackage.Author == null ? String.Empty : objPackage.Author);
            objWriter.WriteAttributeString(CONST_S_ATTRIBUTE_COMPUTER, objPackage.Computer == null ? String.Empty : objPackage.Computer);
            objWriter.WriteAttributeString(CONST_S_ATTRIBUTE_VERSION, CONST_S_ATTRIBUTE_VERSION_VALUE_V1);
            objWriter.WriteEndElement();
            objWriter.WriteEndDocument();
            objWriter.Close();
        }
        #endregion

        #region Tools
        /// <summary>
        /// Joins part number and library number with "_": part "A1" in library "L2" gives "A1_L2",
        /// and a product with no library gives "A1_".
        /// </summary>
        String GetKey(IPRODUCT objProduct)
        {
            return String.Format("{0}_{1}", objProduct.PartNumber, objProduct.Library == null ? null : objProduct.Library.Number);
        }

        /// <summary>
        /// For path "C:\Typ" and number "T42" the key is "C:\Typ_T42".
        /// </summary>
        String GetKey(String sPath, String sTypicalNumber)
        {
            return String.Format("{0}_{1}", sPath, sTypicalNumber);
        }
        #endregion

        #endregion

        #region Public methods

        #region ILocalTypicalDAO Members

        /// <summary>
        /// Rebuilds the group node from scratch: existing links are cleared and one link is added
        /// per typical enumerated from the group, so the stored links match the group's membership.
        /// The typicals' own files are not written here.
        /// </summary>
        public void SaveGroup(ALocalTypicalGroup objGroup)
        {
            XmlNode objGroupNode = GetOrCreateGroupNode(objGroup, _objDB, true);

            foreach (ALocalTypical objTypical in objGroup)
                AddTypicalLink(objTypical, objGroupNode);
            
            // The node is saved directly on _objDB rather than through SaveNode, with the same
            // lock and commit.
            lock (_objXmlFileLock)
            {
                _objDB.SaveNode(objGroupNode);
                _objDB.Commit();
            }
        }

        public void SaveTypical(ALocalTypical objTypical)
        {
            SaveTypicalInfo(objTypical, _sTypicalDirectoryPath);
        }

        public void RemoveTypical(ALocalTypical objTypical)
        {
            DoRemoveTypical(objTypical, _sTypicalDirectoryPath, _objDB);
        }

        /// <summary>
        /// Opens the package's index and removes the typical from that index and from the package
        /// directory's files.
        /// </summary>
        public void RemoveTypical(ALocalTypical objTypical, ATypicalInboxPackage objPackage)
        {
            SingleMultiLevelXmlDB objDB = new SingleMultiLevelXmlDB(Path.Combine(objPackage.Path, CONST_S_TYPICAL_INDEX_DOCUMENT),
                                                                    CONST_S_TYPICALS_GROUPS_TAG,
                                                                    new XmlTagType[] { _objGroupTag, _objTypicalsTag });
            DoRemoveTypical(objTypical, objPackage.Path, objDB);
        }

        /// <summary>
        /// Removes only the group node; the project and preview files of its typicals are left in
        /// place.
        /// </summary>
        public void RemoveGroup(ALocalTypicalGroup objGroup)
        {
            RemoveNode(_objGroupTag, objGroup.Number, _objDB);
        }

        public void RemoveGroup(ALocalTypicalGroup objGroup, ATypicalInboxPackage objPackage)
        {
            SingleMultiLevelXmlDB objDB = new SingleMultiLevelXmlDB(Path.Combine(objPackage.Path, CONST_S_TYPICAL_INDEX_DOCUMENT),
                                                                    CONST_S_TYPICALS_GROUPS_TAG,
                                                                    new XmlTagType[] { _objGroupTag, _objTypicalsTag });
            RemoveNode(_objGroupTag, objGroup.Number, objDB);
        }

        /// <summary>
        /// Group names are matched case-insensitively, and sSearchedName must not be null.
        /// </summary>
        public bool HasTypicalGroup(string sSearchedName)
        {
            IList<XmlNode> objGroupNodeList = GetGroupNodeList(_objDB);
            foreach (XmlNode objGroupNode in objGroupNodeList)
            {
                String sTypicalGroupName = ReadGroupName(objGroupNode);
                if (sSearchedName.Equals(sTypicalGroupName, StringComparison.InvariantCultureIgnoreCase)) return true;
            }

            return false;
        }

        /// <summary>
        /// Matches by project name rather than by number. Each linked typical's project is loaded
        /// from the main directory until the first match is found.
        /// </summary>
        public bool HasTypical(string sSearchedName)
        {
            IList<XmlNode> objGroupNodeList = GetGroupNodeList(_objDB);
            foreach (XmlNode objGroupNode in objGroupNodeList)
            {
                foreach (XmlNode objLinkNode in objGroupNode.ChildNodes)
                {
                    String sTypicalNumber = ReadTypicalNumber(objLinkNode);
                    IProject objTypicalProject = ReadTypicalProject(sTypicalNumber, _sTypicalDirectoryPath);

                    if (objTypicalProject != null && sSearchedName.Equals(objTypicalProject.Name, StringComparison.InvariantCultureIgnoreCase)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For each typical, its group node in the package index is found or created without
        /// clearing other links, the link is added once and the node is committed. The project and
        /// preview are then copied into the package directory. The package descriptor is written
        /// last, replacing any existing one.
        /// </summary>
        public void ExportTypical(IList<ALocalTypical> lstTypicals, ATypicalInboxPackage objPackage)
        {
            if (!File.Exists(objPackage.Path)) Directory.CreateDirectory(objPackage.Path);

            SingleMultiLevelXmlDB objDB = new SingleMultiLevelXmlDB(Path.Combine(objPackage.Path, CONST_S_TYPICAL_INDEX_DOCUMENT),
                                                                    CONST_S_TYPICALS_GROUPS_TAG,
                                                                    new XmlTagType[] { _objGroupTag, _objTypicalsTag });
            foreach (ALocalTypical objTypical in lstTypicals)
            {
                ALocalTypicalGroup objGroup = objTypical.Group;
                XmlNode objGroupNode = GetOrCreateGroupNode(objGroup, objDB, false);

                if (!IsAlreadyLinked(objGroupNode, objTypical))
                    AddTypicalLink(objTypical, objGroupNode);

                SaveNode(objGroupNode, objDB);
                SaveTypicalInfo(objTypical, objPackage.Path);
            }

            String sPackageInfoPath = Path.Combine(objPackage.Path, CONST_S_PACKAGE_INFO_DOCUMENT);
            if (File.Exists(sPackageInfoPath)) File.Delete(sPackageInfoPath);
            WritePackageInfo(sPackageInfoPath, objPackage);
        }
        
        /// <summary>
        /// Searches the source directory and all of its subdirectories for descriptor files and
        /// appends one package per file found; a missing source directory leaves the list
        /// unchanged.
        /// </summary>
        public void LoadInboxPackages(IList<ATypicalInboxPackage> lstPackages, String sSourcePath)
        {
            if (Directory.Exists(sSourcePath))
            {
                String[] arrPackageInfoPaths = Directory.GetFiles(sSourcePath, CONST_S_PACKAGE_INFO_DOCUMENT, SearchOption.AllDirectories);
                foreach (String sPackageInfoPath in arrPackageInfoPaths)
                {
                    ATypicalInboxPackage objPackage = ReadPackageInfo(sPackageInfoPath);

                    if (sPackageInfoPath != null)
                        lstPackages.Add(objPackage);
                }
            }
        }
        
        public void LoadTypicalGroups(IList<ALocalTypicalGroup> lstGroups)
        {
            DoLoadGroups(lstGroups, _objDB);           
        }

        public void LoadTypicalGroups(List<ALocalTypicalGroup> lstGroups, ATypicalInboxPackage objPackage)
        {
            SingleMultiLevelXmlDB objDB = new SingleMultiLevelXmlDB(Path.Combine(objPackage.Path, CONST_S_TYPICAL_INDEX_DOCUMENT),
                                                                    CONST_S_TYPICALS_GROUPS_TAG,
                                                                    new XmlTagType[] { _objGroupTag, _objTypicalsTag });

            DoLoadGroups(lstGroups, objDB);
        }

        public void LoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals)
        {
            LoadTypicals(objGroup, lstTypicals, true);
        }

        /// <summary>
        /// Passing false makes the group lookup bypass the database cache, but typicals already in
        /// _mapTypicalByFilepath are still returned from there.
        /// </summary>
        public void LoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, Boolean bUseCache)
        {
            DoLoadTypicals(objGroup, lstTypicals, _objDB, _sTypicalDirectoryPath, bUseCache);
        }
        
        /// <summary>
        /// Reads the package's own index with the database cache enabled; the typicals found are
        /// cached under the package path.
        /// </summary>
        public void LoadTypicals(ALocalTypicalGroup objGroup, IList<ALocalTypical> lstTypicals, ATypicalInboxPackage objPackage)
        {
            SingleMultiLevelXmlDB objDB = new SingleMultiLevelXmlDB(Path.Combine(objPackage.Path, CONST_S_TYPICAL_INDEX_DOCUMENT),
                                                                    CONST_S_TYPICALS_GROUPS_TAG,
                                                                    new XmlTagType[] { _objGroupTag, _objTypicalsTag });
            DoLoadTypicals(objGroup, lstTypicals, objDB, objPackage.Path);
        }

        /// <summary>
        /// Lists typicals whose project names the product as its main part, matching part number
        /// and library number case-insensitively. On a cache miss, every project file in the main
        /// directory is loaded.
        /// </summary>
        public void LoadTypicalsByMainProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct)
        {
            String sKey = GetKey(objProduct);
            // Cached results are keyed by part number and library number, so two products with the
            // same part number from different libraries keep separate cached lists.
            if (_mapTypicalsByMainPartNumber.ContainsKey(sKey))
            {
                _mapTypicalsByMainPartNumber[sKey].ForEach(objItem => lstTypicals.Add(objItem));
                return;
            }
            
            List<ITypical> lstTypicalsTemp = new List<ITypical>();

            // The filter matches project files directly in the main directory; subdirectories are
            // not searched.
            String sTypicalFilenameFilter = String.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, "*");
            int iEndPartToRemoveIndex = String.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, String.Empty).Length;

            String[] sProjectPathList = Directory.GetFiles(_sTypicalDirectoryPath, sTypicalFilenameFilter);
            foreach (String sProjectPath in sProjectPathList)
            {
                IProject objProject = _objProjectManager.GetProject(sProjectPath);
                if (objProject != null)
                {
                    // A NullReferenceException raised while comparing, for example when the
                    // project's main library is null, only causes that project to be skipped.
                    try
                    {
                        if (objProject.MainPartNumber != null &&
                            objProject.MainPartNumber.Equals(objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase) &&
                            objProject.MainPartNumberLibrary.Equals(objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                        {
                            String sProjectFilename = Path.GetFileName(sProjectPath);
                            // Strips the fixed suffix from the file name to recover the typical
                            // number: with the "{0}.typ.pelrimex" format the suffix is 13
                            // characters, so "T42.typ.pelrimex" (16 characters) keeps its first 3
                            // characters, "T42".
                            String sTypicalNumber = sProjectFilename.Remove(sProjectFilename.Length - iEndPartToRemoveIndex, iEndPartToRemoveIndex);
                            lstTypicalsTemp.Add(GetTypical(sTypicalNumber));
                        }
                    }
                    catch (NullReferenceException)
                    {
                    }
                }
            }
            // Only a non-empty result is cached, so a product with no typicals is searched again
            // on every call.
            if (lstTypicalsTemp.Count > 0)
            {
                _mapTypicalsByMainPartNumber[sKey] = new List<ITypical>();
                foreach (ITypical objTypical in lstTypicalsTemp)
                {
                    _mapTypicalsByMainPartNumber[sKey].Add(objTypical);
                    lstTypicals.Add(objTypical);
                }
            }
        }

        /// <summary>
        /// Lists typicals that use the product either as their main part or as any project item,
        /// matching part number and library number case-insensitively. Each project adds at most
        /// one typical, because the item scan stops at its first match.
        /// </summary>
        public void LoadTypicalsByProduct(IList<ITypical> lstTypicals, IPRODUCT objProduct)
        {
            String sKey = GetKey(objProduct);
            if (_mapAllTypicalsByPartNumber.ContainsKey(sKey))
            {
                _mapAllTypicalsByPartNumber[sKey].ForEach(objItem => lstTypicals.Add(objItem));
                return;
            }

            List<ITypical> lstTypicalsTemp = new List<ITypical>();

            String sTypicalFilenameFilter = String.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, "*");
            int iEndPartToRemoveIndex = String.Format(CONST_S_TYPICALS_PROJECT_FILENAME_FORMAT, String.Empty).Length;

            String[] sProjectPathList = Directory.GetFiles(_sTypicalDirectoryPath, sTypicalFilenameFilter);
            foreach (String sProjectPath in sProjectPathList)
            {
                IProject objProject = _objProjectManager.GetProject(sProjectPath);
                if (objProject != null)
                {
                    try
                    {
                        if (objProject.MainPartNumber != null &&
                            objProject.MainPartNumber.Equals(objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase) &&
                            objProject.MainPartNumberLibrary.Equals(objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                        {
                            String sProjectFilename = Path.GetFileName(sProjectPath);
                            String sTypicalNumber = sProjectFilename.Remove(sProjectFilename.Length - iEndPartToRemoveIndex, iEndPartToRemoveIndex);
                            lstTypicalsTemp.Add(GetTypical(sTypicalNumber));
                        }
                        else
                        {
                            // This branch runs when the main part does not match, and the project
                            // is then checked item by item.
                            IList<IProjectItem> lstItems = objProject.GetItems();
                            foreach (IProjectItem objItem in lstItems)
                            {
                                if (String.Equals(objItem.ProductPartNumber, objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase) &&
                                    String.Equals(objItem.LibraryNumber, objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    String sProjectFilename = Path.GetFileName(sProjectPath);
                                    String sTypicalNumber = sProjectFilename.Remove(sProjectFilename.Length - iEndPartToRemoveIndex, iEndPartToRemoveIndex);
                                    lstTypicalsTemp.Add(GetTypical(sTypicalNumber));

                                    break;
                                }
                            }
                        }
                    }
                    catch (NullReferenceException)
                    {
                        // When comparing the main part throws a NullReferenceException, the
                        // project is still checked through its items.
                        IList<IProjectItem> lstItems = objProject.GetItems();
                        foreach (IProjectItem objItem in lstItems)
                        {
                            if (String.Equals(objItem.ProductPartNumber, objProduct.PartNumber, StringComparison.InvariantCultureIgnoreCase) &&
                                String.Equals(objItem.LibraryNumber, objProduct.Library.Number, StringComparison.InvariantCultureIgnoreCase))
                            {
                                String sProjectFilename = Path.GetFileName(sProjectPath);
                                String sTypicalNumber = sProjectFilename.Remove(sProjectFilename.Length - iEndPartToRemoveIndex, iEndPartToRemoveIndex);
                                lstTypicalsTemp.Add(GetTypical(sTypicalNumber));

                                break;
                            }
                        }
                    }
                }
            }
            if (lstTypicalsTemp.Count > 0)
            {
                _mapAllTypicalsByPartNumber[sKey] = new List<ITypical>();
                foreach (ITypical objTypical in lstTypicalsTemp)
                {
                    _mapAllTypicalsByPartNumber[sKey].Add(objTypical);
                    lstTypicals.Add(objTypical);
                }
            }
        }

        /// <summary>
        /// Loads the typical from the main directory with no group and caches it, so later calls
        /// for the same number return that instance. A FileNotFoundException raised while loading
        /// yields null.
        /// </summary>
        public ALocalTypical GetTypical(String sNumber)
        {
            try
            {
                return DoGetTypical(null, _sTypicalDirectoryPath, sNumber);
            }
            catch(FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads from the package directory in the same way, caching the result under the package
        /// path.
        /// </summary>
        public ALocalTypical GetTypical(String sNumber, ATypicalInboxPackage objPackage)
        {
            try
            {
                return DoGetTypical(null, objPackage.Path, sNumber);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        /// <summary>
        /// Discards all three caches so that later loads read the project files again; the index
        /// databases themselves are not recreated.
        /// </summary>
        public void Refresh()
        {
            InitializeDictionaries();
        }
        #endregion
        #endregion

        /// <summary>
        /// This thumbnail is backed by a file path and checks the file on each use, so it reflects
        /// the file as it is on disk at that moment.
        /// </summary>
        private class LocalThumbnail : IThumbnail, R0002, R0003
        {
            private String _sFilePath;
            public LocalThumbnail(String sFilePath)
            {
                this._sFilePath = sFilePath;
            }

            /// <summary>
            /// Each call opens a new read stream that the caller must dispose, or returns null when
            /// the file does not exist.
            /// </summary>
            public System.IO.Stream GetNewImageStreamInstance()
            {
                if (IsValid())
                    return File.OpenRead(this._sFilePath);

                return null;
            }

            public bool IsValid()
            {
                // Existence is tested through ZlpIOHelper, while the file itself is opened through
                // System.IO.File.
                return ZlpIOHelper.FileExists(this._sFilePath);
            }

            /// <summary>
            /// Reads the whole file into memory, or returns null when it does not exist.
            /// </summary>
            public byte[] AsArray()
            {
                if (IsValid())
                {
                    return File.ReadAllBytes(this._sFilePath);
                }

                return null;
            }
        }
    }
}
