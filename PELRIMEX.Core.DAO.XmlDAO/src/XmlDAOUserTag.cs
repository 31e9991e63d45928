/*
 * Keeps a two-way index of user tags and library items as XML files under the location folder, and
 * searches it by tag text. A single tag store under UserTags\tags maps each tag value to
 * references to the products and typicals that carry it, tagged with their author and library
 * numbers. One cached manager per author and library pair opens the product and typical stores
 * under UserTags\items, where each item node lists its tags. Associate and Dissociate update the
 * tag store first and the item store second, committing each store separately. The SearchTerm
 * overloads read only the tag store and load the matching items through the caller's loader.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Utils;
using PELRIMEX.Core.Utils.IOLongPaths;


namespace PELRIMEX.Core.DAO.XmlDAO
{
    public class XmlDAOUserTag : AXMLLocationAwareDAO, IUserTagDAO, R_RALMETEC2013_0002, R_RALMETEC2013_0003, R_RALMETEC2013_0004, R_RALMETEC2013_0005, R_RALMETEC2013_0006, R_RALMETEC2013_0009, R_RALMETEC2013_0013, R_RALMETEC2013_0014, R_RALMETEC2013_0007
    {
        #region Constants
        /// <summary>
        /// Relative path under the location of the per-line item stores; author and library numbers
        /// are appended as subfolders.
        /// </summary>
        private const string CONST_S_USERTAGS_ITEMS = "\\UserTags\\items\\";
        /// <summary>
        /// Relative path under the location of the tag store folder that the constructor creates.
        /// </summary>
        private const string CONST_S_USERTAGS_TAGS = "\\UserTags\\tags\\";

        private const string CONST_S_PROD_NAME_FORMAT = "prod_{0}.xml";
        private const string CONST_S_TYPI_NAME_FORMAT = "typ_{0}.xml";
        /// <summary>
        /// File name format given to the tag store together with the prefix length below.
        /// </summary>
        private const string CONST_S_TAGS_NAME_FORMAT = "tags_{0}.xml";
        /// <summary>
        /// Number of leading characters of a key used to split files, so "AB-100" falls under "ab"
        /// in GetLibraryItemFilePath.
        /// </summary>
        private const int CONST_I_DEFAULT_PREFIX_LENGTH = 2;

        /// <summary>
        /// The tag store has this root element and one "tag" element per distinct tag value.
        /// </summary>
        private const string CONST_S_USERTAGS_ROOT_TAG = "usertags";
        private const string CONST_S_USERTAGS_ITEM_TAG = "tag";

        /// <summary>
        /// Attribute holding the tag text, both on nodes in the tag store and on tag children of
        /// item nodes.
        /// </summary>
        private const string CONST_S_VALUE_COLUMN = "value";
        /// <summary>
        /// Identifier attribute of a product reference; typical references use "number" instead.
        /// </summary>
        private const string CONST_S_PART_NUMBER_COLUMN = "pn";
        private const string CONST_S_NUMBER_COLUMN = "number";
        /// <summary>
        /// Author and library attributes are written only on references inside the tag store, since
        /// item stores are already split per line by folder.
        /// </summary>
        private const string CONST_S_AUTHOR_COLUMN = "author";
        private const string CONST_S_LIBRARY_COLUMN = "library";


        /// <summary>
        /// Element names double as root and item element names of the per-line stores built by the
        /// manager class.
        /// </summary>
        private const string CONST_S_PRODUCTS_ROOT_TAG = "products";
        private const string CONST_S_PRODUCTS_ITEM_TAG = "product";

        private const string CONST_S_TYPICALS_ROOT_TAG = "typicals";
        private const string CONST_S_TYPICALS_ITEM_TAG = "typical";
        #endregion
        
        /// <summary>
        /// Absolute folder of the tag store, built once in the constructor.
        /// </summary>
        private string _sRootPath;
        /// <summary>
        /// Tag store shared by all calls; every Associate, Dissociate and SearchTerm goes through
        /// it.
        /// </summary>
        private SplittedSingleDepthXmlDB _objUserTagsDB;

        /// <summary>
        /// Creates the tag folder eagerly so that the tag store can be built right after; item
        /// folders are created lazily per line by GetManager.
        /// </summary>
        public XmlDAOUserTag(ILOCATION objLocation)
            : base(objLocation)
        {
            _sRootPath = ZlpPathHelper.Combine(objLocation.Path, CONST_S_USERTAGS_TAGS);

            try
            {
                ZlpIOHelper.CreateDirectory(_sRootPath);
            }
            catch (Exception ex)
            {
                // Any directory failure is rethrown with the path in the message, so construction
                // fails before the tag store exists.
                throw new Exception(string.Format("ERROR in XmlDAOUserTag trying to create directory [{0}]. See inner exception for details.", _sRootPath), ex);
            }
            _objUserTagsDB = new SplittedSingleDepthXmlDB(_sRootPath, CONST_S_TAGS_NAME_FORMAT, CONST_I_DEFAULT_PREFIX_LENGTH, CONST_S_USERTAGS_ROOT_TAG, CONST_S_USERTAGS_ITEM_TAG, CONST_S_VALUE_COLUMN);
        }

        #region Locker Manager

        /// <summary>
        /// Guards only the manager map; reads and writes on the stores themselves are not
        /// serialized here.
        /// </summary>
        private readonly object _objManagerLocker = new object();
        private List<IXmlDB> _lstPendingFlushDBs = new List<IXmlDB>();
        /// <summary>
        /// Case-insensitive keys, so "A1_L2" and "a1_l2" resolve to the same cached manager.
        /// </summary>
        private Dictionary<string, RALMETECUserTagsXmlDBManager> _mapManagerByLine = new Dictionary<string, RALMETECUserTagsXmlDBManager>(StringComparer.InvariantCultureIgnoreCase);

        protected RALMETECUserTagsXmlDBManager GetManager(ILIBRARY objLibrary)
        {
            return GetManager(objLibrary.Author.Number, objLibrary.Number);
        }

        /// <summary>
        /// Returns the cached manager for an author and library, creating and caching one on first
        /// request; creating one also creates its folders on disk.
        /// </summary>
        protected RALMETECUserTagsXmlDBManager GetManager(string sAuthorNumber, string sLibraryNumber)
        {
            lock (_objManagerLocker)
            {
                // Key is author, underscore, library, e.g. author "A1" and library "L2" give
                // "A1_L2".
                var sKey = sAuthorNumber + '_' + sLibraryNumber;
                if (_mapManagerByLine.ContainsKey(sKey))
                {
                    return _mapManagerByLine[sKey];
                }
                // Built inside the lock so two threads asking for the same line never get two
                // managers over the same files.
                var objManager = new RALMETECUserTagsXmlDBManager(GetLibraryItemFolderPath(sAuthorNumber, sLibraryNumber));
                _mapManagerByLine[sKey] = objManager;
                return objManager;
            }
        }

        private string GetLibraryItemFolderPath(ILIBRARY objLibrary)
        {
            return GetLibraryItemFolderPath(objLibrary.Author.Number, objLibrary.Number);
        }

        /// <summary>
        /// E.g. location path "C:\data" with author "A1" and library "L2" yields the folder for
        /// UserTags\items\A1\L2 under it.
        /// </summary>
        private string GetLibraryItemFolderPath(string sAuthorNumber, string sLibraryNumber)
        {
            return ZlpPathHelper.Combine(_objLocation.Path, CONST_S_USERTAGS_ITEMS + sAuthorNumber + "\\" + sLibraryNumber);
        }

        #endregion
        
        #region Helpers

        /// <summary>
        /// Appends the lowercased two-character prefix of the identifier to the line folder;
        /// Substring throws ArgumentOutOfRangeException for identifiers shorter than two
        /// characters.
        /// </summary>
        private string GetLibraryItemFilePath(ILIBRARY_ITEM objItem)
        {
            return ZlpPathHelper.Combine(GetLibraryItemFolderPath(objItem.Library), objItem.Identifier.Substring(0, CONST_I_DEFAULT_PREFIX_LENGTH).ToLower());
        }

        private string GetTagFilePath(string sTag)
        {
            return ZlpPathHelper.Combine(_sRootPath, CONST_S_TAGS_NAME_FORMAT + sTag.Substring(0, CONST_I_DEFAULT_PREFIX_LENGTH).ToLower() + ".xml");
        }

        /// <summary>
        /// The comparison with "PRODUCT" is case-sensitive and ordinal, so any other entity type,
        /// including "product", maps to the typical element.
        /// </summary>
        private string GetElementForType(ILIBRARY_ITEM objItem)
        {
            if (objItem.EntityType.Equals("PRODUCT"))
                return CONST_S_PRODUCTS_ITEM_TAG;
            else
                return CONST_S_TYPICALS_ITEM_TAG;
        }

        /// <summary>
        /// Chosen by the same test as GetElementForType so element name and identifier attribute
        /// stay paired: product with "pn", typical with "number".
        /// </summary>
        private string GetAttributeForType(ILIBRARY_ITEM objItem)
        {
            if (objItem.EntityType.Equals("PRODUCT"))
                return CONST_S_PART_NUMBER_COLUMN;
            else
                return CONST_S_NUMBER_COLUMN;
        }

        /// <summary>
        /// Creates the given directory if absent, then the item file whose path is derived from the
        /// item rather than from sPath.
        /// </summary>
        private void VerifyDirectoryFileExists(string sPath, ILIBRARY_ITEM objItem)
        {
            //verify directory
            if (!ZlpIOHelper.DirectoryExists(sPath))
            {
                ZlpIOHelper.CreateDirectory(sPath);
            }

            //verify file
            if (!ZlpIOHelper.FileExists(GetLibraryItemFilePath(objItem)))
            {
                File.Create(GetLibraryItemFilePath(objItem));
            }

        }

        /// <summary>
        /// Static so the nested manager class can call it from its constructor.
        /// </summary>
        private static void VerifyDirectoryExists(string sPath)
        {
            //verify directory
            if (!ZlpIOHelper.DirectoryExists(sPath))
            {
                ZlpIOHelper.CreateDirectory(sPath);
            }
        }

        /// <summary>
        /// Appends a child element with one attribute to objNode, stores the whole node back and
        /// commits at once, so every call is a separate write.
        /// </summary>
        private void AddNodeChildAndCommit(SplittedSingleDepthXmlDB objDB, XmlNode objNode, string sElementTagName, string sAttribute, string sValue)
        {
            XmlNode objNewElement = AXmlDB.CreateNewEmptyElement(sElementTagName);
            AXmlDB.AppendStringAttribute(objNewElement, sAttribute, sValue);

            objNode.AppendChild(objNewElement);
            objDB.SaveNode(objNode);

            objDB.Commit();
        }
        /// <summary>
        /// Same as AddNodeChildAndCommit but also stamps library and author numbers, which
        /// Dissociate and the filtered searches later match against.
        /// </summary>
        private void AddNodeItemChildAndCommit(SplittedSingleDepthXmlDB objDB, XmlNode objNode, string sElementTagName, string sAttribute, string sValue, string sLibrary, string sAuthor)
        {
            XmlNode objNewElement = AXmlDB.CreateNewEmptyElement(sElementTagName);
            AXmlDB.AppendStringAttribute(objNewElement, sAttribute, sValue);

            AXmlDB.AppendStringAttribute(objNewElement, CONST_S_LIBRARY_COLUMN, sLibrary);
            AXmlDB.AppendStringAttribute(objNewElement, CONST_S_AUTHOR_COLUMN, sAuthor);

            objNode.AppendChild(objNewElement);
            objDB.SaveNode(objNode);

            objDB.Commit();
        }

        /// <summary>
        /// Copies file name and size for each graphic format present; formats that are null on the
        /// product stay unset in the result.
        /// </summary>
        private static ProductSearchResultGraphics GetGraphicsInfo(IPRODUCT objProduct)
        {
            var graphics = new ProductSearchResultGraphics();

            if (objProduct.RFA != null)
                graphics.RFA = new GraphicResult(objProduct.RFA.Filename, objProduct.RFA.FileSize);

            if (objProduct.RVT != null)
                graphics.RVT = new GraphicResult(objProduct.RVT.Filename, objProduct.RVT.FileSize);


            if (objProduct.DWG2D != null)
                graphics.DWG2D = new GraphicResult(objProduct.DWG2D.Filename, objProduct.DWG2D.FileSize);


            if (objProduct.DWG3D != null)
                graphics.DWG3D = new GraphicResult(objProduct.DWG3D.Filename, objProduct.DWG3D.FileSize);

            return graphics;
        }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Checks the line folder first so that a query on an untagged line does not create its
        /// folders through GetManager.
        /// </summary>
        public bool IsAssociated(ILIBRARY_ITEM objItem, string sTag)
        {
            string sItem = GetLibraryItemFolderPath(objItem.Library);
            if (ZlpIOHelper.DirectoryExists(sItem))
            {
                SplittedSingleDepthXmlDB objDB = GetManager(objItem.Library).GetItemDB(objItem);
                XmlNode node = objDB.GetNode(objItem.Identifier);

                if (node != null)
                {
                    foreach (XmlNode objTagReference in node.ChildNodes)
                    {
                        // Both element name and tag text compare case-insensitively, so "Steel"
                        // matches a stored "steel".
                        if (objTagReference.LocalName.Equals(CONST_S_USERTAGS_ITEM_TAG, StringComparison.InvariantCultureIgnoreCase) && sTag.Equals(AXmlDB.GetStringAttribute(objTagReference, CONST_S_VALUE_COLUMN), StringComparison.InvariantCultureIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// No duplicate check is made: calling this twice for the same item and tag adds a second
        /// reference to both the tag node and the item node.
        /// </summary>
        public void Associate(ILIBRARY_ITEM objItem, string sTag)
        {
            #region Tag

            // The tag store is looked up by the tag text itself.
            XmlNode objNode = _objUserTagsDB.GetNode(sTag);

            //Check Existence. If not gets created.
            if (objNode == null)
            {
                // A new tag node is only built in memory here; it reaches the store when
                // AddNodeItemChildAndCommit saves and commits it.
                objNode = AXmlDB.CreateNewEmptyElement(CONST_S_USERTAGS_ITEM_TAG);
                AXmlDB.AppendStringAttribute(objNode, CONST_S_VALUE_COLUMN, sTag);
            }

            //Update info
            AddNodeItemChildAndCommit(_objUserTagsDB, objNode, GetElementForType(objItem), GetAttributeForType(objItem), objItem.Identifier, objItem.Library.Number, objItem.Library.Author.Number);

            #endregion

            #region Item

            // The item side is written only after the tag side has committed, so a failure here
            // leaves the tag reference without its item entry.
            SplittedSingleDepthXmlDB objDB = GetManager(objItem.Library).GetItemDB(objItem);
            XmlNode objItemNode = objDB.GetNode(objItem.Identifier);

            //Check Existence. If not gets created.
            if (objItemNode == null)
            {
                // New item node carries the item identifier under "pn" or "number", matching the
                // key the per-line store was built with.
                objItemNode = AXmlDB.CreateNewEmptyElement(GetElementForType(objItem));
                AXmlDB.AppendStringAttribute(objItemNode, GetAttributeForType(objItem), objItem.Identifier);
            }

            //Update info
            AddNodeChildAndCommit(objDB, objItemNode, CONST_S_USERTAGS_ITEM_TAG, CONST_S_VALUE_COLUMN, sTag);

            #endregion
        }


        /// <summary>
        /// Removes one reference on each side; when the tag node ends up with no children, the tag
        /// itself is removed from the tag store.
        /// </summary>
        public void Dissociate(ILIBRARY_ITEM objItem, string sTag)
        {
            #region Tag

            XmlNode objNode = _objUserTagsDB.GetNode(sTag);

            //check existence
            if (objNode != null)
            {
                // Breaking right after RemoveChild keeps the index loop valid, and means only the
                // first matching reference goes; a doubled association needs two calls.
                for (int iChildIndex = 0; iChildIndex < objNode.ChildNodes.Count; iChildIndex++)
                {
                    XmlNode objChildNode = objNode.ChildNodes[iChildIndex];
                    // A reference matches only when element type, identifier, library and author
                    // all agree, ignoring case, so the same identifier in another line is kept.
                    if (objChildNode.LocalName.Equals(GetElementForType(objItem), StringComparison.InvariantCultureIgnoreCase) && objItem.Identifier.Equals(AXmlDB.GetStringAttribute(objChildNode, GetAttributeForType(objItem)), StringComparison.InvariantCultureIgnoreCase)
                        && objItem.Library.Number.Equals(AXmlDB.GetStringAttribute(objChildNode, CONST_S_LIBRARY_COLUMN), StringComparison.InvariantCultureIgnoreCase)
                        && objItem.Library.Author.Number.Equals(AXmlDB.GetStringAttribute(objChildNode, CONST_S_AUTHOR_COLUMN), StringComparison.InvariantCultureIgnoreCase))
                    {
                        objNode.RemoveChild(objChildNode);
                        break;
                    }
                }

                //dissassociation
                if (!objNode.HasChildNodes)
                {
                    //remove tag
                    _objUserTagsDB.RemoveNode(objNode);
                }
                else
                {
                    //save tag
                    _objUserTagsDB.SaveNode(objNode);
                }

                //commit
                _objUserTagsDB.Commit();
            }

            #endregion

            #region RALMETEC Item

            // Runs even when the tag was not found in the tag store, so an item-side entry is
            // still cleaned up.
            SplittedSingleDepthXmlDB objDB = GetManager(objItem.Library).GetItemDB(objItem);
            XmlNode objItemNode = objDB.GetNode(objItem.Identifier);


            if (objItemNode != null)
            {
                // Removes the first tag child whose value matches ignoring case, and saves the
                // item node only when something was removed.
                for (int iChildIndex = 0; iChildIndex < objItemNode.ChildNodes.Count; iChildIndex++)
                {
                    XmlNode objTagNode = objItemNode.ChildNodes[iChildIndex];
                    if (objTagNode.LocalName.Equals(CONST_S_USERTAGS_ITEM_TAG, StringComparison.InvariantCultureIgnoreCase) && sTag.Equals(AXmlDB.GetStringAttribute(objTagNode, CONST_S_VALUE_COLUMN), StringComparison.InvariantCultureIgnoreCase))
                    {
                        objItemNode.RemoveChild(objTagNode);
                        objDB.SaveNode(objItemNode);
                        break;
                    }
                }

                // Committed whether or not a tag child was removed.
                objDB.Commit();
            }

            #endregion
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, and takes the value attribute of every
        /// child without checking element names; an item with no node adds nothing.
        /// </summary>
        public void LoadUserTags(IList<string> lstTags, ILIBRARY_ITEM objItem)
        {
            SplittedSingleDepthXmlDB objDB = GetManager(objItem.Library).GetItemDB(objItem);
            XmlNode node = objDB.GetNode(objItem.Identifier);

            if (node != null)
            {
                foreach (XmlNode objTagReference in node.ChildNodes)
                {
                    lstTags.Add(AXmlDB.GetStringAttribute(objTagReference, CONST_S_VALUE_COLUMN));
                }
            }
        }


        /// <summary> Search using the terms helping with ranking
        /// </summary>
        public void SearchTerm(string sTerm, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter, IUserTagLibraryItemLoader objLoader)
        {
            // Walks every tag node in the tag store; results arrive in store order and are not
            // sorted here.
            _objUserTagsDB.ExecuteOnAllNodes(
                (objTagNode, lstParentReaders) =>
                {
                    int matchValueCriteria = objCriteria.Matches(AXmlDB.GetStringAttribute(objTagNode, CONST_S_VALUE_COLUMN), sTerm);
                    // Matches returns a negative number for no match; any zero or higher value is
                    // kept as the score of each result built from this tag.
                    if (matchValueCriteria >= 0)
                    {
                        foreach (XmlNode product in objTagNode.ChildNodes)
                        {
                            var sAuthorNumber = AXmlDB.GetStringAttribute(product, CONST_S_AUTHOR_COLUMN);
                            var sLibraryNumber = AXmlDB.GetStringAttribute(product, CONST_S_LIBRARY_COLUMN);

                            // Any child element other than "product" is treated as a typical
                            // reference.
                            if (product.LocalName.Equals(CONST_S_PRODUCTS_ITEM_TAG, StringComparison.InvariantCultureIgnoreCase))
                            {
                                var sPN = AXmlDB.GetStringAttribute(product, CONST_S_PART_NUMBER_COLUMN);

                                // The loader may return null for a reference whose product no
                                // longer exists; such references are skipped.
                                var objProduct = objLoader.GetProduct(sAuthorNumber, sLibraryNumber, sPN);

                                if (objProduct != null)
                                {
                                    //Getting product graphic info
                                    var graphics = GetGraphicsInfo(objProduct);

                                    //Adding this as result only if it the result it passed
                                    var searchResult = new ProductSearchResult(objProduct, matchValueCriteria);

                                    // Only product results go through the filter, which also
                                    // receives the graphic formats found above.
                                    if (objFilter.Filter(searchResult, graphics))
                                    {
                                        lstResults.Add(searchResult);
                                    }
                                }
                            }
                            else
                            {
                                var sTypicalNumber = AXmlDB.GetStringAttribute(product, CONST_S_NUMBER_COLUMN);

                                var objTypical = objLoader.GetTypical(sAuthorNumber, sLibraryNumber, sTypicalNumber);

                                // Typical results are added without passing the filter.
                                if (objTypical != null)
                                    lstResults.Add(new TypicalSearchResult(objTypical, matchValueCriteria));
                            }
                        }
                    }

                });
        }
        
        /// <summary>
        /// Same walk as the unscoped overload, but keeps only references whose library number
        /// equals the given library's, ignoring case; the author number is not compared.
        /// </summary>
        public void SearchTerm(string sTerm, ILIBRARY objLibrary, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter, IUserTagLibraryItemLoader objLoader)
        {
            var sIndexLibrary = objLibrary.Number;

            _objUserTagsDB.ExecuteOnAllNodes(
                (node, lstParentReaders) =>
                {
                    var matchValueCriteria = objCriteria.Matches(AXmlDB.GetStringAttribute(node, CONST_S_VALUE_COLUMN), sTerm);
                    if (matchValueCriteria >= 0)
                    {
                        foreach (XmlNode product in node.ChildNodes)
                        {
                            var sLibraryNumber = AXmlDB.GetStringAttribute(product, CONST_S_LIBRARY_COLUMN);

                            // A reference without a library attribute would make this comparison
                            // fail with a null value, since the stored value is the receiver.
                            if (sLibraryNumber.Equals(sIndexLibrary, StringComparison.InvariantCultureIgnoreCase))
                            {
                                var sAuthorNumber = AXmlDB.GetStringAttribute(product, CONST_S_AUTHOR_COLUMN);
                                if (product.LocalName.Equals(CONST_S_PRODUCTS_ITEM_TAG, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    var sPN = AXmlDB.GetStringAttribute(product, CONST_S_PART_NUMBER_COLUMN);

                                    var objProduct = objLoader.GetProduct(sAuthorNumber, sLibraryNumber, sPN);

                                    if (objProduct != null)
                                    {
                                        //Getting product graphic info
                                        var graphics = GetGraphicsInfo(objProduct);

                                        //Adding this as result only if it the result it passed
                                        var searchResult = new ProductSearchResult(objProduct, matchValueCriteria);

                                        if (objFilter.Filter(searchResult, graphics))
                                        {
                                            lstResults.Add(searchResult);
                                        }
                                    }
                                }
                                else
                                {
                                    var sTypicalNumber = AXmlDB.GetStringAttribute(product, CONST_S_NUMBER_COLUMN);

                                    var objTypical = objLoader.GetTypical(sAuthorNumber , sLibraryNumber, sTypicalNumber);

                                    if (objTypical != null)
                                        lstResults.Add(new TypicalSearchResult(objTypical, matchValueCriteria));
                                }
                            }
                        }
                    }

                });
        }
        
        /// <summary>
        /// Same walk as the unscoped overload, but keeps only references whose author number equals
        /// the given author's, ignoring case.
        /// </summary>
        public void SearchTerm(string sTerm, IAUTHOR objAuthor, IList<ISearchResult> lstResults, ISearchCriteria objCriteria, IFilterStrategy objFilter, IUserTagLibraryItemLoader objLoader)
        {
            var sIndexAuthor = objAuthor.Number;

            _objUserTagsDB.ExecuteOnAllNodes(
                (objTagNode, lstParentReaders) =>
                {
                    var matchValueCriteria = objCriteria.Matches(AXmlDB.GetStringAttribute(objTagNode, CONST_S_VALUE_COLUMN), sTerm);
                    if (matchValueCriteria >= 0)
                    {
                        foreach (XmlNode product in objTagNode.ChildNodes)
                        {
                            var sAuthorNumber = AXmlDB.GetStringAttribute(product, CONST_S_AUTHOR_COLUMN);

                            if (sAuthorNumber.Equals(sIndexAuthor, StringComparison.InvariantCultureIgnoreCase))
                            {
                                var sLibraryNumber = AXmlDB.GetStringAttribute(product, CONST_S_LIBRARY_COLUMN);
                                if (product.LocalName.Equals(CONST_S_PRODUCTS_ITEM_TAG, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    string sPN = AXmlDB.GetStringAttribute(product, CONST_S_PART_NUMBER_COLUMN);

                                    var objProduct = objLoader.GetProduct(sAuthorNumber, sLibraryNumber, sPN);

                                    if (objProduct != null)
                                    {
                                        //Getting product graphic info
                                        var graphics = GetGraphicsInfo(objProduct);

                                        //Adding this as result only if it the result it passed
                                        var searchResult = new ProductSearchResult(objProduct, matchValueCriteria);

                                        if (objFilter.Filter(searchResult, graphics))
                                        {
                                            lstResults.Add(searchResult);
                                        }
                                    }
                                }
                                else
                                {
                                    string sTypicalNumber = AXmlDB.GetStringAttribute(product, CONST_S_NUMBER_COLUMN);

                                    var objTypical = objLoader.GetTypical(sAuthorNumber, sLibraryNumber, sTypicalNumber);

                                    if (objTypical != null)
                                        lstResults.Add(new TypicalSearchResult(objTypical, matchValueCriteria));
                                }
                            }
                        }
                    }

                });
        }

        /// <summary>
        /// Scores a single item's own tags against the term, returning -1 when the item has no node
        /// in its store.
        /// </summary>
        public int MatchTags(string sTerm, ILIBRARY_ITEM objItem, ISearchCriteria objCriteria)
        {
            SplittedSingleDepthXmlDB objDB = GetManager(objItem.Library).GetItemDB(objItem);
            XmlNode node = objDB.GetNode(objItem.Identifier);

            if (node != null)
            {
                // Tags are joined with a trailing space each, e.g. "red" and "steel" give "red
                // steel ", and matched as one string.
                string sValues = "";
                foreach (XmlNode objTagReference in node.ChildNodes)
                {
                    sValues += AXmlDB.GetStringAttribute(objTagReference, CONST_S_VALUE_COLUMN) + " ";
                }
                return objCriteria.Matches(sValues, sTerm);
            }

            return -1;

        }

        #endregion

		/// <summary>
		/// Both overrides are no-ops; this DAO keeps only its manager cache, which they leave
		/// untouched.
		/// </summary>
		public override void DisableCaching() { }
		public override void EnableCaching() { }

        /// <summary>
        /// Holds the product and typical stores for one author and library folder; outer code
        /// creates one per line through GetManager and reuses it.
        /// </summary>
        protected class RALMETECUserTagsXmlDBManager
        {
            private SplittedSingleDepthXmlDB _objProductsDB;

            public SplittedSingleDepthXmlDB ProductsDB
            {
                get { return _objProductsDB; }
            }

            private SplittedSingleDepthXmlDB _objTypicalsDB;

            public SplittedSingleDepthXmlDB TypicalsDB
            {
                get { return _objTypicalsDB; }
            }

            //------------------ Constants ------------------
            private const string CONST_S_PRODUCTS_FILENAME_FORMAT = "prod_{0}.xml";
            /// <summary>
            /// Each store splits its files by the first two characters of the key, as in the outer
            /// class.
            /// </summary>
            private const string CONST_S_TYPICALS_FILENAME_FORMAT = "typ_{0}.xml";
            private const string CONST_S_USERTAGS_FILENAME_FORMAT = "tags_{0}.xml";
            private const int CONST_I_DEFAULT_PREFIX_LENGTH = 2;

            private const string CONST_S_USERTAGS_FOLDER = "usertags";
            private const string CONST_S_TYPICALS_FOLDER = "typicals";
            private const string CONST_S_PRODUCTS_FOLDER = "products";
            private const string CONST_S_USERTAGS_IDENTIFIER_ATTRIBUTE = "value";
            /// <summary>
            /// Key attributes of the two stores; they must equal the attributes the outer class
            /// writes on new item nodes.
            /// </summary>
            private const string CONST_S_TYPICALS_IDENTIFIER_ATTRIBUTE = "number";
            private const string CONST_S_PRODUCTS_IDENTIFIER_ATTRIBUTE = "pn";

            /// <summary>
            /// Creates the line folder if needed, then opens a products store and a typicals store
            /// in subfolders of it.
            /// </summary>
            internal RALMETECUserTagsXmlDBManager(string sRootLineFolder)
            {
                VerifyDirectoryExists(sRootLineFolder);

                // Products store: subfolder and root "products", item element "product", keyed by
                // "pn".
                _objProductsDB = new SplittedSingleDepthXmlDB(ZlpPathHelper.Combine(sRootLineFolder, CONST_S_PRODUCTS_FOLDER), CONST_S_PRODUCTS_FILENAME_FORMAT, CONST_I_DEFAULT_PREFIX_LENGTH, CONST_S_PRODUCTS_FOLDER, CONST_S_PRODUCTS_ITEM_TAG, CONST_S_PRODUCTS_IDENTIFIER_ATTRIBUTE);
                // Typicals store: subfolder and root "typicals", item element "typical", keyed by
                // "number".
                _objTypicalsDB = new SplittedSingleDepthXmlDB(ZlpPathHelper.Combine(sRootLineFolder, CONST_S_TYPICALS_FOLDER), CONST_S_TYPICALS_FILENAME_FORMAT, CONST_I_DEFAULT_PREFIX_LENGTH, CONST_S_TYPICALS_FOLDER, CONST_S_TYPICALS_ITEM_TAG, CONST_S_TYPICALS_IDENTIFIER_ATTRIBUTE);
            }

            /// <summary>
            /// Returns the later of the two stores' modification dates, e.g. products changed on
            /// the 3rd and typicals on the 5th give the 5th.
            /// </summary>
            public DateTime GetOptionsLastModificationDate()
            {
                DateTime prodDate = ProductsDB.GetDatabaseLastModificationDate();
                DateTime typDate = TypicalsDB.GetDatabaseLastModificationDate();

                DateTime ret = prodDate;
                if (typDate > ret)
                    ret = typDate;

                return ret;
            }

            /// <summary>
            /// Chooses the store by whether the item implements IPRODUCT, while element names
            /// elsewhere are chosen by its EntityType string.
            /// </summary>
            public SplittedSingleDepthXmlDB GetItemDB(ILIBRARY_ITEM objItem)
            {
                if (objItem is IPRODUCT)
                    return ProductsDB;
                else
                    return TypicalsDB;
            }
        }
    }
}
