/*
 * Declares the contract of an xml file database of item nodes, each identified by the attribute or
 * attributes its XmlTagType names. Items are saved, found, removed, listed or walked through node
 * or reader callbacks, and changes are committed or abandoned. SingleMultiLevelXmlDB edits a
 * listed item and passes it back to SaveNode to write it.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Runs on each item node found, with readers on the item's ancestors.
    /// </summary>
    public delegate void XmlNodeExecutionHandler(XmlNode objNode, IList<XmlReader> lstParentReaders);

    /// <summary>
    /// Runs on a reader positioned on each item found, with readers on the item's ancestors.
    /// </summary>
    public delegate void XmlReaderExecutionHandler(XmlReader objReader, IList<XmlReader> lstParentReaders);

    /// <summary>
    /// An xml file database: see AXmlDB.
    /// </summary>
    public interface IXmlDB
    {
        void SaveNode(XmlNode objNode);
        /// <summary>
        /// Array overloads take one value per identifier attribute, for items keyed by several
        /// attributes; single-string overloads serve items keyed by one.
        /// </summary>
        void RemoveNode(String[] arrIdentifiers);
        void RemoveNode(String sIdentifier);
        void RemoveNode(XmlNode objNode);
        /// <summary>
        /// SingleMultiLevelXmlDB overrides this overload. A first-level tag type removes the item
        /// itself, while a deeper tag type removes the matching descendant and saves the item that
        /// held it.
        /// </summary>
        void RemoveNode(XmlTagType objTagType, String sIdentifier);
        void RemoveNode(XmlTagType objTagType, String[] arrIdentifiers);
        XmlReader GetNodeReader(XmlTagType objTagType, String sIdentifier);
        XmlReader GetNodeReader(XmlTagType objTagType, String[] arrIdentifiers);
        XmlReader GetNodeReader(String sIdentifier);
        XmlReader GetNodeReader(String[] arrIdentifiers);
        XmlNode GetNode(XmlTagType objTagType, String sIdentifier);
        XmlNode GetNode(XmlTagType objTagType, String sIdentifier, Boolean bUseCache);
        XmlNode GetNode(XmlTagType objTagType, String[] arrIdentifiers);
        XmlNode GetNode(String sIdentifier);
        XmlNode GetNode(String[] arrIdentifiers);
        /// <summary>
        /// The count is passed by ref, so the implementation can update the caller's variable
        /// across successive calls.
        /// </summary>
        List<XmlNode> GetAllNodes(Int32 iStartPosition, Int32 iEndPosition, ref Int32 iTotalAlreadyRead);
        /// <summary>
        /// Takes attribute names and regular expressions side by side, one pattern per attribute.
        /// </summary>
        List<XmlNode> GetAllNodes(String[] arrAttributes, Regex[] arrSearchValues);
        List<XmlNode> GetAllNodes();
        List<XmlNode> GetAllNodes(Boolean bUseCache);
        /// <summary>
        /// Callbacks run once per item found, in the node or reader form of the two delegates
        /// above.
        /// </summary>
        void ExecuteOnAllNodes(XmlNodeExecutionHandler evToExecute);
        void ExecuteOnAllNodes(XmlReaderExecutionHandler evToExecute);
        void ExecuteOnAllNodes(String[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute);
        void ExecuteOnAllNodes(String[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute);
        Int32 GetFirstLevelChildrenCount();
        void Reset();
        void Commit();
        /// <summary>
        /// This overload lets the caller ask for a backup before the write.
        /// </summary>
        void Commit(Boolean bBackupFirst);
        void Abort();
        DateTime GetDatabaseLastModificationDate();
        Boolean IsDatabaseCreated();
        Int32 GetTotalChangesCount();
    }
}
