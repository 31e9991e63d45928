using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Abstract class for an Xml database
    /// </summary>
    public abstract class AXmlDB : IXmlDB
    {
        #region private static fields
        /// <summary>
        /// Document used to create nodes
        /// </summary>
        private static XmlDocument _objDocument = new XmlDocument();

        /// <summary>
        /// Object used to lock xml streams when reading them.
        /// </summary>
        private static readonly Object _objStreamLocker = new Object();

        /// <summary>
        /// Cache with the contents of the xml files indexed by their path.
        /// </summary>
        private static CacheManager<String, Byte[]> _mapStreamByFile = new CacheManager<String, Byte[]>(256);
        #endregion

        #region Constants
        /// <summary>
        /// Character used to separate identifier tags
        /// </summary>
        protected const Char CONST_C_IDENTIFIER_SEPARATOR = '_';

        /// <summary>
        /// Format used to store dates in the xml data.
        /// </summary>
        private const String CONST_S_DATETIME_FORMAT = "yyyyMMddHHmmss";
        #endregion

        #region public Methods
        #region Abstract methods
        /// <summary>
        /// Marks for save the xml node corresponding to the given parameters with the specified attribute tags as its identifier.
        /// The node is updated if it already exists or added if it does not.
        /// </summary>
        /// <param name="objNode">Node to save.</param>
        public abstract void SaveNode(XmlNode objNode);

        /// <summary>
        /// Makes for deletion of all the nodes with the given combination of identifiers and tags.
        /// </summary>
        /// <param name="arrIdentifiers">
        /// Array containing the identifiers of the nodes to delete. Each identifier contains the value of the attribute tags separated by a
        /// underscore(<value>
        /// <see cref="AXmlDB.CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ).
        /// </param>
        public abstract void RemoveNode(String[] arrIdentifiers);

        /// <summary>
        /// Makes for deletion the nodes with the given identifier and tags. 
        /// The identifier contains the value of the attribute tags separated by a
        /// underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ).
        /// </summary>
        /// <param name="sIdentifier">Identifier of the node to delete.</param>
        public abstract void RemoveNode(String sIdentifier);

        /// <summary>
        /// Deletes the given XmlNode node from the xml database. This invalidates the given node.
        /// </summary>
        /// <param name="objNode">
        /// XmlNode to delete.
        /// </param>
        public abstract void RemoveNode(XmlNode objNode);

        /// <summary>
        /// Makes for deletion the nodes with the given identifier and tags. 
        /// The identifier contains the value of the attribute tags separated by a
        /// underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ).
        /// </summary>
        /// <param name="sIdentifier">Identifier of the node to delete.</param>
        /// <param name="objTagType">Tag used to identify the node.</param>
        public abstract void RemoveNode(XmlTagType objTagType, String sIdentifier);

        /// <summary>
        /// Makes for deletion all the nodes with the given combination of identifiers and tags.
        /// </summary>
        /// <param name="arrIdentifiers">
        /// Array containing the identifiers of the nodes to delete. Each identifier contains the value of the attribute tags separated by a
        /// underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ).
        /// </param>
        /// <param name="objTagType">Tag used to identify the node.</param>
        public abstract void RemoveNode(XmlTagType objTagType, String[] arrIdentifiers);

        /// <summary>
        /// Gets the XmlReader corresponding to the subtree of the xmlnode corresponding to the given identifier and tags. 
        /// The reader is positioned on the specified node.
        /// The caller is responsible for closing the given reader.
        /// </summary>
        /// <param name="objTagType">TagType used to identify the nodes.</param>
        /// <param name="sIdentifier">
        /// Identifier of the node node to search for. If a node is found a reader is returned. Each identifier is a concatenation of the tags
        /// separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node. 
        /// </param>
        /// <returns> The XmlReader object found or null if the given node was not found.</returns>
        public abstract XmlReader GetNodeReader(XmlTagType objTagType, String sIdentifier);

        /// <summary>
        /// Gets the XmlReader corresponding to the subtree of the xmlnode corresponding to the given identifier and tags. 
        /// The reader is positioned on the specified node.
        /// The caller is responsible for closing the given reader.
        /// </summary>
        /// <param name="arrIdentifiers">
        /// Array containing the values of the identifier tags of the node to search for. If a node is found a reader is returned. 
        /// Each identifier is a concatenation of the tags separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node. 
        /// </param>
        /// <param name="objTagType">TagType used to identify the nodes.</param>
        /// <returns>The XmlReader object found or null if the given node was not found.</returns>
        public abstract XmlReader GetNodeReader(XmlTagType objTagType, String[] arrIdentifiers);

        /// <summary>
        /// Gets the XmlReader corresponding to the subtree of the xmlnode corresponding to the given identifier and tags. 
        /// The reader is positioned on the specified node.
        /// The caller is responsible for closing the given reader.
        /// </summary>
        /// <param name="sIdentifier">
        /// Identifier of the node node to search for. If a node is found a reader is returned. Each identifier is a concatenation of the tags
        /// separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node. 
        /// </param>
        /// <returns>The XmlReader object found or null if the given node was not found.</returns>
        public abstract XmlReader GetNodeReader(String sIdentifier);

        /// <summary>
        /// Gets the XmlReader corresponding to the subtree of the xmlnode corresponding to the given identifier and tags. 
        /// The reader is positioned on the specified node.
        /// The caller is responsible for closing the given reader.
        /// </summary>
        /// <param name="arrIdentifiers">
        /// Array containing the values of the identifier tags of the node to search for. If a node is found a reader is returned. 
        /// Each identifier is a concatenation of the tags separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node. 
        /// </param>
        /// <returns>The XmlReader object found or null if the given node was not found.</returns>
        public abstract XmlReader GetNodeReader(String[] arrIdentifiers);

        /// <summary>
        /// Retrieves the node corresponding to the given identifier and tags.
        /// </summary>
        /// <param name="objTagType">TagType used to identify the nodes.</param>
        /// <param name="sIdentifier">
        /// Identifier of the node node to search for. Each identifier is a concatenation of the
        /// tags separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node.
        /// </param>
        /// <returns>
        /// The node with the given identifier and tag type if it exists, or null otherwise.
        /// </returns>
        public abstract XmlNode GetNode(XmlTagType objTagType, String sIdentifier);

        /// <summary>
        /// Retrieves the node corresponding to the given identifier and tags.
        /// </summary>
        /// <param name="objTagType">TagType used to identify the nodes.</param>
        /// <param name="sIdentifier">
        /// Identifier of the node node to search for. Each identifier is a concatenation of the
        /// tags separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node.
        /// </param>
        /// <param name="bUseCache">True to use the cache or false otherwise.</param>
        /// <returns>
        /// The node with the given identifier and tag type if it exists, or null otherwise.
        /// </returns>
        public abstract XmlNode GetNode(XmlTagType objTagType, String sIdentifier, Boolean bUseCache);

        /// <summary>
        /// Retrieves the node corresponding to the given identifier and tags.
        /// </summary>
        /// <param name="objTagType">TagType used to identify the nodes.</param>
        /// <param name="arrIdentifiers">
        /// Array containing the values of the identifier tags of the node to search for. 
        /// Each identifier is a concatenation of the tags separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node. 
        /// </param>
        /// <returns>
        /// The node node with the given identifier and tag type if it exists, or null otherwise.
        /// </returns>
        public abstract XmlNode GetNode(XmlTagType objTagType, String[] arrIdentifiers);

        /// <summary>
        /// Retrieves the node corresponding to the given identifier and tags.
        /// </summary>
        /// <param name="sIdentifier">
        /// Identifier of the node node to search for. Each identifier is a concatenation of the
        /// tags separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node.
        /// </param>
        /// <returns>
        /// The XmlNode with the given identifier and tag type if it exists, or null otherwise.
        /// </returns>
        public abstract XmlNode GetNode(String sIdentifier);

        /// <summary>
        /// Retrieves the node corresponding to the given identifier and tags.
        /// </summary>
        /// <param name="arrIdentifiers">
        /// Array containing the values of the identifier tags of the node to search for. Each identifier is a concatenation of the tags
        /// separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node. 
        /// </param>
        /// <returns>
        /// The XmlNode with the given identifier and tag type if it exists, or null otherwise.
        /// </returns>
        public abstract XmlNode GetNode(String[] arrIdentifiers);

        /// <summary>
        /// Retrieves from the given xml document the nodes with the given tag type. 
        /// </summary>
        /// <param name="iStartPosition">Position of the first element to read.</param>
        /// <param name="iEndPosition">Position of the last element to read.</param>
        /// <param name="iTotalAlreadyRead">
        /// Total number of nodes already read from the document. If method is called multiple times after partially reading a document.
        /// Returns the resulting number of nodes after reading (maintaining previous value) .
        /// </param>
        /// <returns>
        /// List with the nodes of the specified tag or empty list if no nodes were found.
        /// </returns>
        public abstract List<XmlNode> GetAllNodes(Int32 iStartPosition, Int32 iEndPosition, ref Int32 iTotalAlreadyRead);

        /// <summary>
        /// Retrieves from the given xml document the values of the attributes in the arrAttributes corresponding to the nodes with the given tag type
        /// that match the arrSearchValues.
        /// </summary>
        /// <param name="arrAttributes">Array with the attributes names.</param>
        /// <param name="arrSearchValues">Array with the values of the attributes to search.</param>
        /// <returns>List with the XmlNodes that match the given condition.</returns>
        public abstract List<XmlNode> GetAllNodes(String[] arrAttributes, Regex[] arrSearchValues);

        /// <summary>
        /// Retrieves from the xml database all document with the tag type.
        /// </summary>
        /// <returns>
        /// List with all the nodes of the given tag type or an empty list if no nodes were found.
        /// </returns>
        public abstract List<XmlNode> GetAllNodes();

        /// <summary>
        /// Retrieves from the xml database all document with the tag type.
        /// </summary>
        /// <param name="bUseCache">True to use the cache or false otherwise.</param>
        /// <returns>List with all the nodes of the given tag type or an empty list if no nodes were found.</returns>
        public abstract List<XmlNode> GetAllNodes(Boolean bUseCache);

        /// <summary>
        /// Executes the given nodes on all the nodes with the given tag type.
        /// </summary>
        /// <param name="evToExecute">Event to execute on each node of the xml database.</param>
        public abstract void ExecuteOnAllNodes(XmlNodeExecutionHandler evToExecute);

        /// <summary>
        /// Executes a XmlTextReader element on top of all the elements with the given tag type.
        /// </summary>
        /// <param name="evToExecute">
        /// Event to execute on all the elements with the given tag type. 
        /// </param>
        /// <remarks>
        /// The textreader should be closed after the delegate has finished its work.
        /// </remarks>
        public abstract void ExecuteOnAllNodes(XmlReaderExecutionHandler evToExecute);

        /// <summary>
        /// Executes the given event on the nodes that have the given attributes with the given expected values.
        /// </summary>
        /// <param name="arrAttributes">Array containing the attributes names to check.</param>
        /// <param name="arrSearchValues">Array containing the values that the attributes should have.</param>
        /// <param name="evToExecute">Event to execute on the nodes that were found.</param>
        public abstract void ExecuteOnAllNodes(String[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute);

        /// <summary>
        /// Executes the given event on the nodes that have the given attributes with the given expected values.
        /// </summary>
        /// <param name="arrAttributes">Array containing the attributes names to check.</param>
        /// <param name="arrSearchValues">Array containing the values that the attributes should have.</param>
        /// <param name="evToExecute">Event to execute on the nodes that were found.</param>
        public abstract void ExecuteOnAllNodes(String[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute);

        /// <summary>
        /// Gets the number of element in the database root, with tag type. This number for instance allows to number objects in a list that have no id.
        /// </summary>
        /// <returns>An integer with the number of first level elements in the root.</returns>
        public abstract Int32 GetFirstLevelChildrenCount();

        /// <summary>
        /// Resets the database to its original state.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Commits the changes of the current database to the physical xml by writing to physical file.
        /// </summary>
        /// <param name="bBackupFirst">Value indicating true to back up the file first or false otherwise.
        /// <remarks>
        /// Typically an implementation of the backup is a simple file copy,
        /// therefore if the operation cannot be done this shouldn't prevent to commit the document,
        /// in the worst case another backup is overriden.
        /// Implementors are thus advised to use the method <see cref="TryBackup"/>.
        /// </remarks></param>
        /// <exception cref="IOException">If the database cannot be written in the physical device.</exception>
        public abstract void Commit(Boolean bBackupFirst);

        /// <summary>
        /// Aborts the transaction reverting the database to its last commited state without saving.
        /// </summary>
        public abstract void Abort();

        /// <summary>
        /// Gets the last modification date of the given xml database.
        /// </summary>
        /// <returns></returns>
        public abstract DateTime GetDatabaseLastModificationDate();

        /// <summary>
        /// Gets a value indicating whether the database has been created since its last modification.
        /// </summary>
        /// <returns>True, if the database has been created or false otherwise.</returns>
        public abstract Boolean IsDatabaseCreated();

        /// <summary>
        /// Gets the total number of changes since the data management is created. 
        /// </summary>
        /// <returns></returns>
        public abstract Int32 GetTotalChangesCount();
        #endregion
        #region Static methods
        /// <summary>
        /// Reads an xml reader positioned in a node into an XmlNode object.
        /// </summary>
        /// <param name="objReader">The XmlReader that is positioned on the node to read.</param>
        /// <returns>The XmlNode that was read.</returns>
        public static XmlNode ReadNode(XmlReader objReader)
        {
            Debug.Assert(objReader != null, "The given parameters are null.");

            // Nodes are created on a shared static XmlDocument, which is not thread-safe, so each
            // use of it is locked. Returned nodes belong to that document, not to a caller's own.
            lock (_objDocument)
            {
                return _objDocument.ReadNode(objReader);
            }
        }

        /// <summary>
        /// Reads an xml text reader positioned in an element, creates a new one without subelements 
        /// but with all the attributes, and advances the reader to the next element.
        /// </summary>
        /// <param name="objReader">The XmlReader that is positioned on the element to read.</param>
        /// <returns>The XmlElement that was read.</returns>
        public static XmlElement CreateNodeWithAttributes(XmlReader objReader)
        {
            XmlElement objNewElement = CreateNewEmptyElement(objReader.Name);

            // Copy all the attributes of the node.
            for (Int32 iCount = 0; iCount < objReader.AttributeCount; iCount++)
            {
                objReader.MoveToAttribute(iCount);
                lock (_objDocument)
                {
                    XmlAttribute objNewAttribute = _objDocument.CreateAttribute(objReader.Name);
                    objNewAttribute.Value = objReader.Value;
                    objNewElement.Attributes.Append(objNewAttribute);
                }
            }
            // Go back to the element.
            objReader.MoveToElement();

            return objNewElement;
        }

        /// <summary>
        /// Creates a new xml reader with only the attributes from the given xml reader 
        /// but without any subelements.
        /// Advances the xml reader to the next element.
        /// The returned XmlReader should not be used further and therefore closed immediately.
        /// </summary>
        /// <param name="objReader">The XmlReader that is positioned on the element to read.</param>
        /// <returns>The new XmlReader that was created.</returns>
        public static XmlReader CreateAttributesXmlReader(XmlReader objReader)
        {
            return GetReaderFromNode(CreateNodeWithAttributes(objReader));
        }

        /// <summary>
        /// Creates a new <value>XmlElement</value> with the given name of the element.
        /// The created <value>XmlElement</value> is only visible to the creator of the element until
        /// is it appended to the visible document with the method
        /// <see cref="XmlNode.AppendChild">AppendChild</see>
        /// .
        /// </summary>
        /// <param name="sName">Name of the node to create.
        /// </param>
        /// <returns> The X<code>XmlElement</code>.
        /// </returns>
        public static XmlElement CreateNewEmptyElement(String sName)
        {
            Debug.Assert(sName != null);
            lock (_objDocument)
            {
                return _objDocument.CreateElement(sName);
            }
        }

        /// <summary>
        /// Creates a new empty element and appends the element to the specified node.
        /// Recommended only if you need to append data from different sources or you do not
        /// know the source xml reader in advance.
        /// </summary>
        /// <param name="sName">Name of the element to create.</param>
        /// <param name="objParentNode">Parent node in which to insert the new element.</param>
        /// <returns> The XmlElement created.</returns>
        public static XmlElement CreateNewEmptyElement(String sName, XmlNode objParentNode)
        {
            Debug.Assert(sName != null, "sName specified is null or empty");
            Debug.Assert(objParentNode != null, "objParentNode specified is null");

            lock (_objDocument)
            {
                XmlElement objElement = _objDocument.CreateElement(sName);
                objParentNode.AppendChild(objElement);
                return objElement;
            }
        }

        /// <summary>
        /// Creats a new attribute with the given name and with the specified value.
        /// This is only useful if times avoids the effort of adding the attribute directly to the reader.
        /// </summary>
        /// <param name="sName"> Name of the attribute.</param>
        /// <param name="sValue">Value to set in the attribute created.</param>
        /// <returns> 
        /// A new xml attribute object.
        /// </returns>
        private static XmlAttribute CreateAttribute(String sName, String sValue)
        {
            lock (_objDocument)
            {
                XmlAttribute objAttribute = _objDocument.CreateAttribute(sName);
                objAttribute.Value = sValue;
                return objAttribute;
            }
        }

        /// <summary>
        /// Appends an attribute to the given node with the specified name and value.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="sValue">Value of the attribute.</param>
        public static void AppendStringAttribute(XmlNode objNode, String sAttName, String sValue)
        {
            // Line breaks are removed on append, but SetStringAttribute writes existing attributes
            // without this stripping.
            XmlAttribute objAttribute = CreateAttribute(sAttName, sValue.Replace("\r", string.Empty).Replace("\n", string.Empty));
            objNode.Attributes.Append(objAttribute);
        }

        /// <summary>
        /// Appends an attribute of type boolean to the given node with the specified name and value.
        /// The value of the attribute is saved as "True" or "False".
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="bValue">Value of the attribute.</param>
        public static void AppendBooleanAttribute(XmlNode objNode, String sAttName, Boolean bValue)
        {
            XmlAttribute objAttribute = CreateAttribute(sAttName, bValue.ToString(CultureInfo.InvariantCulture));
            objNode.Attributes.Append(objAttribute);
        }

        /// <summary>
        /// Appends an attribute of type integer to the given node with the specified name and value.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="iValue">Value of the attribute.</param>
        public static void AppendIntegerAttribute(XmlNode objNode, String sAttName, Int32 iValue)
        {
            XmlAttribute objAttribute = CreateAttribute(sAttName, iValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
            objNode.Attributes.Append(objAttribute);
        }

        /// <summary>
        /// Appends an attribute of type double to the given node with the specified name and value.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="dValue">Value of the attribute.</param>
        public static void AppendDoubleAttribute(XmlNode objNode, String sAttName, Double dValue)
        {
            XmlAttribute objAttribute = CreateAttribute(sAttName, dValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
            objNode.Attributes.Append(objAttribute);
        }

        /// <summary>
        /// Appends an attribute of type long to the given node with the specified name and value.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="lValue">Value of the attribute.</param>
        public static void AppendLongAttribute(XmlNode objNode, String sAttName, Int64 lValue)
        {
            XmlAttribute objAttribute = CreateAttribute(sAttName, lValue.ToString(CultureInfo.InvariantCulture.NumberFormat));
            objNode.Attributes.Append(objAttribute);
        }

        /// <summary>
        /// Appends an attribute of type DateTime to the given node with the specified name and value.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="dtValue">Value of the attribute.</param>
        public static void AppendDateTimeAttribute(XmlNode objNode, String sAttName, DateTime dtValue)
        {
            XmlAttribute objAttribute = CreateAttribute(sAttName, ConvertDateToString(dtValue));
            objNode.Attributes.Append(objAttribute);
        }

        /// <summary>
        /// Converts a datetime to a string in the format used in xml data.
        /// </summary>
        /// <param name="dtValue">Value of the datetime.</param>
        /// <returns>The string that corresponds to the given date.</returns>
        public static String ConvertDateToString(DateTime dtValue)
        {
            // Values are stored in UTC with second precision. Milliseconds and the Kind are lost,
            // so a round trip through the getters does not give back an identical value.
            return dtValue.ToUniversalTime().ToString(CONST_S_DATETIME_FORMAT);
        }

        /// <summary>
        /// Sets an attribute:
        /// <br>- The attribute does not exist and is created.</br>
        /// <br>- The attribute exist and the value is replaced.</br>
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="sValue">Value of the attribute.</param>
        public static void SetStringAttribute(XmlNode objNode, String sAttName, String sValue)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                objNode.Attributes[sAttName].Value = sValue;
            }
            else
            {
                AppendStringAttribute(objNode, sAttName, sValue);
            }
        }

        /// <summary>
        /// Sets an attribute of type Boolean:
        /// <br>- The attribute does not exist and is created.</br>
        /// <br>- The attribute exist and the value is replaced.</br>
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="bValue">Value of the attribute.</param>
        public static void SetBooleanAttribute(XmlNode objNode, String sAttName, Boolean bValue)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                objNode.Attributes[sAttName].Value = bValue.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                AppendBooleanAttribute(objNode, sAttName, bValue);
            }
        }

        /// <summary>
        /// Sets an attribute of type integer:
        /// <br>- The attribute does not exist and is created.</br>
        /// <br>- The attribute exist and the value is replaced.</br>
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="iValue">Value of the attribute.</param>
        public static void SetIntegerAttribute(XmlNode objNode, String sAttName, Int32 iValue)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                objNode.Attributes[sAttName].Value = iValue.ToString(CultureInfo.InvariantCulture.NumberFormat);
            }
            else
            {
                AppendIntegerAttribute(objNode, sAttName, iValue);
            }
        }

        /// <summary>
        /// Sets an attribute of type double:
        /// <br>- The attribute does not exist and is created.</br>
        /// <br>- The attribute exist and the value is replaced.</br>
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="dValue">Value of the attribute.</param>
        public static void SetDoubleAttribute(XmlNode objNode, String sAttName, Double dValue)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                objNode.Attributes[sAttName].Value = dValue.ToString(CultureInfo.InvariantCulture.NumberFormat);
            }
            else
            {
                AppendDoubleAttribute(objNode, sAttName, dValue);
            }
        }

        /// <summary>
        /// Sets an attribute of type datetime:
        /// <br>- The attribute does not exist and is created.</br>
        /// <br>- The attribute exist and the value is replaced.</br>
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <param name="dtValue">Value of the attribute.</param>
        public static void SetDateTimeAttribute(XmlNode objNode, String sAttName, DateTime dtValue)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                objNode.Attributes[sAttName].Value = dtValue.ToUniversalTime().ToString(CONST_S_DATETIME_FORMAT);
            }
            else
            {
                AppendDateTimeAttribute(objNode, sAttName, dtValue);
            }
        }

        /// <summary>
        /// Gets the value of an attribute and its value from the given node.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <returns>A string with the value of the given attribute.</returns>
        public static String GetStringAttribute(XmlNode objNode, String sAttName)
        {
            // A missing attribute throws NullReferenceException. Use the Optional variants for
            // attributes that may be absent.
            return objNode.Attributes[sAttName].Value;
        }

        /// <summary>
        /// Gets the value of an attribute and its value from the given node.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <returns>A long with the value of the given attribute.</returns>
        public static Int64 GetLongAttribute(XmlNode objNode, String sAttName)
        {
            return Int64.Parse(objNode.Attributes[sAttName].Value, CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Gets the value of an attribute and its value from the given node.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <returns>A boolean with the value of the given attribute.</returns>
        public static Boolean GetBooleanAttribute(XmlNode objNode, String sAttName)
        {
            // Accepts "True" or "False" in any case, as written by AppendBooleanAttribute.
            return Boolean.Parse(objNode.Attributes[sAttName].Value);
        }

        /// <summary>
        /// Gets the value of an attribute and its value from the given node.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <returns>An integer with the value of the given attribute.</returns>
        public static Int32 GetIntegerAttribute(XmlNode objNode, String sAttName)
        {
            return Int32.Parse(objNode.Attributes[sAttName].Value, CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Gets the value of an attribute and its value from the given node.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <returns>An integer with the value of the given attribute.</returns>
        public static Double GetDoubleAttribute(XmlNode objNode, String sAttName)
        {
            return Double.Parse(objNode.Attributes[sAttName].Value, CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Gets the value of an attribute and its value from the given node.
        /// </summary>
        /// <param name="objNode"> The node to append the attribute to.</param>
        /// <param name="sAttName">Name of the attribute.</param>
        /// <returns>A datetime with the value of the given attribute.</returns>
        public static DateTime GetDatetimeAttribute(XmlNode objNode, String sAttName)
        {
            // The text was written in UTC, so the result is parsed as UTC with Kind Utc, as in
            // GetOptionalDateTimeAttribute.
            return DateTime.ParseExact(objNode.Attributes[sAttName].Value, CONST_S_DATETIME_FORMAT,
                CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }


        /// <summary>
        /// Gets the value of an optional attribute of the node. 
        /// If the attribute does not exist the default value is returned.
        /// </summary>
        /// <param name="objNode">Node with the attribute to get.</param>
        /// <param name="sAttName">Name of the attribute to search.</param>
        /// <param name="sDefault">The default value to return if the attribute does not exist.</param>
        /// <returns></returns>
        public static String GetOptionalStringAttribute(XmlNode objNode, String sAttName, String sDefault)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                return GetStringAttribute(objNode, sAttName);
            }
            return sDefault;
        }

        /// <summary>
        /// Gets the value of an optional attribute of the node. 
        /// If the attribute does not exist or cannot be parsed the default value is returned.
        /// </summary>
        /// <param name="objNode">Node with the attribute to get.</param>
        /// <param name="sAttName">Name of the attribute to search.</param>
        /// <param name="bDefault">The default value to return if the attribute does not exist.</param>
        /// <returns></returns>
        public static Boolean GetOptionalBooleanAttribute(XmlNode objNode, String sAttName, Boolean bDefault)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                Boolean bResult = bDefault;
                if (Boolean.TryParse(objNode.Attributes[sAttName].Value, out bResult))
                {
                    return bResult;
                }
            }
            return bDefault;
        }

        /// <summary>
        /// Gets the value of an optional attribute of the node. 
        /// If the attribute does not exist or cannot be parsed the default value is returned.
        /// </summary>
        /// <param name="objNode">Node with the attribute to get.</param>
        /// <param name="sAttName">Name of the attribute to search.</param>
        /// <param name="iDefault">The default value to return if the attribute does not exist.</param>
        /// <returns></returns>
        public static Int32 GetOptionalIntegerAttribute(XmlNode objNode, String sAttName, Int32 iDefault)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                Int32 iResult = iDefault;
                // NumberStyles.Float accepts exponents and decimal points, but a value with a
                // fractional part still fails and falls back to the default.
                if (Int32.TryParse(objNode.Attributes[sAttName].Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out iResult))
                {
                    return iResult;
                }
            }
            return iDefault;
        }

        /// <summary>
        /// Gets the value of an optional attribute of the node. 
        /// If the attribute does not exist or cannot be parsed the default value is returned.
        /// </summary>
        /// <param name="objNode">Node with the attribute to get.</param>
        /// <param name="sAttName">Name of the attribute to search.</param>
        /// <param name="lDefault">The default value to return if the attribute does not exist.</param>
        /// <returns></returns>
        public static Int64 GetOptionalLongAttribute(XmlNode objNode, String sAttName, Int64 lDefault)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                Int64 lResult = lDefault;
                if (Int64.TryParse(objNode.Attributes[sAttName].Value, (NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite), CultureInfo.InvariantCulture.NumberFormat, out lResult))
                {
                    return lResult;
                }
            }
            return lDefault;
        }

        /// <summary>
        /// Gets the value of an optional attribute of the node. 
        /// If the attribute does not exist or cannot be parsed the default value is returned.
        /// </summary>
        /// <param name="objNode">Node with the attribute to get.</param>
        /// <param name="sAttName">Name of the attribute to search.</param>
        /// <param name="dDefault">The default value to return if the attribute does not exist.</param>
        /// <returns></returns>
        public static Double GetOptionalDoubleAttribute(XmlNode objNode, String sAttName, Double dDefault)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                Double dResult = dDefault;
                if (Double.TryParse(objNode.Attributes[sAttName].Value, (NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowThousands | NumberStyles.AllowTrailingSign | NumberStyles.AllowTrailingWhite), CultureInfo.InvariantCulture.NumberFormat, out dResult))
                {
                    return dResult;
                }
            }
            return dDefault;
        }

        /// <summary>
        /// Gets the value of an optional attribute of the node. 
        /// If the attribute does not exist or cannot be parsed the default value is returned.
        /// </summary>
        /// <param name="objNode">Node with the attribute to get.</param>
        /// <param name="sAttName">Name of the attribute to search.</param>
        /// <param name="dtDefault">The default value to return if the attribute does not exist.</param>
        /// <returns></returns>
        public static DateTime GetOptionalDateTimeAttribute(XmlNode objNode, String sAttName, DateTime dtDefault)
        {
            if (objNode.Attributes[sAttName] != null)
            {
                DateTime dtResult = dtDefault.ToUniversalTime();
                if (DateTime.TryParseExact(objNode.Attributes[sAttName].Value, CONST_S_DATETIME_FORMAT, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal, out dtResult))
                {
                    // With AssumeUniversal the parse returns local time, and this converts it back
                    // to UTC. The default value, by contrast, is returned unconverted.
                    return dtResult.ToUniversalTime();
                }
            }
            return dtDefault;
        }

        /// <summary>
        /// Gets the identifier of a node from a set of identifier attribute tags and their values:
        /// The length of this identifier list is the length of identifier attributes + 1.
        /// in the element, conforming the unique id of the node.
        /// </summary>  
        /// <param name="arrIdentifiers">
        /// Array containing the identifiers of the nodes to delete. Each identifier contains the value of the attribute tags separated by a
        /// underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ).
        /// </param>
        /// <returns>String with the identifier.</returns>
        public static String GetIdentifier(String[] arrIdentifiers)
        {
            // For example, {"A","7"} becomes "A_7". A value that contains '_' makes different
            // identifier tuples produce the same string.
            StringBuilder objStringBuilder = new StringBuilder();
            foreach (String sValue in arrIdentifiers)
            {
                objStringBuilder.Append(sValue);
                objStringBuilder.Append(CONST_C_IDENTIFIER_SEPARATOR);
            }
            // The trailing separator is removed. With an empty array the length is 0, so the
            // Remove call throws.
            objStringBuilder.Remove(objStringBuilder.Length - 1, 1);
            return objStringBuilder.ToString();
        }

        /// <summary>
        /// Gets the identifier of a node from a reader positioned on the node using a set of identifier attribute tags:
        /// The length of this identifier list is the length of identifier attributes.
        /// in the element, conforming the unique id of the node.
        /// </summary>  
        /// <param name="objReader">
        /// Xml reader.
        /// </param>
        /// <param name="arrIdentifierAttributeTag">
        /// Array containing the attribute tags for the nodes to delete. Each identifier contains the value of the attribute tags separated by a
        /// underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ).
        /// </param>
        /// <returns>String with the identifier.</returns>
        public static String GetIdentifier(XmlReader objReader, String[] arrIdentifierAttributeTag)
        {
            StringBuilder objStringBuilder = new StringBuilder();
            foreach (String sTag in arrIdentifierAttributeTag)
            {
                // A missing attribute contributes nothing, so "A" with a missing second tag gives
                // "A_".
                objStringBuilder.Append(objReader[sTag]);
                objStringBuilder.Append(CONST_C_IDENTIFIER_SEPARATOR);
            }
            objStringBuilder.Remove(objStringBuilder.Length - 1, 1);
            return objStringBuilder.ToString();
        }

        /// <summary>
        /// Gets the identifier of a node from an xml node and a set of identifier attribute tags:
        /// The length of this identifier list is the length of identifier attributes.
        /// in the element, conforming the unique id of the node.
        /// </summary>  
        /// <param name="objNode">
        /// Xml node.
        /// </param>
        /// <param name="arrIdentifierAttributeTag">
        /// Array containing the attribute tags for the nodes to delete. Each identifier contains the value of the attribute tags separated by a
        /// underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ).
        /// </param>
        /// <returns>String with the identifier.</returns>
        public static String GetIdentifier(XmlNode objNode, String[] arrIdentifierAttributeTag)
        {
            StringBuilder objStringBuilder = new StringBuilder();
            foreach (String sTag in arrIdentifierAttributeTag)
            {
                // Unlike the reader overload, a missing attribute here throws
                // NullReferenceException.
                objStringBuilder.Append(objNode.Attributes[sTag].Value);
                objStringBuilder.Append(CONST_C_IDENTIFIER_SEPARATOR);
            }
            objStringBuilder.Remove(objStringBuilder.Length - 1, 1);
            return objStringBuilder.ToString();
        }

        /// <summary>
        /// Executes the given element on the given subtree items.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, XmlNodeExecutionHandler evToExecute)
        {
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag); bFound; bFound = ReadNextSibling(objSubtreeReader))
            {
                XmlReader objReader = objSubtreeReader.ReadSubtree();
                objReader.Read();
                XmlNode objNode = ReadNode(objReader);
                evToExecute(objNode, null);
                objReader.Close();
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given element on the given subtree items and all their childrens.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtreeAndChildren(XmlReader objSubtreeReader, String sItemTag, XmlNodeExecutionHandler evToExecute, IList<XmlReader> lstParentReaders)
        {
            // Recursive walk. Each item's node goes to the callback together with readers holding
            // its ancestors' attributes, and the same tag is then searched inside the item. The
            // EndElement check stops ReadNextSibling from reporting a closing tag as another item.
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag) && objSubtreeReader.NodeType != XmlNodeType.EndElement; bFound; bFound = ReadNextSibling(objSubtreeReader) && objSubtreeReader.NodeType != XmlNodeType.EndElement)
            {
                XmlReader objReader = objSubtreeReader.ReadSubtree();
                objReader.Read();
                // Must run before ReadNode below. ReadNode consumes the element, while this call
                // only copies the attributes from the current position and leaves the reader on
                // the element.
                XmlReader objAttributesReader = CreateAttributesXmlReader(objReader);
                XmlNode objNode = ReadNode(objReader);

                // The parent list is shared through the whole walk; each entry added for a nested
                // item is removed once its children are done, so items see only their ancestors.
                evToExecute(objNode, lstParentReaders);

                // After ReadNode the reader has moved past the item, so this checks whatever node
                // follows it rather than the item itself.
                if (!objReader.IsEmptyElement)
                {
                    lstParentReaders.Add(objAttributesReader);
                    DoExecuteOnSubtreeAndChildren(objReader, sItemTag, evToExecute, lstParentReaders);
                    lstParentReaders.RemoveAt(lstParentReaders.Count - 1);
                }
                objReader.Close();
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given event on the given subtree items.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, XmlReaderExecutionHandler evToExecute)
        {
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag); bFound; bFound = ReadNextSibling(objSubtreeReader))
            {
                XmlReader objTempReader = objSubtreeReader.ReadSubtree();
                objTempReader.Read();

                XmlReader objReader = objTempReader.ReadSubtree();
                objReader.Read();

                evToExecute(objTempReader, null);
                objTempReader.Close();
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given event on the given subtree items and all their childrens.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtreeAndChildren(XmlReader objSubtreeReader, String sItemTag, XmlReaderExecutionHandler evToExecute, IList<XmlReader> lstParentReaders)
        {
            // Reader variant of the recursive walk. The callback receives the item's own subtree
            // reader and may advance it, which changes where the recursive search into the
            // children begins.
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag) && objSubtreeReader.NodeType != XmlNodeType.EndElement; bFound; bFound = ReadNextSibling(objSubtreeReader) && objSubtreeReader.NodeType != XmlNodeType.EndElement)
            {
                XmlReader objReader = objSubtreeReader.ReadSubtree();
                objReader.Read();
                XmlReader objAttributesReader = CreateAttributesXmlReader(objReader);

                // Guards against a reader left on some other element after the descent.
                if (objReader.Name.Equals(sItemTag))
                {
                    evToExecute(objReader, lstParentReaders);
                }
                if (!objReader.IsEmptyElement)
                {
                    lstParentReaders.Add(objAttributesReader);
                    DoExecuteOnSubtreeAndChildren(objReader, sItemTag, evToExecute, lstParentReaders);
                    lstParentReaders.RemoveAt(lstParentReaders.Count - 1);
                }
                objReader.Close();
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given event on the given subtree items with the given attribute match
        /// to the given regular expression.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute)
        {
            // Non-recursive filter: an item is passed on when any one of the attribute patterns
            // matches. The attribute value is lowercased, so patterns must be written in lower
            // case.
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag); bFound; bFound = ReadNextSibling(objSubtreeReader))
            {
                Int32 iCount;
                for (iCount = 0; iCount < arrAttributes.Length; iCount++)
                {
                    // Indexing a missing attribute returns null, and such an attribute is treated
                    // as not matching.
                    String sAttValue = objSubtreeReader[arrAttributes[iCount]];
                    if (sAttValue == null)
                    {
                        continue;
                    }
                    Match objMatch = arrSearchValues[iCount].Match(sAttValue.ToLower());
                    if (objMatch.Success)
                    {
                        // The subtree reader is not advanced with Read here, so ReadNode starts on
                        // its initial state, unlike the other walkers.
                        XmlReader objReader = objSubtreeReader.ReadSubtree();
                        XmlNode objNode = ReadNode(objReader);
                        evToExecute(objNode, null);
                        objReader.Close();
                        break;
                    }
                }
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given event on the given subtree items and all their childrens with the given attribute match
        /// to the given regular expression.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtreeAndChildren(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute, IList<XmlReader> lstParentReaders)
        {
            // Recursive filter: an item passes only when all patterns match. This is the opposite
            // of the any-match rule used by the non-recursive variants.
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag) && objSubtreeReader.NodeType != XmlNodeType.EndElement; bFound; bFound = ReadNextSibling(objSubtreeReader) && objSubtreeReader.NodeType != XmlNodeType.EndElement)
            {
                Boolean bValidItem = true;
                for (Int32 iCount = 0; iCount < arrAttributes.Length; iCount++)
                {
                    String sAttValue = objSubtreeReader[arrAttributes[iCount]];
                    Match objMatch = (sAttValue == null) ? Match.Empty : arrSearchValues[iCount].Match(sAttValue.ToLower());
                    if (!objMatch.Success)
                    {
                        bValidItem = false;
                        break;
                    }
                }
                if (bValidItem)
                {
                    XmlReader objReader = objSubtreeReader.ReadSubtree();
                    // The attributes are copied from the outer reader, which is still positioned
                    // on the item, because the new subtree reader has not been read yet.
                    XmlReader objAttributesReader = CreateAttributesXmlReader(objSubtreeReader);
                    XmlNode objNode = ReadNode(objReader);

                    evToExecute(objNode, lstParentReaders);

                    if (!objReader.IsEmptyElement)
                    {
                        lstParentReaders.Add(objAttributesReader);
                        DoExecuteOnSubtreeAndChildren(objReader, sItemTag, arrAttributes, arrSearchValues, evToExecute, lstParentReaders);
                        lstParentReaders.RemoveAt(lstParentReaders.Count - 1);
                    }
                    objReader.Close();
                }
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given event on the given subtree items with the given attribute match
        /// to the given regular expression.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute)
        {
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag); bFound; bFound = ReadNextSibling(objSubtreeReader))
            {
                Int32 iCount;
                for (iCount = 0; iCount < arrAttributes.Length; iCount++)
                {
                    String sAttValue = objSubtreeReader[arrAttributes[iCount]];
                    if (sAttValue == null)
                    {
                        continue;
                    }
                    Match objMatch = arrSearchValues[iCount].Match(sAttValue.ToLower());
                    if (objMatch.Success)
                    {
                        XmlReader objReader = objSubtreeReader.ReadSubtree();
                        evToExecute(objReader, null);
                        objReader.Close();
                        break;
                    }
                }
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given event on the given subtree items and all their childrens with the given attribute match
        /// to the given regular expression.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        private static void DoExecuteOnSubtreeAndChildren(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute, IList<XmlReader> lstParentReaders)
        {
            // Recursive reader variant that uses the any-match rule. The break stops checking
            // patterns once one has fired, so each item is handled at most once.
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag) && objSubtreeReader.NodeType != XmlNodeType.EndElement; bFound; bFound = ReadNextSibling(objSubtreeReader) && objSubtreeReader.NodeType != XmlNodeType.EndElement)
            {
                for (Int32 iCount = 0; iCount < arrAttributes.Length; iCount++)
                {
                    String sAttValue = objSubtreeReader[arrAttributes[iCount]];
                    if (sAttValue == null)
                    {
                        continue;
                    }
                    Match objMatch = arrSearchValues[iCount].Match(sAttValue.ToLower());
                    if (objMatch.Success)
                    {
                        XmlReader objReader = objSubtreeReader.ReadSubtree();
                        XmlReader objAttributesReader = CreateAttributesXmlReader(objSubtreeReader);
                        evToExecute(objReader, lstParentReaders);

                        if (!objReader.IsEmptyElement)
                        {
                            lstParentReaders.Add(objAttributesReader);
                            DoExecuteOnSubtreeAndChildren(objReader, sItemTag, arrAttributes, arrSearchValues, evToExecute, lstParentReaders);
                            lstParentReaders.RemoveAt(lstParentReaders.Count - 1);
                        }
                        objReader.Close();
                        break;
                    }
                }
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Executes the given event on the given subtree items. If the subtree element parameter was specified, all the children of the 
        /// items in the subtree are executed as well.
        /// Children of the children are not executed.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, XmlNodeExecutionHandler evToExecute)
        {
            // This overload always recurses into children, even though the summary suggests
            // otherwise.
            DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, evToExecute, new List<XmlReader>());
        }

        /// <summary>
        /// Executes the given event on the given subtree items. If the subtree element parameter was specified, all the children of the 
        /// items in the subtree are executed as well.
        /// Children of the children are not executed.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        /// <param name="bIncludeSubtree">Value indicating if the children of the items in the subtree should be executed as well.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, XmlNodeExecutionHandler evToExecute, Boolean bIncludeSubtree)
        {
            if (bIncludeSubtree)
            {
                DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, evToExecute, new List<XmlReader>());
                return;
            }
            DoExecuteOnSubtree(objSubtreeReader, sItemTag, evToExecute);
        }

        /// <summary>
        /// Executes the given event on the given subtree items. If the subtree element parameter was specified, all the children of the 
        /// items in the subtree are executed as well.
        /// Children of the children are not executed.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, XmlReaderExecutionHandler evToExecute)
        {
            DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, evToExecute, new List<XmlReader>());

        }

        /// <summary>
        /// Executes the given event on the given subtree items. If the subtree element parameter was specified, all the children of the 
        /// items in the subtree are executed as well.
        /// Children of the children are not executed.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        /// <param name="bIncludeSubtree">Value indicating if the children of the items in the subtree should be executed as well.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, XmlReaderExecutionHandler evToExecute, Boolean bIncludeSubtree)
        {
            if (bIncludeSubtree)
            {
                DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, evToExecute, new List<XmlReader>());
                return;
            }
            DoExecuteOnSubtree(objSubtreeReader, sItemTag, evToExecute);
        }

        /// <summary>
        /// Executes the given event on the given subtree items with the given attribute match
        /// to the given regular expression.
        /// </summary>

        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute)
        {
            DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, arrAttributes, arrSearchValues, evToExecute, new List<XmlReader>());
        }

        /// <summary>
        /// Executes the given event on the given subtree items with the given attribute match
        /// to the given regular expression.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        /// <param name="bIncludeSubtree">Value indicating if the children of the items in the subtree should be executed as well.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlNodeExecutionHandler evToExecute, Boolean bIncludeSubtree)
        {
            if (bIncludeSubtree)
            {
                DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, arrAttributes, arrSearchValues, evToExecute, new List<XmlReader>());
                return;
            }
            DoExecuteOnSubtree(objSubtreeReader, sItemTag, arrAttributes, arrSearchValues, evToExecute);
        }

        /// <summary>
        /// Executes the given event on the given subtree items with the given attribute match
        /// to the given regular expression.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute)
        {
            DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, arrAttributes, arrSearchValues, evToExecute, new List<XmlReader>());
        }

        /// <summary>
        /// Executes the given event on the given subtree items with the given attribute match
        /// to the given regular expression.
        /// </summary>
        /// <param name="objSubtreeReader">Reader positioned in an element, which represents the level of the items in the subtree.</param>
        /// <param name="sItemTag">Tag identifying the item to select from the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        /// <param name="evToExecute">Event to execute on every item.</param>
        /// <param name="bIncludeSubtree">Value indicating if the children of the items in the subtree should be executed as well.</param>
        public static void ExecuteOnSubtree(XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues, XmlReaderExecutionHandler evToExecute, Boolean bIncludeSubtree)
        {
            if (bIncludeSubtree)
            {
                DoExecuteOnSubtreeAndChildren(objSubtreeReader, sItemTag, arrAttributes, arrSearchValues, evToExecute, new List<XmlReader>());
                return;
            }
            DoExecuteOnSubtree(objSubtreeReader, sItemTag, arrAttributes, arrSearchValues, evToExecute);
        }

        /// <summary>
        /// Fills the given array with all the items in the given subtree with the given item the subtree tag specified.
        /// </summary>
        /// <param name="lstNodes">Empty list of nodes to fill with the item in that subtree.</param>
        /// <param name="objSubtreeReader">Xml reader positioned in the iten that contains the next items to parse.</param>
        /// <param name="sItemTag">Tag of the items in the subtree.</param>
        public static void FillFromSubtree(List<XmlNode> lstNodes, XmlReader objSubtreeReader, String sItemTag)
        {
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag); bFound; bFound = ReadNextSibling(objSubtreeReader))
            {
                XmlReader objReader = objSubtreeReader.ReadSubtree();
                objReader.Read();
                lstNodes.Add(ReadNode(objReader));
                objReader.Close();
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Fills the given array with all the items in the given subtree with the given item the subtree tag specified.
        /// </summary>
        /// <param name="lstNodes">List of nodes to fill with the item in that subtree.</param>
        /// <param name="objSubtreeReader">Xml reader positioned in the item that contains the next items to parse.</param>
        /// <param name="sItemTag">Tag of the items in the subtree.</param>
        /// <param name="iStartPosition">Position of the first element to read.</param>
        /// <param name="iLastPosition">Position of the last element to read.</param>
        /// <param name="iTotalAlreadyRead">
        /// Total number of nodes already read from the document. If method is called multiple times after partially reading a document.
        /// Returns the resulting number of nodes after reading (maintaining previous value).
        /// </param>
        public static void FillFromSubtree(List<XmlNode> lstNodes, XmlReader objSubtreeReader, String sItemTag, Int32 iStartPosition, Int32 iLastPosition, ref Int32 iTotalAlreadyRead)
        {
            // Positions are zero-based and inclusive, counted across calls through
            // iTotalAlreadyRead. For example, start 2, last 4 and a count of 0 read the third,
            // fourth and fifth items, and the count then covers every item scanned before the loop
            // stops.
            Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag);
            Int32 iInitPosition = iStartPosition - 1;
            Int32 iEndPosition = iLastPosition + 1;

            for (; bFound; bFound = ReadNextSibling(objSubtreeReader))
            {
                // Items before the window are skipped but still counted, so the running count
                // keeps matching the document position.
                if (iTotalAlreadyRead > iInitPosition)
                {
                    if (iTotalAlreadyRead >= iEndPosition)
                    {
                        // The break happens before the increment, so the first item past the
                        // window is not counted.
                        break;
                    }
                    XmlReader objReader = objSubtreeReader.ReadSubtree();
                    objReader.Read();
                    lstNodes.Add(ReadNode(objReader));
                    objReader.Close();
                }
                iTotalAlreadyRead++;
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Fills the given array with all the items in the given subtree with the given item the subtree tag specified.
        /// </summary>
        /// <param name="lstNodes">List of nodes to fill with the items in that subtree.</param>
        /// <param name="objSubtreeReader">Xml reader positioned in the item that contains the next items to parse.</param>
        /// <param name="sItemTag">Tag of the items in the subtree.</param>
        /// <param name="arrAttributes">Array with the attributes to check.</param>
        /// <param name="arrSearchValues">Array with the values to search for.</param>
        public static void FillFromSubtree(List<XmlNode> lstNodes, XmlReader objSubtreeReader, String sItemTag, String[] arrAttributes, Regex[] arrSearchValues)
        {
            // Adds an item when any attribute pattern matches its lowercased value, and adds it
            // only once because of the break.
            for (Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag); bFound; bFound = ReadNextSibling(objSubtreeReader))
            {
                Int32 iCount;
                for (iCount = 0; iCount < arrAttributes.Length; iCount++)
                {
                    String sAttValue = objSubtreeReader[arrAttributes[iCount]];
                    if (sAttValue == null)
                    {
                        continue;
                    }
                    Match objMatch = arrSearchValues[iCount].Match(sAttValue.ToLower());
                    if (objMatch.Success)
                    {
                        XmlReader objReader = objSubtreeReader.ReadSubtree();
                        lstNodes.Add(ReadNode(objReader));
                        objReader.Close();
                        break;
                    }
                }
            }
            objSubtreeReader.Close();
        }

        /// <summary>
        /// Gets the item with the specified identifier and tag from the specified position in the xml file.
        /// </summary>
        /// <param name="objSubtreeReader">
        /// Xml reader positioned in the first element of the subtree to parse.
        /// </param>
        /// <param name="sIdentifier">
        /// Identifier of the node to search for. Each identifier is a concatenation of the tags
        /// separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node.
        /// </param>
        /// <param name="sItemTag">Tag of the items in the subtree.</param>
        /// <param name="arrIdentifiersAttributeTags">
        /// Array with the identifier attribute tags of the nodes in the subtree.
        /// </param>
        /// <returns>
        /// The node with the given identifier and tag type if it exists, otherwise returns null.
        /// </returns>
        public static XmlNode GetFromSubtree(XmlReader objSubtreeReader, String sIdentifier, String sItemTag, String[] arrIdentifiersAttributeTags)
        {
            Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag);
            XmlNode objNode = null;
            // ReadToFollowing searches past the end of the subtree. When the reader is not scoped
            // to a subtree, matches can come from outside the starting element.
            for (; bFound; bFound = objSubtreeReader.ReadToFollowing(sItemTag))
            {
                String sItemIdentifier = GetIdentifier(objSubtreeReader, arrIdentifiersAttributeTags);
                // The comparison ignores case, so identifiers that differ only in case are treated
                // as the same node and the first one in document order wins.
                if (sIdentifier.Equals(sItemIdentifier, StringComparison.InvariantCultureIgnoreCase))
                {
                    lock (_objDocument)
                    {
                        objNode = _objDocument.ReadNode(objSubtreeReader);
                    }
                    break;
                }
            }
            objSubtreeReader.Close();
            return objNode;
        }

        /// <summary>
        /// Gets the xml reader of the item in its subtree with the given identifier attribute and item tag in the xml read from the 
        /// given reader.
        /// The caller is responsible for closing the returned reader.
        /// </summary>
        /// <param name="objSubtreeReader">
        /// Xml reader positioned in the first element of the subtree to parse.
        /// </param>
        /// <param name="sIdentifier">
        /// Identifier of the node to search for. Each identifier is a concatenation of the tags
        /// separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node.
        /// </param>
        /// <param name="sItemTag">Tag of the items in the subtree.</param>
        /// <param name="arrIdentifiersAttributeTags">
        /// Array with the identifier attribute tags of the nodes in the subtree.
        /// </param>
        /// <returns>
        /// The XmlReader with the given identifier and tag type if it exists, otherwise returns null.
        /// </returns>
        public static XmlReader GetItemReaderFromSubtree(XmlReader objSubtreeReader, String sIdentifier, String sItemTag, String[] arrIdentifiersAttributeTags)
        {
            // On a match the reader is returned still open and positioned on the item, and the
            // caller must close it, which also releases the outer reader's position. When there is
            // no match, or an exception is thrown, the outer reader is closed here.
            Boolean bFound = objSubtreeReader.ReadToDescendant(sItemTag);
            XmlReader objMatchedItemReader = null;
            try
            {
                for (; bFound; bFound = objSubtreeReader.ReadToFollowing(sItemTag))
                {
                    String sItemIdentifier = GetIdentifier(objSubtreeReader, arrIdentifiersAttributeTags);
                    if (sIdentifier.Equals(sItemIdentifier, StringComparison.InvariantCultureIgnoreCase))
                    {
                        objMatchedItemReader = objSubtreeReader.ReadSubtree();
                        objMatchedItemReader.Read();
                        break;
                    }
                }
            }
            finally
            {
                if (objMatchedItemReader == null)
                {
                    objSubtreeReader.Close();
                }
            }
            return objMatchedItemReader;
        }

        /// <summary>
        /// Gets the concrete item in the xml read by the given reader that contains the item with the specified identifier attribute and item tag.
        /// </summary>
        /// <param name="objSubtreeReader">
        /// Xml reader positioned in the first element of the subtree to parse.
        /// </param>
        /// <param name="sIdentifier">
        /// Identifier of the node to search for. Each identifier is a concatenation of the tags
        /// separated by underscore(<value>
        /// <see cref="CONST_C_IDENTIFIER_SEPARATOR">CONST_C_IDENTIFIER_SEPARATOR</see>
        /// </value>
        /// ), which identifies a specific unique node.
        /// </param>
        /// <param name="sItemTag">Tag of the items in the subtree.</param>
        /// <param name="arrIdentifiersAttributeTags">
        /// Array with the identifier attribute tags of the nodes in the subtree.
        /// </param>
        /// <returns>
        /// The XmlNode with the given identifier and tag type if it exists, otherwise returns null.
        /// </returns>
        public static XmlNode GetFromSubtreeWithParent(XmlReader objSubtreeReader, String sIdentifier, String sItemTag, String[] arrIdentifiersAttributeTags)
        {
            // Walks the reader forward keeping, for each depth below the start level, the most
            // recent element seen there (attributes only, no children). When the matching item is
            // found it is read whole and wrapped in copies of its ancestors, so the result is the
            // item inside its chain of parents. Non-item elements that follow the match are then
            // attached to their recorded parents. Returns null when no item matches; the reader is
            // always closed before returning.
            List<XmlNode> lstParentNodes = new List<XmlNode>();
            Boolean bMoreElements = objSubtreeReader.Read();
            // Depth is measured relative to this first node, so index 0 of the parent list is the
            // starting element and index N holds the last element seen N levels below it.
            Int32 iStartLevel = objSubtreeReader.Depth;
            lstParentNodes.Add(GetNodeFromReader(objSubtreeReader));

            XmlNode objMatchedNode = null;
            while (bMoreElements)
            {
                if (objSubtreeReader.IsStartElement())
                {
                    // Start of new element node.
                    if (sItemTag.Equals(objSubtreeReader.LocalName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        String sItemIdentifier = GetIdentifier(objSubtreeReader, arrIdentifiersAttributeTags);
                        if (sIdentifier.Equals(sItemIdentifier, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The depth must be captured before ReadSubtree is called, because
                            // reading the subtree consumes the item and moves the reader past it.
                            Int32 iCurrentDepth = objSubtreeReader.Depth;
                            XmlReader objItemReader = objSubtreeReader.ReadSubtree();
                            objItemReader.Read();

                            lock (_objDocument)
                            {
                                objMatchedNode = _objDocument.ReadNode(objItemReader);
                            }
                            // LoadParentNodes uses this depth as the count of parent slots, which
                            // matches the relative indexing only when the starting element sits at
                            // depth 0. For example, an item at depth 2 is appended to slot 1, and
                            // slot 1 is appended to slot 0.
                            LoadParentNodes(objMatchedNode, iCurrentDepth, lstParentNodes);
                            // Steps past the end of the consumed item so that the second loop
                            // begins on the node that follows it.
                            bMoreElements = objSubtreeReader.Read();
                            break;
                        }

                        // A non-matching item replaces the entry at its level, so a later match is
                        // wrapped in its real ancestors rather than in an earlier sibling branch.
                        Int32 iAbsoluteDepth = objSubtreeReader.Depth - iStartLevel;
                        XmlNode objReadNode = GetNodeFromReader(objSubtreeReader);
                        if (iAbsoluteDepth < lstParentNodes.Count)
                        {
                            lstParentNodes[iAbsoluteDepth] = objReadNode;
                        }
                        else
                        {
                            lstParentNodes.Add(objReadNode);
                        }
                    }
                    else
                    {
                        // Ignore the child node but keep it in case it is the parent of some other nodes.
                        try
                        {
                            // The root, at depth 0, is never recorded here; it already occupies
                            // slot 0 from the initial read.
                            if (objSubtreeReader.Depth > 0)
                            {
                                Int32 iAbsoluteDepth = objSubtreeReader.Depth - iStartLevel;
                                XmlNode objReadNode = GetNodeFromReader(objSubtreeReader);
                                if (iAbsoluteDepth < lstParentNodes.Count)
                                {
                                    lstParentNodes[iAbsoluteDepth] = objReadNode;
                                }
                                else
                                {
                                    lstParentNodes.Add(objReadNode);
                                }
                            }
                        }
#pragma warning disable 168
                        catch (IndexOutOfRangeException objException)
#pragma warning restore 168
                        {
                            // Some node of tag type does not have ancestors. Simply ignore it.
                        }
                    }
                }
                bMoreElements = objSubtreeReader.Read();
            }

            // Second phase: elements that follow the match and are not items are copied into the
            // parent chain. Matching item elements are skipped, so the result holds only the one
            // matched item.
            while (bMoreElements)
            {
                // Attach the following non item nodes to their parents.
                Int32 iLevel = objSubtreeReader.Depth;
                if (objSubtreeReader.IsStartElement() && !sItemTag.Equals(objSubtreeReader.LocalName, StringComparison.InvariantCultureIgnoreCase))
                {
                    try
                    {
                        if (objSubtreeReader.Depth > 0)
                        {
                            Int32 iAbsoluteDepth = objSubtreeReader.Depth - iStartLevel;
                            XmlReader objReader = objSubtreeReader.ReadSubtree();
                            objReader.Read();
                            XmlNode objNode = ReadNode(objReader);
                            // The slot one level above is taken to be the parent. An element with
                            // no recorded parent makes the list indexer throw
                            // ArgumentOutOfRangeException, which the IndexOutOfRangeException
                            // handler below does not catch.
                            lstParentNodes[iAbsoluteDepth - 1].AppendChild(objNode);
                        }
                    }
#pragma warning disable 168
                    catch (IndexOutOfRangeException objException)
#pragma warning restore 168
                    {
                        // Some node of tag type does not have ancestors. Simply ignore it.
                    }
                }
                bMoreElements = objSubtreeReader.Read();
                // Skip the element and its subelements forwards.
                while (bMoreElements && objSubtreeReader.Depth > iLevel)
                {
                    bMoreElements = objSubtreeReader.Read();
                }
                // Reaching an end tag at depth 1 ends the scan, so content after that closing
                // element is not attached.
                if (objSubtreeReader.Depth == 1 && !objSubtreeReader.IsStartElement())
                {
                    break;
                }
            }
            objSubtreeReader.Close();
            return objMatchedNode;
        }

        /// <summary>
        /// Gets the node representation of the given reader.
        /// The child nodes of the reader Element are not included in the returned element.
        /// </summary>
        /// <param name="objReader">Reader of the object to read.</param>
        /// <returns>An XmlNode that corresponds to the main node of the reader.</returns>
        private static XmlNode GetNodeFromReader(XmlReader objReader)
        {
            Debug.Assert(objReader != null, "Reader not specified");
            XmlNode objNode = CreateNewEmptyElement(objReader.LocalName);
            for (Boolean bMore = objReader.MoveToFirstAttribute(); bMore; bMore = objReader.MoveToNextAttribute())
            {
                String sName = objReader.LocalName;
                AppendStringAttribute(objNode, sName, objReader.Value);
            }
            return objNode;
        }

        /// <summary>
        /// Loads the parent nodes in the rigth order as read from the xml reader data. The node of the name is used as id
        /// to create the grandparent relationship.
        /// </summary>
        /// <param name="objNode">Node to append to the list of parents.</param>
        /// <param name="iCurrentDepth">Current depth of the node to append.</param>
        /// <param name="lstParentNodes">List with the parent nodes. Until the given depth. The rest are are discarded.</param>
        private static void LoadParentNodes(XmlNode objNode, Int32 iCurrentDepth, List<XmlNode> lstParentNodes)
        {
            XmlNode objTempNode = null;
            for (Int32 iCount = iCurrentDepth - 1; iCount > -1; iCount--)
            {
                objTempNode = lstParentNodes[iCount];
                objTempNode.AppendChild(objNode);
                objNode = objTempNode;
            }
        }

        /// <summary>
        /// Advances the given xml reader towards the next sibling node of the current node.
        /// </summary>
        /// <param name="objReader">Reader to advance/</param>
        /// <returns>True, if there are more siblings or false otherwise.</returns>
        public static Boolean ReadNextSibling(XmlReader objReader)
        {
            // Moves past every descendant of the current node. If the reader then lands on the
            // current node's own end tag, it reads one more node, and that node counts as a
            // sibling only if it sits at the same depth. Landing at a shallower depth means the
            // parent has ended.
            Int32 iDepth = objReader.Depth;
            do
            {
            }
            while (objReader.Read() && objReader.Depth > iDepth);
            if (objReader.Depth == iDepth && !objReader.IsStartElement())
            {
                // Catches both non-empty elements, whose end tag is reached first, and any text or
                // whitespace that sits at the sibling level.
                return objReader.Read() && objReader.Depth == iDepth;
            }
            if (objReader.Depth < iDepth)
            {
                return false;
            }
            // True also covers a non-element node at the sibling depth. Callers that loop on this
            // method therefore add NodeType checks, or read what follows as if it were an element.
            return true;
        }

        /// <summary>
        /// Gets a reader from a node.
        /// </summary>
        /// <param name="objNode">Xml node with the data.</param>
        /// <returns></returns>
        public static XmlReader GetReaderFromNode(XmlNode objNode)
        {
            // Reparses the node's markup so the result is a standalone reader already positioned
            // on the element.
            XmlReader objReader = new XmlTextReader(objNode.OuterXml, objNode.NodeType, null);
            objReader.Read();
            return objReader;
        }

        /// <summary>
        /// Commits the changes of the current database to the physical xml file.
        /// The backup of the file is not done before committing the changes by default.
        /// </summary>
        public void Commit()
        {
            // No backup is made. Subclasses decide in Commit(Boolean) whether to call TryBackup.
            Commit(false);
        }

        /// <summary>
        /// Tries to copy the given file to the backup folder.
        /// If the operation fails this silently fails without logging or throwing any exceptions.
        /// </summary>
        /// <param name="sFilePath">File to backup.</param>
        public static void TryBackup(String sFilePath)
        {
            try
            {
                String sBackupFolder = GetBackupFolder();
                Directory.CreateDirectory(sBackupFolder);
                // The timestamp uses local time, unlike the UTC attribute values, and has
                // one-second resolution. A second backup within the same second overwrites the
                // first.
                String sFileName = Path.GetFileName(sFilePath) + "-" + DateTime.Now.ToString(CONST_S_DATETIME_FORMAT);
                String sExtension = Path.GetExtension(sFilePath);
                // The extension appears twice in the backup name: "db.xml" becomes
                // "db.xml-20240101120000.xml".
                String sFinalBackupFile = Path.Combine(sBackupFolder, sFileName + sExtension);
                File.Copy(sFilePath, sFinalBackupFile, true);
            }
            catch (Exception)
            {
                // Safely ignore backup errors.
            }
        }

        /// <summary>
        /// Gets the current backup folder.
        /// </summary>
        /// <returns>A String with the path to the current backup folder.</returns>
        public static String GetBackupFolder()
        {
            // The folder is under the user's temp path, so the operating system may clean it up.
            return Path.Combine(Path.GetTempPath(), "pelrimex-backup");
        }
        #endregion

        #region Cache management

        /// <summary>
        /// Gets the xmlreader to the given xml file and caches it.
        /// </summary>
        /// <param name="sXmlPath">Xml file to open.</param>
        /// <returns>The reader, if the file exists. Otherwise, null.</returns>
        /// <exception cref="AXmlDB.DatabaseLockedForReadingException">Thrown when the underlying file can not be read.</exception>
        protected static XmlReader GetDocumentReader(String sXmlPath)
        {
            return GetDocumentReader(sXmlPath, true);
        }

        /// <summary>
        /// Gets the xmlreader to the given xml file with optional cache usage.
        /// </summary> 
        /// <param name="sXmlPath">Xml file to open.</param>
        /// <param name="bUseCache">True to use the cache and look for the file if its not cached or false otherwise.</param>
        /// <returns>The reader, if the file exists. Otherwise, null.</returns>
        /// <exception cref="AXmlDB.DatabaseLockedForReadingException">Thrown when the underlying file can not be read.</exception>
        protected static XmlReader GetDocumentReader(String sXmlPath, Boolean bUseCache)
        {
            try
            {
                Byte[] arrData;
                // Both the check and the read happen inside the lock, so concurrent readers never
                // load the same file twice into the cache. However, every file read is serialized.
                lock (_objStreamLocker)
                {
                    if (_mapStreamByFile.Contains(sXmlPath) && bUseCache)
                    {
                        arrData = _mapStreamByFile.GetItem(sXmlPath);
                    }
                    else
                    {
                        arrData = File.ReadAllBytes(sXmlPath);
                        // A read that bypasses the cache still refreshes it, so later cached reads
                        // see the newer bytes.
                        _mapStreamByFile.Update(sXmlPath, arrData);
                    }
                }

                // Each caller gets its own MemoryStream over the shared cached array, so readers
                // do not interfere with one another. The array must never be modified after it is
                // cached.
                return new XmlTextReader(new MemoryStream(arrData))
                {
                    WhitespaceHandling = System.Xml.WhitespaceHandling.Significant,
                    XmlResolver = null,
                    Normalization = false,
                };
            }
            catch (FileNotFoundException objException)
            {
                // Ignore exception, but log it for possible further study.
                Debug.Write(objException);
                // A missing file is treated as an empty database, not an error.
                return null;
            }
            catch (DirectoryNotFoundException objException)
            {
                // Ignore exception, but log it for possible further study.
                Debug.Write(objException);
                return null;
            }
            catch (UnauthorizedAccessException objException)
            {
                // The document is locked for reading by someone else.
                throw new DatabaseLockedForReadingException(objException);
            }
        }

        /// <summary>
        /// Clears the cache of the given document in case it has any cached data.
        /// </summary>
        /// <param name="sXmlPath">Xml path of the file to clear from cache.</param>
        public static void ClearCache(String sXmlPath)
        {
            lock (_objStreamLocker)
            {
                if (_mapStreamByFile.Contains(sXmlPath))
                {
                    _mapStreamByFile.Remove(sXmlPath);
                }
            }
        }

        /// <summary>
        /// Clears all the cached data from this application.
        /// </summary>
        public static void ClearAllCache()
        {
            lock (_objStreamLocker)
            {
                _mapStreamByFile.Clear();
            }
        }
        #endregion

        #region Attribute management
        /// <summary>
        /// Writes the root attributes into the xml file using the document data from the given document reader.
        /// </summary>
        /// <param name="objWriter">Xml writer.</param>
        /// <param name="objDocumentReader">Original document reader positioned in the root node.</param>
        /// <param name="mapRootAttributes">Map with the root attributes to write into the document before writing the original ones.</param>
        /// <param name="sRootTag">Tag of the root to read from the given document.</param>
        protected static void WriteRootAttributes(XmlTextWriter objWriter, XmlReader objDocumentReader, Dictionary<String, String> mapRootAttributes, String sRootTag)
        {
            try
            {
                // When the root tag is absent the reader ends at EOF and no attributes are added.
                objDocumentReader.ReadToFollowing(sRootTag);
                WriteAttributes(objWriter, mapRootAttributes, objDocumentReader);
            }
            finally
            {
                objDocumentReader.Close();
            }
        }

        /// <summary>
        /// Reads the root attributes from the given reader and returns them in a map.
        /// </summary>
        /// <param name="objDocumentReader">Original document reader positioned in the root node.</param>
        /// <param name="sRootTag">Tag of the root to read from the given document.</param>
        /// <returns>Dictionary with the attributes present in the root of the database.</returns>
        protected static Dictionary<String, String> ReadRootAttributes(XmlReader objDocumentReader, String sRootTag)
        {
            try
            {
                objDocumentReader.ReadToFollowing(sRootTag);
                return ReadAttributes(objDocumentReader);
            }
            finally
            {
                objDocumentReader.Close();
            }
        }

        /// <summary>
        /// Writes the attributes present in the map into the given xml writer as a attributes of the current element.
        /// </summary>
        /// <param name="objWriter">Xml writer to write the attributes.</param>
        /// <param name="mapAttributes">Dictionary with the attributes to write to the current element.</param>
        protected static void WriteAttributes(XmlTextWriter objWriter, Dictionary<String, String> mapAttributes)
        {
            foreach (KeyValuePair<String, String> objAttribute in mapAttributes)
            {
                objWriter.WriteAttributeString(objAttribute.Key, objAttribute.Value);
            }
        }

        /// <summary>
        /// Writes the attributes present in the map and the ones the attributes of the tag reader into the given xml writer as a attributes of the current element.
        /// </summary>
        /// <param name="objWriter">Xml writer to write the attributes.</param>
        /// <param name="mapAttributes">Dictionary with the attributes to write to the current element.</param>
        /// <param name="objTagReader">Tag reader positioned in the element to add its attributes to the map.
        /// Such attributes shadow the ones present in the map.
        /// <remarks>This reader should be normalized to element type, since the method writes the attributes.
        /// The reader should not be moved forwards since it does not close it.
        /// </remarks>
        /// </param>
        protected static void WriteAttributes(XmlTextWriter objWriter, Dictionary<String, String> mapAttributes, XmlReader objTagReader)
        {
            if (objTagReader.HasAttributes)
            {
                for (Boolean bMoreAttributes = objTagReader.MoveToFirstAttribute(); bMoreAttributes; bMoreAttributes = objTagReader.MoveToNextAttribute())
                {
                    // Entries already in the map are kept, so the supplied values take precedence
                    // over the ones in the file, despite what the summary says.
                    if (!mapAttributes.ContainsKey(objTagReader.LocalName))
                    {
                        mapAttributes[objTagReader.LocalName] = objTagReader.Value;
                    }
                }
                // Go back to normalize reader state.
                objTagReader.MoveToElement();
            }

            WriteAttributes(objWriter, mapAttributes);
        }

        /// <summary>
        /// Reads all the attributes of the given tag and returns them in a map.
        /// </summary>
        /// <param name="objTagReader">Reader positioned in the element to add its attributes to the map.
        ///
        /// <remarks>
        /// This reader should be normalized to element type, since the method writes the attributes.
        /// The reader should **not** be moved forwards since it does not close it.
        /// 
        /// The names of the attributes are case insensitive.
        /// </remarks>
        /// </param>
        /// <returns>Dictionary with the attribute names (case insensitive) and its values.</returns>
        protected static Dictionary<String, String> ReadAttributes(XmlReader objTagReader)
        {
            // The names are case-insensitive, so attributes that differ only in case collapse into
            // one entry and the last one read wins.
            Dictionary<String, String> mapAttributes = new Dictionary<String, String>(StringComparer.InvariantCultureIgnoreCase);
            if (objTagReader.HasAttributes)
            {
                for (Boolean bMoreAttributes = objTagReader.MoveToFirstAttribute(); bMoreAttributes; bMoreAttributes = objTagReader.MoveToNextAttribute())
                {
                    mapAttributes[objTagReader.LocalName] = objTagReader.Value;
                }
            }
            return mapAttributes;
        }
        #endregion

        #region Exceptions
        /// <summary>
        /// Exception thrown when a xml database cannot be read because another process is reading it.
        /// </summary>
        public class DatabaseLockedForReadingException : Exception
        {
            /// <summary>
            /// Creates a new exception to wrap the underlying system exception.
            /// </summary>
            /// <param name="objInnerException">Exception to wrap when the document cannot be read.</param>
            public DatabaseLockedForReadingException(Exception objInnerException)
                : base("Database is locked for reading", objInnerException)
            {
            }
        }
        #endregion
        #endregion
    }
}
