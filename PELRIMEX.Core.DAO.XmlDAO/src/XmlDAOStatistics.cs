/*
 * Keeps per-location usage statistics in two XML stores under the location's Statistics folder,
 * and reads them back as lists of items. LogUse, LogView and LogSearch each fetch or create a
 * node, raise a counter, stamp the last-use time, save the node and commit. LogUse also records
 * "used together" counts as rel children on the nodes of both items. The Load methods rank the
 * stored nodes by recency, by uses then views, or by rel counts. Each ranked node is turned back
 * into its four identifiers and resolved through the library DAO, and one page of products that
 * can be loaded is added to the caller's list.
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
    /// Use history of a location, in its Statistics folder: items.xml
    /// &lt;items&gt;&lt;item type author lib id uses views last&gt;&lt;rel type author lib id count/&gt;&lt;/item&gt; (rel: used
    /// together with the item) and searches.xml &lt;searches&gt;&lt;search text count last/&gt;.
    /// </summary>
    public class XmlDAOStatistics : AXMLLocationAwareDAO, IStatisticsDAO
    {
        const string CONST_S_STATISTICS_FOLDER = "Statistics";
        const string CONST_S_ITEM_TAG = "item";
        const string CONST_S_RELATED_TAG = "rel";
        const string CONST_S_ATT_USES = "uses";
        const string CONST_S_ATT_VIEWS = "views";
        const string CONST_S_ATT_LAST = "last";
        const string CONST_S_ATT_COUNT = "count";
        /// <summary>
        /// How many of the most recently touched items feed LoadSuggestedItems; their rel children
        /// are the candidates.
        /// </summary>
        const int CONST_I_RECENT_ITEMS_FOR_SUGGESTIONS = 5;
        /// <summary>
        /// Attribute names in the order GetIdentifiers fills them. CreateItemNode and
        /// ReadIdentifiers pair values with names by position, so both must keep this order.
        /// </summary>
        static readonly string[] CONST_ARR_ITEM_IDENTIFIER = new string[] { "type", "author", "lib", "id" };

        /// <summary>
        /// Resolves stored identifiers back to author, library and product in LoadItem.
        /// </summary>
        ILibraryDAO _objLibraryDAO;
        /// <summary>
        /// Item nodes are keyed by the four identifier attributes; search nodes are keyed by their
        /// text attribute.
        /// </summary>
        SingleDepthXmlDB _objItemsDB;
        SingleDepthXmlDB _objSearchesDB;

        public XmlDAOStatistics(ILOCATION objLocation, ILibraryDAO objLibraryDAO) : base(objLocation)
        {
            _objLibraryDAO = objLibraryDAO;
            string sFolder = Path.Combine(objLocation.Path, CONST_S_STATISTICS_FOLDER);
            _objItemsDB = new SingleDepthXmlDB(Path.Combine(sFolder, "items.xml"), "items", CONST_S_ITEM_TAG, CONST_ARR_ITEM_IDENTIFIER);
            _objSearchesDB = new SingleDepthXmlDB(Path.Combine(sFolder, "searches.xml"), "searches", "search", "text");
        }

        /// <summary>
        /// Values in CONST_ARR_ITEM_IDENTIFIER order: entity type, author number, library number,
        /// item identifier.
        /// </summary>
        static string[] GetIdentifiers(ILIBRARY_ITEM objItem)
        {
            return new string[] { objItem.EntityType, objItem.Library.Author.Number, objItem.Library.Number, objItem.Identifier };
        }

        /// <summary>
        /// Used both for item nodes and for rel children, which carry the same four attributes.
        /// arrIdentifiers must not be longer than the name array, or the index goes out of range.
        /// </summary>
        static XmlNode CreateItemNode(string sTag, string[] arrIdentifiers)
        {
            XmlNode objNode = AXmlDB.CreateNewEmptyElement(sTag);
            for (int i = 0; i < arrIdentifiers.Length; i++)
                AXmlDB.SetStringAttribute(objNode, CONST_ARR_ITEM_IDENTIFIER[i], arrIdentifiers[i]);
            return objNode;
        }

        static string[] ReadIdentifiers(XmlNode objNode)
        {
            // Reads the four attributes back in the same order, so the result can go straight to
            // LoadItem or to AXmlDB.GetIdentifier.
            return CONST_ARR_ITEM_IDENTIFIER.Select(sAttribute => AXmlDB.GetStringAttribute(objNode, sAttribute)).ToArray();
        }

        /// <summary>
        /// The stored node of the item, or a new one with zero counts.
        /// </summary>
        XmlNode GetOrCreateItemNode(string[] arrIdentifiers)
        {
            return _objItemsDB.GetNode(arrIdentifiers) ?? CreateItemNode(CONST_S_ITEM_TAG, arrIdentifiers);
        }

        static void Increment(XmlNode objNode, string sAttribute)
        {
            // A missing attribute counts as 0, so the first increment writes 1.
            AXmlDB.SetIntegerAttribute(objNode, sAttribute, AXmlDB.GetOptionalIntegerAttribute(objNode, sAttribute, 0) + 1);
        }

        /// <summary>
        /// The item a node stands for; products are read from the library DAO, and items that are
        /// no longer installed give null.
        /// </summary>
        ILIBRARY_ITEM LoadItem(string[] arrIdentifiers)
        {
            // Only entries whose type equals the product item type (ignoring case) can be loaded.
            // Any other type gives null, and LoadPage drops it.
            if (!ProductServices.CONST_S_LIBRARY_ITEM_TYPE.Equals(arrIdentifiers[0], StringComparison.InvariantCultureIgnoreCase))
                return null;
            // Each lookup depends on the one before. A missing author or library gives null before
            // the product is asked for.
            IEDITABLE_AUTHOR objAuthor = _objLibraryDAO.GetAuthor(arrIdentifiers[1]);
            IEDITABLE_LIBRARY objLibrary = objAuthor == null ? null : _objLibraryDAO.GetLibrary(arrIdentifiers[2], objAuthor);
            return objLibrary == null ? null : _objLibraryDAO.GetProduct(arrIdentifiers[3], objLibrary);
        }

        void LoadPage(IList<ILIBRARY_ITEM> lstItems, IEnumerable<string[]> lstIdentifiers, int iOffset, int iPage)
        {
            // Nulls are filtered out before Skip and Take, so the offset and page size count only
            // loadable items. For example, offset 2 and page 3 over A, (missing), B, C, D, E give
            // C, D, E. The query is lazy, so LoadItem runs only until the page is filled.
            foreach (ILIBRARY_ITEM objItem in lstIdentifiers.Select(LoadItem).Where(objItem => objItem != null).Skip(iOffset).Take(iPage))
                lstItems.Add(objItem);
        }

        IEnumerable<XmlNode> GetRecentNodes()
        {
            // Newest first by the last attribute. Nodes without it sort as DateTime.MinValue and
            // so come last.
            return _objItemsDB.GetAllNodes().OrderByDescending(objNode => AXmlDB.GetOptionalDateTimeAttribute(objNode, CONST_S_ATT_LAST, DateTime.MinValue));
        }

        /// <summary>
        /// Items most often used together with the last used items, leaving those items out.
        /// </summary>
        public void LoadSuggestedItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage)
        {
            // Materialized so that the recent set and the rel query below walk the same nodes.
            List<XmlNode> lstRecent = GetRecentNodes().Take(CONST_I_RECENT_ITEMS_FOR_SUGGESTIONS).ToList();
            // Identifiers of the recent items themselves, compared ignoring case, so these items
            // are never suggested.
            HashSet<string> setRecent = new HashSet<string>(lstRecent.Select(objNode => AXmlDB.GetIdentifier(ReadIdentifiers(objNode))), StringComparer.InvariantCultureIgnoreCase);
            // Every rel child of the recent nodes is grouped by its identifier and scored by the
            // summed count. For example, recent A with rel C count 2, and recent B with rel C
            // count 3 and rel D count 4, give C a score of 5 and D a score of 4, so C comes first.
            IEnumerable<string[]> lstSuggested = lstRecent.SelectMany(objNode => objNode.ChildNodes.OfType<XmlNode>())
                .GroupBy(objRel => AXmlDB.GetIdentifier(ReadIdentifiers(objRel)), StringComparer.InvariantCultureIgnoreCase)
                .Where(objGroup => !setRecent.Contains(objGroup.Key))
                .OrderByDescending(objGroup => objGroup.Sum(objRel => AXmlDB.GetOptionalIntegerAttribute(objRel, CONST_S_ATT_COUNT, 0)))
                .Select(objGroup => ReadIdentifiers(objGroup.First()));
            LoadPage(lstItems, lstSuggested, iOffset, iPage);
        }

        public void LoadTopItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage)
        {
            // Ranks by uses and breaks ties by views. A missing counter counts as 0, so items that
            // were only viewed rank after items that were used.
            LoadPage(lstItems, _objItemsDB.GetAllNodes()
                .OrderByDescending(objNode => AXmlDB.GetOptionalIntegerAttribute(objNode, CONST_S_ATT_USES, 0))
                .ThenByDescending(objNode => AXmlDB.GetOptionalIntegerAttribute(objNode, CONST_S_ATT_VIEWS, 0))
                .Select(ReadIdentifiers), iOffset, iPage);
        }

        public void LoadRecentItems(IList<ILIBRARY_ITEM> lstItems, int iOffset, int iPage)
        {
            LoadPage(lstItems, GetRecentNodes().Select(ReadIdentifiers), iOffset, iPage);
        }

        /// <summary>
        /// Items used together with the given one, most often first.
        /// </summary>
        public void LoadRelatedItems(IList<ILIBRARY_ITEM> lstItems, ILIBRARY_ITEM objItem, int iOffset, int iPage)
        {
            // An item never logged has no node, and the caller's list is left unchanged.
            XmlNode objNode = _objItemsDB.GetNode(GetIdentifiers(objItem));
            if (objNode == null)
                return;
            // The item's rel children in descending count order; LoadPage skips any that cannot be
            // loaded.
            LoadPage(lstItems, objNode.ChildNodes.OfType<XmlNode>()
                .OrderByDescending(objRel => AXmlDB.GetOptionalIntegerAttribute(objRel, CONST_S_ATT_COUNT, 0))
                .Select(ReadIdentifiers), iOffset, iPage);
        }

        /// <summary>
        /// Counts a use of the item and links it both ways with each item used before it.
        /// </summary>
        public void LogUse(IList<ILIBRARY_ITEM> lstPreviouslyUsed, ILIBRARY_ITEM objItem)
        {
            string[] arrIdentifiers = GetIdentifiers(objItem);
            XmlNode objNode = GetOrCreateItemNode(arrIdentifiers);
            Increment(objNode, CONST_S_ATT_USES);
            // The last attribute is stamped in UTC, and GetRecentNodes ranks by it.
            AXmlDB.SetDateTimeAttribute(objNode, CONST_S_ATT_LAST, DateTime.UtcNow);

            // The item itself and null entries are skipped. An item listed twice adds to this
            // item's rel count once per occurrence.
            foreach (ILIBRARY_ITEM objPrevious in lstPreviouslyUsed.Where(objPrevious => objPrevious != null && !objPrevious.Equals(objItem)))
            {
                string[] arrPrevious = GetIdentifiers(objPrevious);
                IncrementRelation(objNode, arrPrevious);
                // Only the rel link is added to the earlier item; its uses and last attributes are
                // left as they are. A node created here has no last value, so it sorts last among
                // recent items.
                XmlNode objPreviousNode = GetOrCreateItemNode(arrPrevious);
                IncrementRelation(objPreviousNode, arrIdentifiers);
                // Each earlier item's node is saved inside the loop, this item's node is saved
                // after it, and one Commit follows all the saves.
                _objItemsDB.SaveNode(objPreviousNode);
            }
            _objItemsDB.SaveNode(objNode);
            _objItemsDB.Commit();
        }

        static void IncrementRelation(XmlNode objNode, string[] arrRelated)
        {
            // Matching uses the identifier built by AXmlDB.GetIdentifier and ignores case. The
            // first match gets the increment; otherwise a new rel child is appended, and the
            // increment sets its count to 1.
            string sRelated = AXmlDB.GetIdentifier(arrRelated);
            XmlNode objRelation = objNode.ChildNodes.OfType<XmlNode>().FirstOrDefault(objRel => sRelated.Equals(AXmlDB.GetIdentifier(ReadIdentifiers(objRel)), StringComparison.InvariantCultureIgnoreCase));
            if (objRelation == null)
                objRelation = objNode.AppendChild(CreateItemNode(CONST_S_RELATED_TAG, arrRelated));
            Increment(objRelation, CONST_S_ATT_COUNT);
        }

        public void LogView(ILIBRARY_ITEM objItem)
        {
            // Same bookkeeping as LogUse, but for the views counter and without any rel links.
            XmlNode objNode = GetOrCreateItemNode(GetIdentifiers(objItem));
            Increment(objNode, CONST_S_ATT_VIEWS);
            AXmlDB.SetDateTimeAttribute(objNode, CONST_S_ATT_LAST, DateTime.UtcNow);
            _objItemsDB.SaveNode(objNode);
            _objItemsDB.Commit();
        }

        public void LogSearch(string sSearch)
        {
            // The search text is the key. A text not seen before gets a new search element whose
            // count becomes 1 and whose last attribute is stamped now.
            XmlNode objNode = _objSearchesDB.GetNode(sSearch);
            if (objNode == null)
            {
                objNode = AXmlDB.CreateNewEmptyElement("search");
                AXmlDB.SetStringAttribute(objNode, "text", sSearch);
            }
            Increment(objNode, CONST_S_ATT_COUNT);
            AXmlDB.SetDateTimeAttribute(objNode, CONST_S_ATT_LAST, DateTime.UtcNow);
            _objSearchesDB.SaveNode(objNode);
            _objSearchesDB.Commit();
        }

        /// <summary>
        /// Neither override changes anything in this class.
        /// </summary>
        public override void DisableCaching() { }
        public override void EnableCaching() { }
    }
}
