/*
 * Keeps a tree of item elements in one XML file under a root element, and holds edits in memory
 * until Commit streams the old file into a new one. SaveNode and RemoveNode record an item under a
 * key made of tag name plus identifier. They also register the chain of ancestors above the item,
 * so the streaming pass knows which branches to descend into instead of copying them whole. Commit
 * and WriteRootAttributes write to a temp file: WriteChildren walks the existing file level by
 * level, replacing, dropping or copying each item and consuming the staged entries it meets, then
 * WriteNewChildren appends the staged items never found in the file. The finished temp file is
 * copied over the target under a per-instance lock and the cache for the path is cleared, while
 * reads go to the file except that GetNode and GetNodeReader answer staged saves from memory.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;
using System.Text;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.Core.DAO.XmlDAO {
    /// <summary>
    /// Items are elements named by the item tag; nested items share that tag, and an item's child
    /// elements with any other name are treated as its data and written from the in-memory node
    /// when the item is rewritten.
    /// </summary>
    public class SingleTreeLevelXmlDB : AXmlDB {
        /// <summary>
        /// Key format for the staged maps: tag name, the separator, then the item identifier.
        /// </summary>
        private const string CONST_S_TAGGED_ITEM_IDENTIFIER_FORMAT = "{0}*_*{1}";
        /// <summary>
        /// Key in the changed-children map for items whose parent is the root element or that have
        /// no parent at all.
        /// </summary>
        private const string CONST_S_ROOT_ITEM_PARENT_IDENTIFIER = "*_*PARENT*_*";

        /// <summary>
        /// For each parent key, the keys of children that have staged edits somewhere in their
        /// subtree. These lists are handed out live, and the writing passes remove entries as they
        /// write them, so whatever remains at the end of a level are children absent from the file.
        /// </summary>
        private Dictionary<string, List<string>> _mapChangedChildrenListByParent;
        /// <summary>
        /// Keys of items staged for removal; key and value are the same string.
        /// </summary>
        private Dictionary<string, string> _mapItemsToRemove;
        /// <summary>
        /// Staged replacement or new nodes by key; unlike the other maps it uses the default
        /// case-sensitive comparer.
        /// </summary>
        private Dictionary<string, XmlNode> _mapItemsToSave;
        /// <summary>
        /// Ancestor nodes taken from the ParentNode chain of staged nodes; they supply data
        /// children for ancestors that are rewritten but not staged themselves, and are written as
        /// new items when the ancestor is missing from the file.
        /// </summary>
        private Dictionary<string, XmlNode> _mapItemsToSaveParents;
        /// <summary>
        /// Serializes the copy over the target file within this instance only; separate instances
        /// on the same path do not share it.
        /// </summary>
        private readonly object _objCommitLocker = new object();

        private string _sXmlPath;
        private string _sRootTag;
        private XmlTagType _objTreeItemTag;

        public SingleTreeLevelXmlDB(string sXmlPath, string sRootTag, XmlTagType objTreeItemTag) {
            _sXmlPath = sXmlPath;
            _sRootTag = sRootTag;
            _objTreeItemTag = objTreeItemTag;

            _mapItemsToRemove = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            _mapItemsToSave = new Dictionary<string, XmlNode>();
            _mapChangedChildrenListByParent = new Dictionary<string, List<string>>(StringComparer.InvariantCultureIgnoreCase);
            _mapItemsToSaveParents = new Dictionary<string, XmlNode>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Builds a detached root element carrying the file's current root attributes, or returns
        /// null when they cannot be read.
        /// </summary>
        public XmlNode GetRootNodeInfo() {
            Dictionary<string, string> mapRootAttributes = GetRootAttributes();
            if (mapRootAttributes == null) {
                return null;
            }

            XmlNode objRootNode = CreateNewEmptyElement(_sRootTag);
            foreach (KeyValuePair<string, string> cur in mapRootAttributes) {
                AppendStringAttribute(objRootNode, cur.Key, cur.Value);
            }

            return objRootNode;
        }

        /// <summary>
        /// Returns null when the file does not exist or when reading raises NullReferenceException,
        /// so callers treat null as no usable root.
        /// </summary>
        public Dictionary<string, string> GetRootAttributes() {
            try {
                return ReadRootAttributes(GetDocumentReader(_sXmlPath), _sRootTag);
            } catch (FileNotFoundException) {
                return null;
            } catch (NullReferenceException) {
                return null;
            }
        }

        /// <summary>
        /// Rewrites the file with new root attributes while keeping its items; because the existing
        /// file goes through WriteChanged, any staged saves and removals are applied in the same
        /// pass and the entries it writes are consumed.
        /// </summary>
        public void WriteRootAttributes(Dictionary<string, string> mapAttributes) {
            string sTempFile = Path.GetTempFileName();
            // The whole document goes to a temp file first and the target is only replaced after
            // the writer closes, so an exception while writing leaves the target untouched.
            XmlTextWriter objWriter = new XmlTextWriter(sTempFile, Encoding.Default);
            try {
                objWriter.Formatting = Formatting.Indented;
                objWriter.WriteStartDocument();
                objWriter.WriteStartElement(_sRootTag);
                // Si l'arbre existe déjà, on itère dessus pour rajouter les attributs
                if (File.Exists(_sXmlPath)) {
                    WriteRootAttributes(objWriter, GetDocumentReader(_sXmlPath), mapAttributes, _sRootTag);
                    WriteChanged(objWriter);
                } else {// Si l'arbre existe pas, on l'initialise
                    // With no file yet, only the given attributes and the staged root-level items
                    // are written.
                    WriteAttributes(objWriter, mapAttributes);
                    int iTotalCreated = 0;
                    WriteNewChildren(null, GetRootChangedChildrenNodes(), objWriter, ref iTotalCreated);
                }

                objWriter.WriteEndElement();//root
                objWriter.Flush();
            } finally {
                objWriter.Close();
            }

            lock (_objCommitLocker) {
                // The directory is created first because File.Copy does not create missing
                // directories.
                if (!Directory.Exists(Path.GetDirectoryName(_sXmlPath))) {
                    Directory.CreateDirectory(Path.GetDirectoryName(_sXmlPath));
                }
                File.Copy(sTempFile, _sXmlPath, true);
                File.Delete(sTempFile);

                ClearCache(_sXmlPath);
            }
        }

        /// <summary>
        /// Deletes the file but leaves staged edits in place; Abort is what discards those.
        /// </summary>
        public override void Reset() {
            if (File.Exists(_sXmlPath)) {
                File.Delete(_sXmlPath);
            }

            ClearCache(_sXmlPath);
        }

        /// <summary>
        /// Drops every staged save, removal and ancestor link without touching the file.
        /// </summary>
        public override void Abort() {
            _mapChangedChildrenListByParent.Clear();
            _mapItemsToRemove.Clear();
            _mapItemsToSave.Clear();
            _mapItemsToSaveParents.Clear();
        }

        public override void Commit(bool bBackupFirst) {
            // Only staged saves and removals trigger a write; ancestor links alone produce
            // nothing.
            if (_mapItemsToRemove.Count == 0 && _mapItemsToSave.Count == 0) {
                return;
            }

            string sTempFile = Path.GetTempFileName();
            XmlTextWriter objWriter = new XmlTextWriter(sTempFile, Encoding.Default);
            try {
                objWriter.Formatting = Formatting.Indented;
                objWriter.WriteStartDocument();
                objWriter.WriteStartElement(_sRootTag);
                // Root attributes are read from the current file before it is replaced, so they
                // carry over unchanged.
                Dictionary<string, string> mapRootAttributes = GetRootAttributes();
                if (mapRootAttributes != null) {
                    WriteAttributes(objWriter, mapRootAttributes);
                }
                // Si l'arbre existe déjà, on itère dessus pour effacer les éléments supprimés et  remplacer les éléments changés
                if (File.Exists(_sXmlPath)) {
                    if (bBackupFirst) {
                        // A backup is only attempted when there is an existing file to merge from.
                        TryBackup(_sXmlPath);
                    }

                    WriteChanged(objWriter);
                } else {// Si l'arbre existe pas, on l'initialise, il ne devrait pas y avoir d'éléments suprrimés
                    int iTotalCreated = 0;
                    WriteNewChildren(null, GetRootChangedChildrenNodes(), objWriter, ref iTotalCreated);
                }

                objWriter.WriteEndElement();//root
                objWriter.Flush();
            } finally {
                objWriter.Close();
            }

            // Libération de mémoire
            _mapItemsToRemove.Clear();
            _mapItemsToSave.Clear();

            // The swap runs after the writer is closed, so the temp file is complete when it is
            // copied.
            DoCommit(sTempFile);
        }

        /// <summary>
        /// Replaces the target with the temp file under the commit lock and clears the cache for
        /// the path so later reads see the new content.
        /// </summary>
        private void DoCommit(string sTempFile) {
            lock (_objCommitLocker) {
                // The directory is only checked when the target file itself is missing.
                if (!File.Exists(_sXmlPath) && !Directory.Exists(Path.GetDirectoryName(_sXmlPath))) {
                    Directory.CreateDirectory(Path.GetDirectoryName(_sXmlPath));
                }
                File.Copy(sTempFile, _sXmlPath, true);
                File.Delete(sTempFile);

                ClearCache(_sXmlPath);
            }
        }

        /// <summary>
        /// Finds the root element in the current file and streams its subtree into the writer,
        /// merging staged edits; if the root tag is not found, nothing is written between the root
        /// tags the caller opened.
        /// </summary>
        private void WriteChanged(XmlTextWriter objWriter) {
            XmlReader objIncomeReader = GetDocumentReader(_sXmlPath);
            int iTotalCreated = 0;
            try {
                if (objIncomeReader.ReadToFollowing(_sRootTag)) {
                    WriteChildren (objIncomeReader, objWriter, ref iTotalCreated);
                    objWriter.Flush();
                }
            } finally {
                objIncomeReader.Close();
            }
        }

        /// <summary>
        /// Writes staged items that have no counterpart in the file under the given parent, where a
        /// null parent key means the root. Each item takes its attributes from the staged node; its
        /// children are either all its stored element children or, when descendants are queued,
        /// those queued items followed by its differently tagged children.
        /// </summary>
        private void WriteNewChildren(string sParentMapIdentifier, IList<XmlNode> lstNodes, XmlTextWriter objWriter, ref int iTotalCreated) {
            IList<string> lstChangedChildren = GetChangedChildrenIdentifiers(sParentMapIdentifier);

            for (int i = 0; i < lstNodes.Count; i++) {
                XmlNode objCur = lstNodes[i];
                // The counter rises here and again inside Flush, so it grows by two per item and a
                // flush comes about every 500 items of a pass.
                iTotalCreated++;
                string sCurMapIdentifier = GetMapIdentifier(objCur, _objTreeItemTag);

                WriteStartElement(objCur, objWriter);
                IList<XmlNode> lstCurChildren = GetChangedChildrenNodes(sCurMapIdentifier);
                // A new item with queued children writes those as its item children instead of its
                // own stored ones, followed by its differently tagged children.
                if (lstCurChildren.Count > 0) {
                    WriteNewChildren(sCurMapIdentifier, GetChangedChildrenNodes(sCurMapIdentifier), objWriter, ref iTotalCreated);
                    WriteDifferentTagLeafChildren(objCur, objWriter);
                }
                else {
                    WriteLeafChildren(objCur, objWriter);
                }
                WriteEndElement(objWriter);
                Flush(objWriter, ref iTotalCreated);

                // Removing the key from the parent's live list marks it written; lstNodes is a
                // separate list, so this does not disturb the loop.
                lstChangedChildren.Remove(sCurMapIdentifier);
                if (_mapItemsToSaveParents.ContainsKey(sCurMapIdentifier)) {
                    _mapItemsToSaveParents.Remove(sCurMapIdentifier);
                }
            }
        }

        /// <summary>
        /// Escribe recursivamente los elementos, lee según el ReadSubTree pero escribe directo por un XmlWriter
        /// </summary>
        private void WriteChildren(XmlReader objIncomeReader, XmlTextWriter objWriter, ref int iTotalCreated) {
            // ReadSubtree confines reading to the current element; closing it at the end leaves
            // the outer reader on that element's end tag, where the caller continues.
            XmlReader objReader = objIncomeReader.ReadSubtree();
            // The first Read positions the subtree reader on the element itself.
            objReader.Read();
            string sCurIdentifier = null;
            IList<string> lstChangedChildren = null;
            // Picks the staged child keys that belong to this element: an item's own list, the
            // root list, or a fresh empty list for any other tag.
            if (_objTreeItemTag.TagName.Equals(objReader.LocalName, StringComparison.InvariantCultureIgnoreCase)) {
                sCurIdentifier = GetMapIdentifier (objReader, _objTreeItemTag);
                lstChangedChildren = GetChangedChildrenIdentifiers(sCurIdentifier);
            } else if (_sRootTag.Equals(objReader.LocalName, StringComparison.InvariantCultureIgnoreCase)) {
                lstChangedChildren = GetChangedChildrenIdentifiers(null);
            } else {
                lstChangedChildren = new List<string>();
            }

            int iDepth = objReader.Depth;
            // Children are visited only if the next node is a start element exactly one level
            // down; an empty element or one whose content starts with text yields none.
            bool bHasNext = objReader.Read() && objReader.IsStartElement() && objReader.Depth == iDepth + 1;
            // The loop ends at the first child that is not an item element, so siblings after it
            // are not visited on this level.
            while (bHasNext && _objTreeItemTag.TagName.Equals(objReader.LocalName, StringComparison.InvariantCultureIgnoreCase)) {
                iTotalCreated++;
                string sMapIdentifier = GetMapIdentifier(objReader, _objTreeItemTag);

                if (HasChanged (sMapIdentifier)) {// Tiene que guardar el elemento entero, independientemente de que tenga hijos cambiados o no
                    XmlNode objChangedNode = GetChangedNode (sMapIdentifier);
                    WriteStartElement(objChangedNode, objWriter);
                    // With staged descendants, the item children are streamed from the file and
                    // merged recursively, then the staged node's other children follow; otherwise
                    // everything under the item comes from the staged node and the file's children
                    // are skipped.
                    if (GetChangedChildrenIdentifiers(sMapIdentifier).Count > 0) {
                        WriteChildren(objReader, objWriter, ref iTotalCreated);

                        WriteDifferentTagLeafChildren(objChangedNode, objWriter);
                    } else {
                        WriteLeafChildren(objChangedNode, objWriter);
                    }
                    WriteEndElement(objWriter);
                    // Dropping the staged entries marks the item as written, so a later pass over
                    // the same maps will not write it again.
                    if (_mapItemsToSave.ContainsKey(sMapIdentifier)) {
                        _mapItemsToSave.Remove(sMapIdentifier);
                    }
                    if (_mapItemsToSaveParents.ContainsKey(sMapIdentifier)) {
                        _mapItemsToSaveParents.Remove(sMapIdentifier);
                    }

                    bHasNext = ReadNextSibling(objReader);
                } else if (HasRemoved(sMapIdentifier)) {// Puede estar marcado para remover, o simplemente no subir
                    // The removal mark is consumed, and the item with its whole subtree is skipped
                    // by moving to the next sibling.
                    if (_mapItemsToRemove.ContainsKey(sMapIdentifier)) {
                        _mapItemsToRemove.Remove(sMapIdentifier);
                    }

                    bHasNext = ReadNextSibling(objReader);
                } else if (HasChangedChildren (sMapIdentifier)) {// Si no tiene cambios y tiene hijos cambiados tiene que actualizar los elementos que contiene
                    // An unstaged item with edits below it keeps its attributes from the file; its
                    // non-item children come from the recorded ancestor node when there is one and
                    // are otherwise not written.
                    XmlNode objParentNode = (_mapItemsToSaveParents.ContainsKey(sMapIdentifier)) ? _mapItemsToSaveParents[sMapIdentifier] : null;
                    WriteStartElement(objReader, objWriter);
                    WriteChildren(objReader, objWriter, ref iTotalCreated);
                    if (objParentNode != null) {
                        WriteDifferentTagLeafChildren(objParentNode, objWriter);
                    }
                    WriteEndElement(objWriter);

                    if (_mapItemsToSaveParents.ContainsKey(sMapIdentifier)) {
                        _mapItemsToSaveParents.Remove(sMapIdentifier);
                    }

                    bHasNext = ReadNextSibling(objReader);
                } else {// no hay nada por hacer -> lo pasa sin tocar
                    // WriteNode copies the whole element and leaves the reader on the node after
                    // it, so no sibling move is needed; reaching EOF ends the level.
                    if (objReader.IsStartElement()) {
                        objWriter.WriteNode(objReader, true);
                        bHasNext = objReader.EOF == false;
                    } else {
                        bHasNext = ReadNextSibling(objReader) && !objReader.EOF;
                    }
                }

                // Removing the key from the live list leaves only the children that were not met
                // in the file.
                lstChangedChildren.Remove(sMapIdentifier);
                Flush(objWriter, ref iTotalCreated);
            }

            objReader.Close();
            // Keys still in the list were never met in the file and are written as new; keys found
            // in neither staged map, such as removed items, are dropped by
            // DoGetChangedChildrenNodes.
            WriteNewChildren(sCurIdentifier, DoGetChangedChildrenNodes(lstChangedChildren), objWriter, ref iTotalCreated);
        }

        /// <summary>
        /// Copies element children recursively with their attributes only; text, comments and other
        /// node types are not written.
        /// </summary>
        private void WriteLeafChildren(XmlNode objChangedNode, XmlTextWriter objWriter) {
            foreach (XmlNode objCur in objChangedNode.ChildNodes) {
                if (objCur.NodeType != XmlNodeType.Element) {
                    continue;
                }
                WriteStartElement(objCur, objWriter);
                WriteLeafChildren(objCur, objWriter);
                WriteEndElement(objWriter);
            }
        }

        /// <summary>
        /// Writes only element children whose name differs from the node's own name, which for an
        /// item leaves out its nested items and keeps its data elements.
        /// </summary>
        private void WriteDifferentTagLeafChildren(XmlNode objChangedNode, XmlTextWriter objWriter) {
            foreach (XmlNode objCur in objChangedNode.ChildNodes) {
                if (objCur.NodeType == XmlNodeType.Element && objCur.Name.Equals(objChangedNode.Name, StringComparison.InvariantCultureIgnoreCase) == false) {
                    WriteStartElement(objCur, objWriter);
                    WriteLeafChildren(objCur, objWriter);
                    WriteEndElement(objWriter);
                }
            }
        }

        /// <summary>
        /// Names are written by local name with no namespace.
        /// </summary>
        private void WriteStartElement(XmlNode objNode, XmlTextWriter objWriter) {
            objWriter.WriteStartElement(objNode.LocalName);
            foreach (XmlAttribute cur in objNode.Attributes) {
                objWriter.WriteStartAttribute (cur.LocalName);
                objWriter.WriteString(cur.Value);
                objWriter.WriteEndAttribute();
            }
        }

        /// <summary>
        /// Copies the reader's current element name and all its attributes; passing true to
        /// WriteAttributes also writes default attributes.
        /// </summary>
        private void WriteStartElement(XmlReader objReader, XmlTextWriter objWriter) {
            objWriter.WriteStartElement(objReader.LocalName);
            objWriter.WriteAttributes(objReader, true);
        }

        /// <summary>
        /// Prefers the staged node and falls back to the ancestor map, whose indexer throws
        /// KeyNotFoundException when the key is in neither.
        /// </summary>
        private XmlNode GetChangedNode(string sIdentifier) {
            if (_mapItemsToSave.ContainsKey (sIdentifier)) {
                return _mapItemsToSave[sIdentifier];
            }
            return _mapItemsToSaveParents[sIdentifier];
        }

        private IList<XmlNode> GetRootChangedChildrenNodes() {
            return GetChangedChildrenNodes(null);
        }

        private IList<XmlNode> GetChangedChildrenNodes(string sParentMapIdentifier) {
            IList<string> lstChangedChildren = GetChangedChildrenIdentifiers(sParentMapIdentifier);
            return DoGetChangedChildrenNodes(lstChangedChildren);
        }

        /// <summary>
        /// Resolves keys to nodes, staged nodes first and recorded ancestors second, keeping list
        /// order; keys in neither map are left out.
        /// </summary>
        private IList<XmlNode> DoGetChangedChildrenNodes(IList<string> lstChangedChildren) {
            List<XmlNode> lstNodes = new List<XmlNode>();
            foreach (string cur in lstChangedChildren) {
                if (_mapItemsToSave.ContainsKey(cur)) {
                    lstNodes.Add(_mapItemsToSave[cur]);
                } else if (_mapItemsToSaveParents.ContainsKey(cur)) {
                    lstNodes.Add(_mapItemsToSaveParents[cur]);
                }
            }
            return lstNodes;
        }

        /// <summary>
        /// Returns the live list stored in the map, not a copy, so removals by callers change the
        /// staged state; an unknown parent gets a fresh empty list that is not stored, and a null
        /// parent selects the root list.
        /// </summary>
        private IList<string> GetChangedChildrenIdentifiers(string sParentMapIdentifier) {
            IList<string> lstChangedChildren = new List<string>();
            if (sParentMapIdentifier != null) {
                if (_mapChangedChildrenListByParent.ContainsKey (sParentMapIdentifier)) {
                    lstChangedChildren = _mapChangedChildrenListByParent [sParentMapIdentifier];
                }
            } else if (_mapChangedChildrenListByParent.ContainsKey (CONST_S_ROOT_ITEM_PARENT_IDENTIFIER)) {
                lstChangedChildren = _mapChangedChildrenListByParent [CONST_S_ROOT_ITEM_PARENT_IDENTIFIER];
            }

            return lstChangedChildren;
        }

        /// <summary>
        /// A node whose parent is missing or is the root element is linked straight under the root
        /// key; deeper nodes have their whole ancestor chain registered.
        /// </summary>
        private void AddParentToChangedList(XmlNode objNode) {
            XmlNode objMyParentNode = objNode.ParentNode;
            if (objMyParentNode != null && !objMyParentNode.LocalName.Equals(_sRootTag, StringComparison.InvariantCultureIgnoreCase)) {
                DoAddParentLinkTreeToChangedList(objNode);
            } else {
                DoAddParentLinkToChangedList(CONST_S_ROOT_ITEM_PARENT_IDENTIFIER, GetMapIdentifier(objNode, _objTreeItemTag));
            }
        }

        /// <summary>
        /// Walks up the ParentNode chain, linking each ancestor to the child below it and recording
        /// the ancestor node. Example: for root &gt; A &gt; B &gt; C, saving C links B to C, then A
        /// to B, stops at the root, and links the root key to A. If a link already exists the walk
        /// stops, since an earlier call registered the chain above it.
        /// </summary>
        private void DoAddParentLinkTreeToChangedList(XmlNode objNode) {
            string sMapIdentifier = GetMapIdentifier(objNode, _objTreeItemTag);
            string sParentMapIdentifier = null;

            XmlNode objParent = objNode.ParentNode;
            do {
                // Ancestors are keyed with the item tag, whatever their actual element name.
                sParentMapIdentifier = GetMapIdentifier(objParent, _objTreeItemTag);
                if (!DoAddParentLinkToChangedList(sParentMapIdentifier, sMapIdentifier)) {
                    return;
                }

                _mapItemsToSaveParents[sParentMapIdentifier] = objParent;
                objParent = objParent.ParentNode;
                sMapIdentifier = sParentMapIdentifier;
            } while (objParent != null && !_sRootTag.Equals(objParent.LocalName, StringComparison.InvariantCultureIgnoreCase));

            // The topmost ancestor reached, just below the root or with no parent, is linked under
            // the root key.
            DoAddParentLinkToChangedList(CONST_S_ROOT_ITEM_PARENT_IDENTIFIER, sParentMapIdentifier);
        }

        /// <summary>
        /// Adds a child key to a parent's list, creating the list on first use; returns false when
        /// the key is already listed, which the ancestor walk uses as its stop signal. The list
        /// check uses case-sensitive string equality.
        /// </summary>
        private bool DoAddParentLinkToChangedList(string sParentIdentifier, string sChildIdentifier) {
            if (!_mapChangedChildrenListByParent.ContainsKey(sParentIdentifier)) {
                _mapChangedChildrenListByParent[sParentIdentifier] = new List<string>();
            }

            if (_mapChangedChildrenListByParent[sParentIdentifier].Contains(sChildIdentifier)) {
                return false;
            }
            _mapChangedChildrenListByParent[sParentIdentifier].Add(sChildIdentifier);
            return true;
        }

        private void WriteEndElement(XmlTextWriter objWriter) {
            objWriter.WriteEndElement();
        }

        private bool HasChanged(string sCurIdentifier) {
            return _mapItemsToSave.ContainsKey(sCurIdentifier);
        }

        private bool HasRemoved(string sCurIdentifier) {
            return _mapItemsToRemove.ContainsKey(sCurIdentifier);
        }

        /// <summary>
        /// True only for a non-empty list; lists emptied by an earlier pass count as no changes.
        /// </summary>
        private bool HasChangedChildren(string sCurIdentifier) {
            if (!_mapChangedChildrenListByParent.ContainsKey(sCurIdentifier)) {
                return false;
            }
            return (_mapChangedChildrenListByParent[sCurIdentifier].Count > 0);
        }

        /// <summary>
        /// Increments the shared counter and flushes the writer each time it reaches a multiple of
        /// 1000, for example at 1000 and 2000.
        /// </summary>
        private void Flush(XmlTextWriter objWriter, ref int iCount) {
            iCount++;
            if (iCount % 1000 == 0) {
                objWriter.Flush();
            }
        }

        public override void RemoveNode(string[] arrIdentifiers) {
            string sIdentifier = GetIdentifier(arrIdentifiers);
            RemoveNode(_objTreeItemTag, sIdentifier);
        }

        public override void RemoveNode(string sIdentifier) {
            RemoveNode(_objTreeItemTag, sIdentifier);
        }

        /// <summary>
        /// Staging a save cancels a pending removal of the same key and replaces any node staged
        /// earlier; registering the ancestors lets the streaming pass find the item's place.
        /// </summary>
        public override void SaveNode(XmlNode objNode) {
            string sMapIdentifier = GetMapIdentifier(objNode, _objTreeItemTag);
            if (_mapItemsToRemove.ContainsKey(sMapIdentifier)) {
                _mapItemsToRemove.Remove(sMapIdentifier);
            }
            _mapItemsToSave[sMapIdentifier] = objNode;
            AddParentToChangedList(objNode);
        }

        /// <summary>
        /// Cancels a staged save and marks the key for removal once; the ancestors are registered
        /// so the pass descends to the item and skips it.
        /// </summary>
        public override void RemoveNode(XmlNode objNode) {
            string sMapIdentifier = GetMapIdentifier(objNode, _objTreeItemTag);
            if (_mapItemsToSave.ContainsKey(sMapIdentifier)) {
                _mapItemsToSave.Remove(sMapIdentifier);
            }
            if (!_mapItemsToRemove.ContainsKey(sMapIdentifier)) {
                _mapItemsToRemove.Add(sMapIdentifier, sMapIdentifier);
            }
            AddParentToChangedList(objNode);
        }

        /// <summary>
        /// The node is looked up before its staged save is dropped, so an item that exists only in
        /// memory is still found and its ancestor chain can be registered from its ParentNode
        /// links.
        /// </summary>
        public override void RemoveNode(XmlTagType objTagType, string sIdentifier) {
            string sMapIdentifier = GetMapIdentifier(objTagType, sIdentifier);
            XmlNode objNode = GetNode(objTagType, sIdentifier);
            if (_mapItemsToSave.ContainsKey(sMapIdentifier)) {
                _mapItemsToSave.Remove(sMapIdentifier);
            }
            if (!_mapItemsToRemove.ContainsKey(sMapIdentifier)) {
                _mapItemsToRemove.Add(sMapIdentifier, sMapIdentifier);
            }
            AddParentToChangedList(objNode);
        }

        public override void RemoveNode(XmlTagType objTagType, string[] arrIdentifiers) {
            RemoveNode(objTagType, GetIdentifier(arrIdentifiers));
        }

        /// <summary>
        /// Reads matching items from the file only; staged edits are not reflected.
        /// </summary>
        public override List<XmlNode> GetAllNodes(string[] arrAttributes, Regex[] arrSearchValues) {
            List<XmlNode> lstReturn = new List<XmlNode>();
            if (!IsDatabaseCreated()) {
                return lstReturn;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    FillFromSubtree(lstReturn, objReader.ReadSubtree(), _objTreeItemTag.TagName, arrAttributes, arrSearchValues);
                }
            } finally {
                objReader.Close();
            }

            return lstReturn;
        }

        public override List<XmlNode> GetAllNodes() {
            return GetAllNodes(true);
        }

        /// <summary>
        /// bUseCache is passed on to the base document reader; with no file the list is empty.
        /// </summary>
        public override List<XmlNode> GetAllNodes(bool bUseCache) {
            List<XmlNode> lstReturn = new List<XmlNode>();
            if (!IsDatabaseCreated()) {
                return lstReturn;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath, bUseCache);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    FillFromSubtree(lstReturn, objReader.ReadSubtree(), _objTreeItemTag.TagName);
                }
            } finally {
                objReader.Close();
            }

            return lstReturn;
        }

        /// <summary>
        /// Paged read: the start and end positions and the running count, passed by reference, are
        /// handed to FillFromSubtree.
        /// </summary>
        public override List<XmlNode> GetAllNodes(int iStartPosition, int iEndPosition, ref int iTotalAlreadyRead) {
            List<XmlNode> lstReturn = new List<XmlNode>();
            if (!IsDatabaseCreated()) {
                return lstReturn;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    FillFromSubtree(lstReturn, objReader.ReadSubtree(), _objTreeItemTag.TagName, iStartPosition, iEndPosition, ref iTotalAlreadyRead);
                }
            } finally {
                objReader.Close();
            }

            return lstReturn;
        }

        public override XmlReader GetNodeReader(string sIdentifier) {
            return GetNodeReader(_objTreeItemTag, sIdentifier);
        }

        public override XmlReader GetNodeReader(string[] arrIdentifiers) {
            return GetNodeReader(_objTreeItemTag, arrIdentifiers);
        }

        /// <summary>
        /// A staged node is answered from memory before the file is checked. When a match reader is
        /// returned, the document reader is not closed here, since the returned reader comes from
        /// its subtree; it is closed only when the root tag is missing.
        /// </summary>
        public override XmlReader GetNodeReader(XmlTagType objTagType, string sIdentifier) {
            string sMapIdentifier = GetMapIdentifier(objTagType, sIdentifier);
            if (_mapItemsToSave.ContainsKey(sMapIdentifier)) {
                return GetReaderFromNode(_mapItemsToSave[sMapIdentifier]);
            }

            if (!IsDatabaseCreated()) {
                return null;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            if (objReader.ReadToFollowing(_sRootTag)) {
                return GetItemReaderFromSubtree(objReader.ReadSubtree(), sIdentifier, objTagType.TagName, objTagType.IdentifierAttributeTagArray);
            }
            objReader.Close();
            return null;
        }

        public override XmlReader GetNodeReader(XmlTagType objTagType, string[] arrIdentifiers) {
            string sIdentifier = GetIdentifier(arrIdentifiers);
            return GetNodeReader(objTagType, sIdentifier);
        }

        public override XmlNode GetNode(string sIdentifier) {
            return GetNode(_objTreeItemTag, sIdentifier);
        }

        public override XmlNode GetNode(string[] arrIdentifiers) {
            return GetNode(_objTreeItemTag, arrIdentifiers);
        }

        public override XmlNode GetNode(XmlTagType objTagType, string sIdentifier) {
            return GetNode(objTagType, sIdentifier, true);
        }

        /// <summary>
        /// Staged saves take precedence over the file, but staged removals are not consulted, so an
        /// item marked for removal is still read from the file until commit.
        /// </summary>
        public override XmlNode GetNode(XmlTagType objTagType, string sIdentifier, bool bUseCache) {
            string sMapIdentifier = GetMapIdentifier(objTagType, sIdentifier);
            if (_mapItemsToSave.ContainsKey(sMapIdentifier)) {
                return _mapItemsToSave[sMapIdentifier];
            }

            if (!IsDatabaseCreated()) {
                return null;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath, bUseCache);
            XmlNode objReturn = null;
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    objReturn = GetFromSubtreeWithParent(objReader.ReadSubtree(), sIdentifier, objTagType.TagName, objTagType.IdentifierAttributeTagArray);
                }
            } finally {
                objReader.Close();
            }
            return objReturn;
        }

        public override XmlNode GetNode(XmlTagType objTagType, string[] arrIdentifiers) {
            string sIdentifier = GetIdentifier(arrIdentifiers);
            return GetNode(objTagType, sIdentifier);
        }

        /// <summary>
        /// For a missing file, File.GetLastWriteTime returns a fixed placeholder time instead of
        /// throwing.
        /// </summary>
        public override DateTime GetDatabaseLastModificationDate() {
            return File.GetLastWriteTime(_sXmlPath);
        }

        public override bool IsDatabaseCreated() {
            return File.Exists(_sXmlPath);
        }

        /// <summary>
        /// Counts staged saves only; staged removals are not included.
        /// </summary>
        public override int GetTotalChangesCount() {
            return _mapItemsToSave.Count;
        }

        /// <summary>
        /// Runs the handler over items read from the file; staged edits are not visible to it.
        /// </summary>
        public override void ExecuteOnAllNodes(XmlNodeExecutionHandler evToExecute) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, evToExecute);
                }
            } finally {
                objReader.Close();
            }
        }

        /// <summary>
        /// bIncludeSubtree is passed on unchanged to the base subtree walker.
        /// </summary>
        public void ExecuteOnAllNodes(XmlNodeExecutionHandler evToExecute, bool bIncludeSubtree) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, evToExecute, bIncludeSubtree);
                }
            } finally {
                objReader.Close();
            }
        }

        public override void ExecuteOnAllNodes(XmlReaderExecutionHandler evToExecute) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, evToExecute);
                }
            } finally {
                objReader.Close();
            }
        }

        public void ExecuteOnAllNodes(XmlReaderExecutionHandler evToExecute, bool bIncludeSubtree) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, evToExecute, bIncludeSubtree);
                }
            } finally {
                objReader.Close();
            }
        }

        /// <summary>
        /// The attribute names and patterns are passed to the base walker as the filter for which
        /// items reach the handler.
        /// </summary>
        public override void ExecuteOnAllNodes(string[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, arrAttributes, arrSearchValues, evToExecute);
                }
            } finally {
                objReader.Close();
            }
        }

        public void ExecuteOnAllNodes(string[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute, bool bIncludeSubtree) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, arrAttributes, arrSearchValues, evToExecute, bIncludeSubtree);
                }
            } finally {
                objReader.Close();
            }
        }

        public override void ExecuteOnAllNodes(string[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, arrAttributes, arrSearchValues, evToExecute);
                }
            } finally {
                objReader.Close();
            }
        }

        public void ExecuteOnAllNodes(string[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute, bool bIncludeSubtree) {
            if (!IsDatabaseCreated()) {
                return;
            }

            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    ExecuteOnSubtree(objReader.ReadSubtree(), _objTreeItemTag.TagName, arrAttributes, arrSearchValues, evToExecute, bIncludeSubtree);
                }
            } finally {
                objReader.Close();
            }
        }

        /// <summary>
        /// Counts the first item-tag element below the root and its same-named siblings;
        /// ReadToDescendant can find the first one at any depth, and siblings are then counted at
        /// that depth only.
        /// </summary>
        public override int GetFirstLevelChildrenCount() {
            if (!IsDatabaseCreated()) {
                return 0;
            }

            int iCount = 0;
            XmlReader objReader = GetDocumentReader(_sXmlPath);
            try {
                if (objReader.ReadToFollowing(_sRootTag)) {
                    bool bReadTag = objReader.ReadToDescendant(_objTreeItemTag.TagName);
                    while (bReadTag) {
                        iCount++;
                        bReadTag = objReader.ReadToNextSibling(_objTreeItemTag.TagName);
                    }
                }
            } finally {
                objReader.Close();
            }

            return iCount;
        }

        /// <summary>
        /// The reader, node and string overloads must give the same key for one item, since keys
        /// recorded from in-memory nodes are matched against keys read back while streaming the
        /// file.
        /// </summary>
        private string GetMapIdentifier(XmlReader objDocumentReader, XmlTagType objTagType) {
            return string.Format(CONST_S_TAGGED_ITEM_IDENTIFIER_FORMAT, objTagType.TagName, GetIdentifier(objDocumentReader, objTagType.IdentifierAttributeTagArray));
        }

        private string GetMapIdentifier(XmlNode objNode, XmlTagType objTagType) {
            return string.Format(CONST_S_TAGGED_ITEM_IDENTIFIER_FORMAT, objTagType.TagName, GetIdentifier(objNode, objTagType.IdentifierAttributeTagArray));
        }

        private string GetMapIdentifier(XmlTagType objTagType, string[] arrIdentifiers) {
            return string.Format(CONST_S_TAGGED_ITEM_IDENTIFIER_FORMAT, objTagType.TagName, GetIdentifier(arrIdentifiers));
        }

        /// <summary>
        /// Example: tag Item and identifier 42 give the key Item*_*42.
        /// </summary>
        private string GetMapIdentifier(XmlTagType objTagType, string sIdentifier) {
            return string.Format(CONST_S_TAGGED_ITEM_IDENTIFIER_FORMAT, objTagType.TagName, sIdentifier);
        }
    }
}
