/*
 * Reads a location's authors and libraries from authors.xml, and each library's products,
 * classifications, tags, families and resources from XML files in that library's folder. Readers
 * for library files are created anew on each call, so whether disk is read again depends on what
 * AXmlDB caches per path; built products are also kept in _mapProductByKey. Classifications and
 * mirrors refer to products by part number through XmlHollowProduct, which calls back into
 * GetProduct. Typicals and options come from sibling DAOs created on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Authors and libraries of a location and the content of each library.
    /// The location holds authors.xml: &lt;authors&gt;&lt;author nb …&gt;&lt;library nb …/&gt;&lt;/author&gt;&lt;/authors&gt;.
    /// Each library's common folder holds library.xml (&lt;library&gt;&lt;prod pn …&gt;), classifications.xml,
    /// tags.xml, families.xml and resources.xml.
    /// </summary>
    public class XmlDAOLibrary : AXMLLocationAwareDAO, ILibraryDAO, IIDSLocationAwareDAO
    {
        /// <summary>
        /// File names under a library's common folder; authors.xml alone sits at the location root.
        /// </summary>
        const string CONST_S_AUTHORS_FILENAME = "authors.xml";
        const string CONST_S_CLASSIFICATIONS_FILENAME = "classifications.xml";
        const string CONST_S_TAGS_FILENAME = "tags.xml";
        const string CONST_S_FAMILIES_FILENAME = "families.xml";
        const string CONST_S_RESOURCES_FILENAME = "resources.xml";

        /// <summary>
        /// Element names. GetChildren and the switch in DoGetProduct both match element names
        /// without regard to case.
        /// </summary>
        const string CONST_S_AUTHOR_TAG = "author";
        const string CONST_S_LIBRARY_TAG = "library";
        const string CONST_S_PRODUCT_TAG = "prod";
        const string CONST_S_CLASSIFICATION_TAG = "class";
        const string CONST_S_TYPICAL_TAG = "typ";
        const string CONST_S_OPTION_TAG = "opt";
        const string CONST_S_TAG_TAG = "tag";
        const string CONST_S_FAMILY_TAG = "family";
        const string CONST_S_PARAMETER_TAG = "param";
        const string CONST_S_VALUE_TAG = "val";
        const string CONST_S_RESOURCE_TAG = "resource";
        const string CONST_S_TEXTURE_LAYER_TAG = "tlay";

        /// <summary>
        /// Attribute names. nb keys authors, libraries, classifications and resources; pn keys
        /// products; nm keys tags; and guid keys families.
        /// </summary>
        const string CONST_S_NUMBER = "nb";
        const string CONST_S_NAME = "nm";
        const string CONST_S_DESCRIPTION = "desc";
        const string CONST_S_PART_NUMBER = "pn";
        const string CONST_S_VALUE = "v";
        const string CONST_S_GUID = "guid";
        const string CONST_S_FILENAME = "fn";
        const string CONST_S_SIZE = "size";
        const string CONST_S_DATE = "date";

        /// <summary>
        /// Caller-supplied callbacks. The first turns a product's rule attribute into a rule. The
        /// second resolves textures on demand for texture layers and is also handed to the option
        /// DAO.
        /// </summary>
        GetOptionRuleHandler _evGetOptionRule;
        GetTextureHandler _evGetTexture;
        IProjectManager _objProjectManager;
        /// <summary>
        /// Reader for authors.xml, kept for this DAO's whole lifetime, unlike the per-call readers
        /// of library files.
        /// </summary>
        SingleDepthXmlDB _objAuthorsDB;
        ILibraryTypicalDAO _objTypicalDAO;
        IOptionDAO _objOptionDAO;

        /// <summary>
        /// Products read, keyed "author|library|part number"; a library's entries go with
        /// ResetLibraryCache.
        /// </summary>
        CacheManager<string, XmlProduct> _mapProductByKey = new CacheManager<string, XmlProduct>(2000);

        /// <summary>
        /// Only authors.xml is bound at construction; every library path is resolved per call from
        /// the library passed in.
        /// </summary>
        public XmlDAOLibrary(ILOCATION objLocation, GetOptionRuleHandler evGetOptionRule, GetTextureHandler evGetTexture, IProjectManager objProjectManager)
            : base(objLocation)
        {
            _evGetOptionRule = evGetOptionRule;
            _evGetTexture = evGetTexture;
            _objProjectManager = objProjectManager;
            _objAuthorsDB = new SingleDepthXmlDB(Path.Combine(objLocation.Path, CONST_S_AUTHORS_FILENAME), "authors", CONST_S_AUTHOR_TAG, CONST_S_NUMBER);
        }

        #region Files

        /// <summary>
        /// Every library file except library.xml is combined onto this folder, which is resolved
        /// from the location, author number and library number.
        /// </summary>
        string GetLibraryFolder(ILIBRARY objLibrary)
        {
            return ServiceManager.GetCurrentLocationLibraryCommonPath(_objLocation, objLibrary.Author.Number, objLibrary.Number);
        }

        /// <summary>
        /// library.xml is located through GetCurrentLocationLibraryFile rather than the common
        /// folder, and its products are keyed by part number.
        /// </summary>
        SingleDepthXmlDB GetProductsDB(ILIBRARY objLibrary)
        {
            return new SingleDepthXmlDB(GetCurrentLocationLibraryFile(objLibrary), CONST_S_LIBRARY_TAG, CONST_S_PRODUCT_TAG, CONST_S_PART_NUMBER);
        }

        /// <summary>
        /// Classifications nest, so a tree reader is used; its top-level nodes are the root
        /// classifications.
        /// </summary>
        SingleTreeLevelXmlDB GetClassificationsDB(ILIBRARY objLibrary)
        {
            return new SingleTreeLevelXmlDB(Path.Combine(GetLibraryFolder(objLibrary), CONST_S_CLASSIFICATIONS_FILENAME), "classifications", new XmlTagType(CONST_S_CLASSIFICATION_TAG, CONST_S_NUMBER));
        }

        SingleDepthXmlDB GetDB(ILIBRARY objLibrary, string sFileName, string sRootTag, string sItemTag, string sIdentifier)
        {
            return new SingleDepthXmlDB(Path.Combine(GetLibraryFolder(objLibrary), sFileName), sRootTag, sItemTag, sIdentifier);
        }

        /// <summary>
        /// Returns only direct children, matched on name ignoring case. For example, "prod" matches
        /// a &lt;Prod&gt; child but not a &lt;prod&gt; one level deeper.
        /// </summary>
        static IEnumerable<XmlNode> GetChildren(XmlNode objNode, string sTag)
        {
            return objNode.ChildNodes.OfType<XmlNode>().Where(objChild => sTag.Equals(objChild.Name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Lowercased so cache lookups ignore case. For example, author A1, library L2 and part
        /// PN-9 give "a1|l2|pn-9". ResetLibraryCache builds the matching "a1|l2|" prefix the same
        /// way.
        /// </summary>
        static string GetKey(ILIBRARY objLibrary, string sPartNumber)
        {
            return string.Format("{0}|{1}|{2}", objLibrary.Author.Number, objLibrary.Number, sPartNumber).ToLowerInvariant();
        }

        #endregion

        #region Authors and libraries

        /// <summary>
        /// A missing name falls back to the number, and missing angle or scale units fall back to
        /// the enum's default member. Unit strings are parsed ignoring case, and Enum.Parse throws
        /// on a name that is not a member.
        /// </summary>
        XmlAuthor DoGetAuthor(XmlNode objNode)
        {
            XmlAuthor objAuthor = new XmlAuthor(_objLocation, AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER));
            objAuthor.Name = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_NAME, objAuthor.Number);
            objAuthor.ManufacturerCode = AXmlDB.GetOptionalStringAttribute(objNode, "mcode", null);
            objAuthor.AutoCADDefaultHeightName = AXmlDB.GetOptionalStringAttribute(objNode, "acad", null);
            objAuthor.RevitDefaultHeightName = AXmlDB.GetOptionalStringAttribute(objNode, "revit", null);
            objAuthor.AngleUnit = (AngleUnitType)Enum.Parse(typeof(AngleUnitType), AXmlDB.GetOptionalStringAttribute(objNode, "angle", default(AngleUnitType).ToString()), true);
            objAuthor.ScaleUnit = (ScaleUnitType)Enum.Parse(typeof(ScaleUnitType), AXmlDB.GetOptionalStringAttribute(objNode, "scale", default(ScaleUnitType).ToString()), true);
            objAuthor.ContainsTextures = AXmlDB.GetOptionalBooleanAttribute(objNode, "tex", false);
            objAuthor.TexturesMetadataDateUTC = AXmlDB.GetOptionalDateTimeAttribute(objNode, "texdate", DateTime.MinValue);
            return objAuthor;
        }

        /// <summary>
        /// Angle and scale units are inherited from the author when the library has no such
        /// attribute, so a library without scale takes the author's scale unit. The other flags
        /// default to false and the dates to DateTime.MinValue.
        /// </summary>
        XmlLibrary DoGetLibrary(XmlAuthor objAuthor, XmlNode objNode)
        {
            XmlLibrary objLibrary = new XmlLibrary(objAuthor, AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER));
            objLibrary.Name = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_NAME, objLibrary.Number);
            objLibrary.Description = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_DESCRIPTION, null);
            objLibrary.Version = AXmlDB.GetOptionalStringAttribute(objNode, "ver", null);
            objLibrary.CatalogCode = AXmlDB.GetOptionalStringAttribute(objNode, "code", null);
            objLibrary.AngleUnit = (AngleUnitType)Enum.Parse(typeof(AngleUnitType), AXmlDB.GetOptionalStringAttribute(objNode, "angle", objAuthor.AngleUnit.ToString()), true);
            objLibrary.ScaleUnit = (ScaleUnitType)Enum.Parse(typeof(ScaleUnitType), AXmlDB.GetOptionalStringAttribute(objNode, "scale", objAuthor.ScaleUnit.ToString()), true);
            objLibrary.IsPricingON = AXmlDB.GetOptionalBooleanAttribute(objNode, "pricing", false);
            objLibrary.IsTexturesON = AXmlDB.GetOptionalBooleanAttribute(objNode, "textures", false);
            objLibrary.PricesMetadataDateUTC = AXmlDB.GetOptionalDateTimeAttribute(objNode, "pricedate", DateTime.MinValue);
            objLibrary.VersionDateUTC = AXmlDB.GetOptionalDateTimeAttribute(objNode, "verdate", DateTime.MinValue);
            objLibrary.IsPrivate = AXmlDB.GetOptionalBooleanAttribute(objNode, "private", false);
            objLibrary.IsPricesPrivate = AXmlDB.GetOptionalBooleanAttribute(objNode, "pprivate", false);
            return objLibrary;
        }

        /// <summary>
        /// Null when no author node has the number; otherwise a new author object is built on every
        /// call.
        /// </summary>
        public IEDITABLE_AUTHOR GetAuthor(string sAuthorNumber)
        {
            XmlNode objNode = _objAuthorsDB.GetNode(sAuthorNumber);
            return objNode == null ? null : DoGetAuthor(objNode);
        }

        /// <summary>
        /// Appends authors in file order without clearing lstAuthors.
        /// </summary>
        public void LoadAuthors(IList<IEDITABLE_AUTHOR> lstAuthors)
        {
            foreach (XmlNode objNode in _objAuthorsDB.GetAllNodes())
            {
                lstAuthors.Add(DoGetAuthor(objNode));
            }
        }

        /// <summary>
        /// Drops the author with its libraries' folders.
        /// </summary>
        public void RemoveAuthor(IAUTHOR objAuthor)
        {
            // Reloads the stored author so its libraries are listed from authors.xml; an unknown
            // number returns without touching anything.
            IEDITABLE_AUTHOR objStored = GetAuthor(objAuthor.Number);
            if (objStored == null)
                return;

            List<IEDITABLE_LIBRARY> lstLibraries = new List<IEDITABLE_LIBRARY>();
            LoadLibraries(lstLibraries, objStored);
            // Library folders are deleted, and their cached products dropped, before the author
            // node goes, because LoadLibraries needs that node to list them.
            foreach (IEDITABLE_LIBRARY objLibrary in lstLibraries)
            {
                DoRemoveLibraryFiles(objLibrary);
            }
            _objAuthorsDB.RemoveNode(objAuthor.Number);
            _objAuthorsDB.Commit();
        }

        /// <summary>
        /// Searches authors in file order and returns the first library whose number matches
        /// ignoring case, paired with a freshly read author. If two authors hold the same library
        /// number, the earlier author wins.
        /// </summary>
        public IEDITABLE_LIBRARY GetLibrary(string sLibraryNumber)
        {
            foreach (XmlNode objAuthorNode in _objAuthorsDB.GetAllNodes())
            {
                XmlNode objNode = GetChildren(objAuthorNode, CONST_S_LIBRARY_TAG).FirstOrDefault(objItem => sLibraryNumber.Equals(AXmlDB.GetStringAttribute(objItem, CONST_S_NUMBER), StringComparison.InvariantCultureIgnoreCase));
                if (objNode != null)
                    return DoGetLibrary(DoGetAuthor(objAuthorNode), objNode);
            }
            return null;
        }

        /// <summary>
        /// Matches only among the given author's libraries; null when either the author or the
        /// library is not found.
        /// </summary>
        public IEDITABLE_LIBRARY GetLibrary(string sLibraryNumber, IEDITABLE_AUTHOR objAuthor)
        {
            List<IEDITABLE_LIBRARY> lstLibraries = new List<IEDITABLE_LIBRARY>();
            LoadLibraries(lstLibraries, objAuthor);
            return lstLibraries.FirstOrDefault(objItem => objItem.Number.Equals(sLibraryNumber, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Reuses the passed author when it is already an XmlAuthor, so the libraries point to that
        /// same object; otherwise the author is rebuilt from its node. Nothing is added when the
        /// author number is not in authors.xml.
        /// </summary>
        public void LoadLibraries(IList<IEDITABLE_LIBRARY> lstLibraries, IEDITABLE_AUTHOR objAuthor)
        {
            XmlNode objAuthorNode = _objAuthorsDB.GetNode(objAuthor.Number);
            if (objAuthorNode == null)
                return;

            XmlAuthor objXmlAuthor = objAuthor as XmlAuthor ?? DoGetAuthor(objAuthorNode);
            foreach (XmlNode objNode in GetChildren(objAuthorNode, CONST_S_LIBRARY_TAG))
            {
                lstLibraries.Add(DoGetLibrary(objXmlAuthor, objNode));
            }
        }

        /// <summary>
        /// Removes every library child whose number matches ignoring case, duplicates included. The
        /// folder is deleted even when the author node is missing.
        /// </summary>
        public void RemoveLibrary(ILIBRARY objLibrary)
        {
            XmlNode objAuthorNode = _objAuthorsDB.GetNode(objLibrary.Author.Number);
            if (objAuthorNode != null)
            {
                // ToList copies the matches first, because GetChildren enumerates ChildNodes
                // lazily while nodes are being removed from it.
                foreach (XmlNode objNode in GetChildren(objAuthorNode, CONST_S_LIBRARY_TAG).ToList())
                {
                    if (objLibrary.Number.Equals(AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER), StringComparison.InvariantCultureIgnoreCase))
                        objAuthorNode.RemoveChild(objNode);
                }
                _objAuthorsDB.SaveNode(objAuthorNode);
                _objAuthorsDB.Commit();
            }
            DoRemoveLibraryFiles(objLibrary);
        }

        /// <summary>
        /// Drops the cached products of the library before its folder goes. Deletion is recursive
        /// and is skipped when the folder does not exist.
        /// </summary>
        void DoRemoveLibraryFiles(ILIBRARY objLibrary)
        {
            ResetLibraryCache(objLibrary.Author.Number, objLibrary.Number);
            string sFolder = GetLibraryFolder(objLibrary);
            if (Directory.Exists(sFolder))
                Directory.Delete(sFolder, true);
        }

        /// <summary>
        /// Clears all cached products and every file cache AXmlDB holds, not only those of this
        /// location.
        /// </summary>
        public void ResetCache()
        {
            _mapProductByKey.Clear();
            AXmlDB.ClearAllCache();
        }

        /// <summary>
        /// Removes cached products whose key starts with "author|library|" in lowercase. Then, if
        /// the library can still be found in authors.xml, it clears AXmlDB's cache for library.xml
        /// and the four other library files.
        /// </summary>
        public void ResetLibraryCache(string sAuthorNumber, string sLibraryNumber)
        {
            string sPrefix = string.Format("{0}|{1}|", sAuthorNumber, sLibraryNumber).ToLowerInvariant();
            foreach (string sKey in _mapProductByKey.GetKeys().Where(sItem => sItem.StartsWith(sPrefix)))
            {
                _mapProductByKey.Remove(sKey);
            }
            // The files of the library may have been replaced on disk.
            IEDITABLE_AUTHOR objAuthor = GetAuthor(sAuthorNumber);
            IEDITABLE_LIBRARY objLibrary = objAuthor == null ? null : GetLibrary(sLibraryNumber, objAuthor);
            if (objLibrary != null)
            {
                // If the path from GetCurrentLocationLibraryFile is rooted, Path.Combine returns
                // it unchanged; the other entries are plain names joined to the folder.
                foreach (string sFile in new string[] { GetCurrentLocationLibraryFile(objLibrary), CONST_S_CLASSIFICATIONS_FILENAME, CONST_S_TAGS_FILENAME, CONST_S_FAMILIES_FILENAME, CONST_S_RESOURCES_FILENAME })
                {
                    AXmlDB.ClearCache(Path.Combine(GetLibraryFolder(objLibrary), sFile));
                }
            }
        }

        /// <summary>
        /// Compares the products of the installed library with the library.xml found under the new
        /// root folder.
        /// </summary>
        public ILibraryCompareResult CompareLibrary(ILIBRARY objLibrary, string sNewLibraryRootPath)
        {
            // Both sides map part number to lmod date, ignoring case. For example, current {A:t1,
            // B:t2} and new {B:t3, C:t1} give added C, changed B (t2 differs from t3) and removed
            // A.
            Dictionary<string, DateTime> mapCurrent = DoGetProductDates(GetProductsDB(objLibrary));
            Dictionary<string, DateTime> mapNew = DoGetProductDates(new SingleDepthXmlDB(Path.Combine(sNewLibraryRootPath, CONST_S_LIBRARY_FILENAME), CONST_S_LIBRARY_TAG, CONST_S_PRODUCT_TAG, CONST_S_PART_NUMBER));

            XmlLibraryCompareResult objResult = new XmlLibraryCompareResult();
            foreach (KeyValuePair<string, DateTime> objPair in mapNew)
            {
                if (!mapCurrent.ContainsKey(objPair.Key))
                    objResult.AddedProducts.Add(objPair.Key);
                else if (mapCurrent[objPair.Key] != objPair.Value)
                    objResult.ChangedProducts.Add(objPair.Key);
            }
            foreach (string sPartNumber in mapCurrent.Keys.Where(sItem => !mapNew.ContainsKey(sItem)))
            {
                objResult.RemovedProducts.Add(sPartNumber);
            }
            return objResult;
        }

        /// <summary>
        /// Reads with caching off so the file is read as it is now. A missing lmod gets
        /// XmlProduct.CONST_DT_DEFAULT_DATE, and a repeated part number keeps the date of its last
        /// node.
        /// </summary>
        Dictionary<string, DateTime> DoGetProductDates(SingleDepthXmlDB objDB)
        {
            Dictionary<string, DateTime> mapDates = new Dictionary<string, DateTime>(StringComparer.InvariantCultureIgnoreCase);
            foreach (XmlNode objNode in objDB.GetAllNodes(false))
            {
                mapDates[AXmlDB.GetStringAttribute(objNode, CONST_S_PART_NUMBER)] = AXmlDB.GetOptionalDateTimeAttribute(objNode, "lmod", XmlProduct.CONST_DT_DEFAULT_DATE);
            }
            return mapDates;
        }

        #endregion

        #region Classifications

        /// <summary>
        /// Builds the subclassifications first by recursion, each pointing back to this one. It
        /// then adds hollow products resolved later through GetProduct, then typicals; a typical
        /// number the typical DAO cannot find is skipped. A missing ord gives 0.
        /// </summary>
        XmlProductClassification DoGetClassification(ILIBRARY objLibrary, XmlNode objNode, XmlProductClassification objParent)
        {
            XmlProductClassification objClass = new XmlProductClassification(objLibrary, AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER));
            objClass.Name = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_NAME, null);
            objClass.Order = AXmlDB.GetOptionalIntegerAttribute(objNode, "ord", 0);
            objClass.Parent = objParent;
            foreach (XmlNode objChild in GetChildren(objNode, CONST_S_CLASSIFICATION_TAG))
            {
                objClass.Children.Add(DoGetClassification(objLibrary, objChild, objClass));
            }
            foreach (XmlNode objChild in GetChildren(objNode, CONST_S_PRODUCT_TAG))
            {
                objClass.Products.Add(new XmlHollowProduct(AXmlDB.GetStringAttribute(objChild, CONST_S_PART_NUMBER), objLibrary, GetProduct));
            }
            foreach (XmlNode objChild in GetChildren(objNode, CONST_S_TYPICAL_TAG))
            {
                IEDITABLE_TYPICAL objTypical = GetTypicalDAO().GetTypical(objLibrary, AXmlDB.GetStringAttribute(objChild, CONST_S_NUMBER));
                if (objTypical != null)
                    objClass.Typicals.Add(objTypical);
            }
            return objClass;
        }

        /// <summary>
        /// Every classification of the library, depth first, each with its parent and children.
        /// </summary>
        List<XmlProductClassification> DoLoadAllClassifications(ILIBRARY objLibrary)
        {
            // Each root is built with its whole subtree, and the stack then flattens that subtree.
            // Children are pushed in file order and popped last first, so root R with children C1
            // and C2 is listed R, C2, C1. Every call rereads and rebuilds the whole tree.
            List<XmlProductClassification> lstAll = new List<XmlProductClassification>();
            Stack<XmlProductClassification> stkPending = new Stack<XmlProductClassification>();
            foreach (XmlNode objNode in GetClassificationsDB(objLibrary).GetAllNodes())
            {
                stkPending.Push(DoGetClassification(objLibrary, objNode, null));
                while (stkPending.Count > 0)
                {
                    XmlProductClassification objClass = stkPending.Pop();
                    lstAll.Add(objClass);
                    foreach (XmlProductClassification objChild in objClass.Children)
                        stkPending.Push(objChild);
                }
            }
            return lstAll;
        }

        public IEDITABLE_PRODUCT_CLASSIFICATION GetClassification(string sClassificationNumber, ILIBRARY objLibrary)
        {
            // Returns the first classification at any depth whose number matches ignoring case, or
            // null.
            return DoLoadAllClassifications(objLibrary).FirstOrDefault(objItem => objItem.Number.Equals(sClassificationNumber, StringComparison.InvariantCultureIgnoreCase));
        }

        public void LoadClassifications(IList<IEDITABLE_PRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary)
        {
            // Only root classifications are added, ordered by ord; OrderBy is stable, so ties keep
            // their flattened order.
            foreach (XmlProductClassification objClass in DoLoadAllClassifications(objLibrary).Where(objItem => objItem.Parent == null).OrderBy(objItem => objItem.Order))
                lstClassifications.Add(objClass);
        }

        public void LoadClassifications(IList<IEDITABLE_PRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary, IEDITABLE_PRODUCT_CLASSIFICATION objParentClassification)
        {
            // Looks the parent up again in freshly loaded classifications, so the children come
            // from the file rather than from the object passed in. Nothing is added when the
            // parent is not found.
            IEDITABLE_PRODUCT_CLASSIFICATION objParent = GetClassification(objParentClassification.Number, objLibrary);
            if (objParent == null)
                return;
            foreach (IEDITABLE_PRODUCT_CLASSIFICATION objClass in objParent.Children.OrderBy(objItem => objItem.Order))
                lstClassifications.Add(objClass);
        }

        public void LoadClassificationsByTypical(IList<IEDITABLE_PRODUCT_CLASSIFICATION> lstClassifications, ILIBRARY objLibrary, string sTypicalNumber)
        {
            // Each classification node linking the typical is turned into a full classification by
            // a second lookup by number, and each lookup reloads the whole tree.
            foreach (XmlNode objNode in DoFindClassificationNodes(GetClassificationsDB(objLibrary).GetAllNodes(), CONST_S_TYPICAL_TAG, CONST_S_NUMBER, sTypicalNumber))
                lstClassifications.Add(GetClassification(AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER), objLibrary));
        }

        /// <summary>
        /// The classification nodes, at any depth, holding a link whose attribute has the value.
        /// </summary>
        static IEnumerable<XmlNode> DoFindClassificationNodes(IEnumerable<XmlNode> lstNodes, string sLinkTag, string sAttribute, string sValue)
        {
            // Walks depth first in file order, yielding a node before its matching descendants.
            // Subclassifications are searched whether or not their parent matched, so each
            // matching node is yielded once.
            foreach (XmlNode objNode in lstNodes)
            {
                if (GetChildren(objNode, sLinkTag).Any(objLink => sValue.Equals(AXmlDB.GetStringAttribute(objLink, sAttribute), StringComparison.InvariantCultureIgnoreCase)))
                    yield return objNode;
                foreach (XmlNode objFound in DoFindClassificationNodes(GetChildren(objNode, CONST_S_CLASSIFICATION_TAG), sLinkTag, sAttribute, sValue))
                    yield return objFound;
            }
        }

        #endregion

        #region Products

        /// <summary>
        /// Takes lstClassifications from the caller so that LoadAllProducts can load them once for
        /// many products. The finished product replaces any cache entry under its key.
        /// </summary>
        XmlProduct DoGetProduct(ILIBRARY objLibrary, XmlNode objNode, List<XmlProductClassification> lstClassifications)
        {
            string sPartNumber = AXmlDB.GetStringAttribute(objNode, CONST_S_PART_NUMBER);
            XmlProduct objProduct = new XmlProduct(sPartNumber, objLibrary);
            objProduct.Description = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_DESCRIPTION, null);
            objProduct.Width = AXmlDB.GetOptionalDoubleAttribute(objNode, "w", 0);
            objProduct.Height = AXmlDB.GetOptionalDoubleAttribute(objNode, "h", 0);
            objProduct.Length = AXmlDB.GetOptionalDoubleAttribute(objNode, "l", 0);
            objProduct.DefaultHeight = AXmlDB.GetOptionalDoubleAttribute(objNode, "dh", 0);
            objProduct.LastModificationUTC = AXmlDB.GetOptionalDateTimeAttribute(objNode, "lmod", XmlProduct.CONST_DT_DEFAULT_DATE);

            // An empty or missing rule leaves Rule unset; otherwise the caller's handler resolves
            // the string for this library.
            string sRule = AXmlDB.GetOptionalStringAttribute(objNode, "rule", null);
            if (!string.IsNullOrEmpty(sRule))
                objProduct.Rule = _evGetOptionRule(objLibrary, sRule);

            // The mirror is stored as an XmlHollowProduct holding the part number and GetProduct,
            // rather than being read here. The product is cached only at the end, so reading the
            // mirror at once would loop on two products that mirror each other.
            string sMirror = AXmlDB.GetOptionalStringAttribute(objNode, "mirror", null);
            if (!string.IsNullOrEmpty(sMirror))
                objProduct.MirrorProduct = new XmlHollowProduct(sMirror, objLibrary, GetProduct);

            // Only element children are read, and unknown names are ignored. A later element of
            // the same kind replaces an earlier one on the product.
            foreach (XmlNode objChild in objNode.ChildNodes.OfType<XmlElement>())
            {
                string sFile = AXmlDB.GetOptionalStringAttribute(objChild, CONST_S_FILENAME, null);
                XmlProductGraphic objGraphic = null;
                switch (objChild.Name.ToLowerInvariant())
                {
                    case "dwg2d":
                    case "dwg3d":
                        XmlProductDWG objDWG = new XmlProductDWG(objProduct, sFile);
                        objDWG.Layer = AXmlDB.GetOptionalStringAttribute(objChild, "layer", null);
                        // is3d defaults to true for names ending in "3d", so a <dwg3d> without the
                        // attribute fills DWG3D and a <dwg2d> fills DWG2D. An explicit is3d
                        // overrides the element name.
                        objDWG.Is3D = AXmlDB.GetOptionalBooleanAttribute(objChild, "is3d", objChild.Name.EndsWith("3d"));
                        objDWG.IsMirrored = AXmlDB.GetOptionalBooleanAttribute(objChild, "mir", false);
                        if (objDWG.Is3D) objProduct.DWG3D = objDWG; else objProduct.DWG2D = objDWG;
                        objGraphic = objDWG;
                        break;
                    case "skp2d":
                    case "skp3d":
                        XmlProductSKP objSKP = new XmlProductSKP(objProduct, sFile);
                        objSKP.Layer = AXmlDB.GetOptionalStringAttribute(objChild, "layer", null);
                        objSKP.Is3D = AXmlDB.GetOptionalBooleanAttribute(objChild, "is3d", objChild.Name.EndsWith("3d"));
                        objSKP.IsMirrored = AXmlDB.GetOptionalBooleanAttribute(objChild, "mir", false);
                        if (objSKP.Is3D) objProduct.SKP3D = objSKP; else objProduct.SKP2D = objSKP;
                        objGraphic = objSKP;
                        break;
                    case "rfa":
                        XmlProductRFA objRFA = new XmlProductRFA(objProduct, sFile);
                        objRFA.FamilyType = AXmlDB.GetOptionalStringAttribute(objChild, "ftype", null);
                        objRFA.IsMirrored = AXmlDB.GetOptionalBooleanAttribute(objChild, "mir", false);
                        objProduct.RFA = objRFA;
                        objGraphic = objRFA;
                        break;
                    case "rvt":
                        XmlProductRVT objRVT = new XmlProductRVT(objProduct, sFile);
                        objRVT.Identifier = AXmlDB.GetOptionalStringAttribute(objChild, "id", null);
                        objProduct.RVT = objRVT;
                        objGraphic = objRVT;
                        break;
                    // The layer number is required and rotation defaults to 0. Without a texture
                    // attribute the layer has no texture. Layers are not graphics, so they get no
                    // file info.
                    case CONST_S_TEXTURE_LAYER_TAG:
                        XmlTextureLayer objLayer = new XmlTextureLayer(objLibrary.Author);
                        objLayer.LayerNumber = AXmlDB.GetStringAttribute(objChild, CONST_S_NUMBER);
                        objLayer.Rotation = AXmlDB.GetOptionalDoubleAttribute(objChild, "rotation", 0);
                        string sTexture = AXmlDB.GetOptionalStringAttribute(objChild, "texture", null);
                        if (sTexture != null)
                            objLayer.Texture = new XmlHollowTexture(objLibrary.Author, sTexture, _evGetTexture);
                        objProduct.Layers.Add(objLayer);
                        break;
                }
                // File size and date come from the size and date attributes, defaulting to 0 and
                // DateTime.MinValue.
                if (objGraphic != null)
                    objGraphic.UpdateFileInfo(AXmlDB.GetOptionalLongAttribute(objChild, CONST_S_SIZE, 0), AXmlDB.GetOptionalDateTimeAttribute(objChild, CONST_S_DATE, DateTime.MinValue));
            }

            // The product lists each loaded classification whose product links include its part
            // number, ignoring case.
            foreach (XmlProductClassification objClass in lstClassifications)
            {
                if (objClass.Products.Any(objItem => objItem.PartNumber.Equals(sPartNumber, StringComparison.InvariantCultureIgnoreCase)))
                    objProduct.Classifications.Add(objClass);
            }
            _mapProductByKey.Update(GetKey(objLibrary, sPartNumber), objProduct);
            return objProduct;
        }

        public IEDITABLE_PRODUCT GetProduct(string sPartNumber, ILIBRARY objLibrary)
        {
            // Served from the cache when the key is present. Otherwise only this node is read from
            // library.xml, all classifications are loaded for it, and DoGetProduct caches the
            // result. An unknown part number returns null, which is not cached.
            string sKey = GetKey(objLibrary, sPartNumber);
            if (_mapProductByKey.Contains(sKey))
                return _mapProductByKey.GetItem(sKey);

            XmlNode objNode = GetProductsDB(objLibrary).GetNode(sPartNumber);
            return objNode == null ? null : DoGetProduct(objLibrary, objNode, DoLoadAllClassifications(objLibrary));
        }

        public void LoadAllProducts(IList<IEDITABLE_PRODUCT> lstProducts, ILIBRARY objLibrary)
        {
            // Passes the widest range, so every product passes the date filter.
            LoadAllProducts(lstProducts, objLibrary, DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// Both bounds are inclusive and are compared on lmod, using the default date when it is
        /// missing. Each product loaded also refreshes its cache entry.
        /// </summary>
        public void LoadAllProducts(IList<IEDITABLE_PRODUCT> lstProducts, ILIBRARY objLibrary, DateTime dtStartFilter, DateTime dtEndFilter)
        {
            List<XmlProductClassification> lstClassifications = DoLoadAllClassifications(objLibrary);
            foreach (XmlNode objNode in GetProductsDB(objLibrary).GetAllNodes())
            {
                DateTime dtModified = AXmlDB.GetOptionalDateTimeAttribute(objNode, "lmod", XmlProduct.CONST_DT_DEFAULT_DATE);
                if (dtModified >= dtStartFilter && dtModified <= dtEndFilter)
                    lstProducts.Add(DoGetProduct(objLibrary, objNode, lstClassifications));
            }
        }

        /// <summary>
        /// Reads every tag of the library and keeps those listing the product's part number,
        /// ignoring case.
        /// </summary>
        public void LoadProductTags(IList<IEDITABLE_PRODUCT_TAG> lstTags, ILIBRARY objLibrary, IPRODUCT objProduct)
        {
            foreach (XmlNode objNode in GetDB(objLibrary, CONST_S_TAGS_FILENAME, "tags", CONST_S_TAG_TAG, CONST_S_NAME).GetAllNodes())
            {
                XmlProductTag objTag = new XmlProductTag();
                objTag.Name = AXmlDB.GetStringAttribute(objNode, CONST_S_NAME);
                foreach (XmlNode objChild in GetChildren(objNode, CONST_S_PRODUCT_TAG))
                    objTag.ProductPartNumbers.Add(AXmlDB.GetStringAttribute(objChild, CONST_S_PART_NUMBER));
                if (objTag.ProductPartNumbers.Contains(objProduct.PartNumber, StringComparer.InvariantCultureIgnoreCase))
                    lstTags.Add(objTag);
            }
        }

        #endregion

        #region Families

        /// <summary>
        /// Parameters are added to a family before their per-product values are set, and a value
        /// with no v attribute becomes an empty string. Every lookup below rebuilds all families
        /// from the file.
        /// </summary>
        List<XmlProductFamily> DoLoadFamilies(ILIBRARY objLibrary)
        {
            List<XmlProductFamily> lstFamilies = new List<XmlProductFamily>();
            foreach (XmlNode objNode in GetDB(objLibrary, CONST_S_FAMILIES_FILENAME, "families", CONST_S_FAMILY_TAG, CONST_S_GUID).GetAllNodes())
            {
                XmlProductFamily objFamily = new XmlProductFamily(objLibrary, AXmlDB.GetStringAttribute(objNode, CONST_S_GUID));
                objFamily.Name = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_NAME, null);
                objFamily.Version = AXmlDB.GetOptionalStringAttribute(objNode, "ver", null);
                objFamily.Computer = AXmlDB.GetOptionalStringAttribute(objNode, "comp", null);
                foreach (XmlNode objParamNode in GetChildren(objNode, CONST_S_PARAMETER_TAG))
                {
                    XmlProductParameter objParameter = new XmlProductParameter(AXmlDB.GetStringAttribute(objParamNode, CONST_S_NAME));
                    objParameter.Formula = AXmlDB.GetOptionalStringAttribute(objParamNode, "formula", null);
                    objParameter.Group = AXmlDB.GetOptionalStringAttribute(objParamNode, "group", null);
                    objParameter.Locked = AXmlDB.GetOptionalBooleanAttribute(objParamNode, "locked", false);
                    objParameter.Reporting = AXmlDB.GetOptionalBooleanAttribute(objParamNode, "reporting", false);
                    objParameter.Type = AXmlDB.GetOptionalIntegerAttribute(objParamNode, "type", 0);
                    objParameter.RevitType = AXmlDB.GetOptionalIntegerAttribute(objParamNode, "rtype", 0);
                    objParameter.RevitStorageType = AXmlDB.GetOptionalIntegerAttribute(objParamNode, "rstorage", 0);
                    objParameter.RevitGroup = AXmlDB.GetOptionalIntegerAttribute(objParamNode, "rgroup", 0);
                    objParameter.RevitCategory = AXmlDB.GetOptionalIntegerAttribute(objParamNode, "rcategory", 0);
                    objFamily.AddParameter(objParameter);
                    foreach (XmlNode objValueNode in GetChildren(objParamNode, CONST_S_VALUE_TAG))
                        objFamily.SetProductValue(AXmlDB.GetStringAttribute(objValueNode, CONST_S_PART_NUMBER), objParameter.Name, AXmlDB.GetOptionalStringAttribute(objValueNode, CONST_S_VALUE, ""));
                }
                foreach (XmlNode objChild in GetChildren(objNode, CONST_S_PRODUCT_TAG))
                    objFamily.AddProduct(AXmlDB.GetStringAttribute(objChild, CONST_S_PART_NUMBER));
                lstFamilies.Add(objFamily);
            }
            return lstFamilies;
        }

        /// <summary>
        /// Returns the first family whose GUID matches ignoring case, or null.
        /// </summary>
        public IEDITABLE_PRODUCT_FAMILY GetFamilyByGUID(ILIBRARY objLibrary, string sFamilyGUID)
        {
            return DoLoadFamilies(objLibrary).FirstOrDefault(objItem => objItem.GUID.Equals(sFamilyGUID, StringComparison.InvariantCultureIgnoreCase));
        }

        public IEDITABLE_PRODUCT_FAMILY GetFamilyByProdPartNumber(ILIBRARY objLibrary, string sPartNumber)
        {
            // Returns the first family in file order that contains the part number.
            return DoLoadFamilies(objLibrary).FirstOrDefault(objItem => objItem.ContainsProduct(sPartNumber));
        }

        /// <summary>
        /// Loads the families once for the whole batch. Products without a family are left out, and
        /// keys ignore case, so a repeated part number keeps one entry.
        /// </summary>
        public Dictionary<string, IEDITABLE_PRODUCT_FAMILY> GetFamilyByProdPartNumber(ILIBRARY objLibrary, IEnumerable<IEDITABLE_PRODUCT> lstProducts)
        {
            List<XmlProductFamily> lstFamilies = DoLoadFamilies(objLibrary);
            Dictionary<string, IEDITABLE_PRODUCT_FAMILY> mapFamilies = new Dictionary<string, IEDITABLE_PRODUCT_FAMILY>(StringComparer.InvariantCultureIgnoreCase);
            foreach (IEDITABLE_PRODUCT objProduct in lstProducts)
            {
                XmlProductFamily objFamily = lstFamilies.FirstOrDefault(objItem => objItem.ContainsProduct(objProduct.PartNumber));
                if (objFamily != null)
                    mapFamilies[objProduct.PartNumber] = objFamily;
            }
            return mapFamilies;
        }

        #endregion

        #region Resources

        SingleDepthXmlDB GetResourcesDB(ILIBRARY objLibrary)
        {
            return GetDB(objLibrary, CONST_S_RESOURCES_FILENAME, "resources", CONST_S_RESOURCE_TAG, CONST_S_NUMBER);
        }

        /// <summary>
        /// A missing title is null and a missing local flag is false. Resources are appended
        /// without clearing the list.
        /// </summary>
        public void LoadAllLibraryResources(IList<IEDITABLE_LIBRARY_RESOURCE> lstLibraryResources, ILIBRARY objLibrary)
        {
            foreach (XmlNode objNode in GetResourcesDB(objLibrary).GetAllNodes())
            {
                XmlLibraryResource objResource = new XmlLibraryResource(objLibrary, AXmlDB.GetStringAttribute(objNode, CONST_S_NUMBER));
                objResource.Title = AXmlDB.GetOptionalStringAttribute(objNode, "title", null);
                objResource.IsLocal = AXmlDB.GetOptionalBooleanAttribute(objNode, "local", false);
                lstLibraryResources.Add(objResource);
            }
        }

        /// <summary>
        /// The items of one kind of a resource, each resolving its owner by number on demand.
        /// </summary>
        IEnumerable<XmlLibraryResourceItem> DoLoadResourceItems(IEDITABLE_LIBRARY_RESOURCE objResource, string sItemTag, Func<string, IIDSEntity> fnGetOwner)
        {
            // Being an iterator, this reads the file only when the result is enumerated, and a
            // resource that is not found yields nothing.
            XmlNode objNode = GetResourcesDB(objResource.Library).GetNode(objResource.Number);
            if (objNode == null)
                yield break;
            foreach (XmlNode objChild in GetChildren(objNode, sItemTag))
            {
                string sNumber = AXmlDB.GetStringAttribute(objChild, CONST_S_NUMBER);
                // sNumber is declared inside the loop, so each closure captures its own number and
                // the owner is looked up only when asked for.
                XmlLibraryResourceItem objItem = new XmlLibraryResourceItem(objResource, sNumber, () => fnGetOwner(sNumber));
                objItem.ExtendedDescription = AXmlDB.GetOptionalStringAttribute(objChild, CONST_S_DESCRIPTION, null);
                yield return objItem;
            }
        }

        public void LoadLibraryResourceProducts(IList<IEDITABLE_LIBRARY_RESOURCE_PRODUCT> lstProducts, IEDITABLE_LIBRARY_RESOURCE objLibraryResource)
        {
            // Owners are products of the resource's library, fetched through GetProduct and so
            // through the product cache.
            foreach (XmlLibraryResourceItem objItem in DoLoadResourceItems(objLibraryResource, CONST_S_PRODUCT_TAG, sNumber => GetProduct(sNumber, objLibraryResource.Library)))
                lstProducts.Add(objItem);
        }

        public void LoadLibraryResourceFinishOptions(IList<IEDITABLE_LIBRARY_RESOURCE_FINISH_OPTION> lstFinishOptions, IEDITABLE_LIBRARY_RESOURCE objLibraryResource)
        {
            // Owners are finish options looked up in the option DAO.
            foreach (XmlLibraryResourceItem objItem in DoLoadResourceItems(objLibraryResource, CONST_S_OPTION_TAG, sNumber => GetOptionDAO().GetOption(objLibraryResource.Library, sNumber)))
                lstFinishOptions.Add(objItem);
        }

        public void LoadLibraryResourceTypicals(IList<IEDITABLE_LIBRARY_RESOURCE_TYPICAL> lstTypicals, IEDITABLE_LIBRARY_RESOURCE objLibraryResource)
        {
            // Owners are typicals looked up in the typical DAO.
            foreach (XmlLibraryResourceItem objItem in DoLoadResourceItems(objLibraryResource, CONST_S_TYPICAL_TAG, sNumber => GetTypicalDAO().GetTypical(objLibraryResource.Library, sNumber)))
                lstTypicals.Add(objItem);
        }

        #endregion

        /// <summary>
        /// Typicals of classifications and resources are read from the library's typical files.
        /// </summary>
        ILibraryTypicalDAO GetTypicalDAO()
        {
            // Created on first call with the location and project manager, then reused.
            if (_objTypicalDAO == null)
                _objTypicalDAO = new XmlDAOLibraryTypical(_objLocation, _objProjectManager);
            return _objTypicalDAO;
        }

        IOptionDAO GetOptionDAO()
        {
            // Created on first call with the location and texture handler, then reused.
            if (_objOptionDAO == null)
                _objOptionDAO = new XmlDAOOption(_objLocation, _evGetTexture);
            return _objOptionDAO;
        }

        /// <summary>
        /// Affects only the product cache; AXmlDB file caching is left as it is.
        /// </summary>
        public override void DisableCaching()
        {
            _mapProductByKey.DisableCaching();
        }

        /// <summary>
        /// Turns product caching back on without touching the file caches.
        /// </summary>
        public override void EnableCaching()
        {
            _mapProductByKey.EnableCaching();
        }
    }
}
