/*
 * Reads a library's price data from three XML files in the prices folder under the library's
 * common path: zones, product prices keyed by part number and zone, and option prices keyed by
 * group, option and zone. Each public method opens the file it needs through GetPricesFile and a
 * new XML DB object, filters price nodes with the case-insensitive Is test, and turns matches into
 * the small nested entity classes. Option prices carry their zone, resolved from zones.xml by
 * DoGetZone, while product prices carry only their value. Only the full option price list uses the
 * option DAO, which is created on first use and then kept.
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
    /// Prices of a library, in the "prices" folder of its common folder:
    /// zones.xml &lt;zones metadate&gt;&lt;zone nb nm/&gt;, products.xml &lt;prices&gt;&lt;price pn zone v/&gt; and
    /// options.xml &lt;prices&gt;&lt;price grp opt zone v pct/&gt;.
    /// </summary>
    public class XmlDAOPricing : AXMLLocationAwareDAO, IPricingDAO, IIDSLocationAwareDAO
    {
        /// <summary>
        /// Folder name joined to the library's common path; the attribute names below are the short
        /// keys used across the three files.
        /// </summary>
        const string CONST_S_PRICES_FOLDER = "prices";
        const string CONST_S_ZONE_TAG = "zone";
        const string CONST_S_PRICE_TAG = "price";
        const string CONST_S_ATT_NUMBER = "nb";
        const string CONST_S_ATT_NAME = "nm";
        const string CONST_S_ATT_PART_NUMBER = "pn";
        const string CONST_S_ATT_ZONE = "zone";
        const string CONST_S_ATT_GROUP = "grp";
        const string CONST_S_ATT_OPTION = "opt";
        const string CONST_S_ATT_VALUE = "v";
        const string CONST_S_ATT_PERCENTAGE = "pct";
        const string CONST_S_ATT_METADATA_DATE = "metadate";

        /// <summary>
        /// Created lazily by GetOptionDAO and then reused for the life of this DAO.
        /// </summary>
        IOptionDAO _objOptionDAO;

        public XmlDAOPricing(ILOCATION objLocation) : base(objLocation)
        {
        }

        string GetPricesFile(ILIBRARY objLibrary, string sFileName)
        {
            // The path is common path, then prices, then the file name, e.g. ...\prices\zones.xml;
            // the library is located by its author's number and its own number.
            return Path.Combine(ServiceManager.GetCurrentLocationLibraryCommonPath(_objLocation, objLibrary.Author.Number, objLibrary.Number), CONST_S_PRICES_FOLDER, sFileName);
        }

        SingleTreeLevelXmlDB GetZonesDB(ILIBRARY objLibrary)
        {
            // Zones are keyed by their nb attribute, so GetNode on this DB looks a zone up by its
            // number.
            return new SingleTreeLevelXmlDB(GetPricesFile(objLibrary, "zones.xml"), "zones", new XmlTagType(CONST_S_ZONE_TAG, CONST_S_ATT_NUMBER));
        }

        List<XmlNode> GetProductPriceNodes(ILIBRARY objLibrary)
        {
            // Product price entries use part number and zone together as key; a new DB object is
            // built on every call, so nothing is kept between calls.
            return new SingleDepthXmlDB(GetPricesFile(objLibrary, "products.xml"), "prices", CONST_S_PRICE_TAG, new string[] { CONST_S_ATT_PART_NUMBER, CONST_S_ATT_ZONE }).GetAllNodes();
        }

        List<XmlNode> GetOptionPriceNodes(ILIBRARY objLibrary)
        {
            // Option price entries use group, option and zone together as key.
            return new SingleDepthXmlDB(GetPricesFile(objLibrary, "options.xml"), "prices", CONST_S_PRICE_TAG, new string[] { CONST_S_ATT_GROUP, CONST_S_ATT_OPTION, CONST_S_ATT_ZONE }).GetAllNodes();
        }

        static bool Is(XmlNode objNode, string sAttribute, string sValue)
        {
            // Matches one attribute against sValue ignoring case; sValue is the receiver of
            // Equals, so it must not be null.
            return sValue.Equals(AXmlDB.GetStringAttribute(objNode, sAttribute), StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Option groups and options of the full price list are read through a texture-aware
        /// option DAO of this location.
        /// </summary>
        IOptionDAO GetOptionDAO()
        {
            if (_objOptionDAO == null)
                _objOptionDAO = new XmlDAOOption(_objLocation, ((ITextureDAO)new XmlDAOTexture(_objLocation)).GetTexture);
            return _objOptionDAO;
        }

        XmlPriceZone DoGetZone(ILIBRARY objLibrary, string sNumber)
        {
            // A zone number with no entry in zones.xml still yields a zone, named after its
            // number; e.g. zone Z2 missing from the file gets Name Z2, and a listed zone with no
            // nm attribute gets the same fallback.
            XmlNode objNode = GetZonesDB(objLibrary).GetNode(sNumber);
            XmlPriceZone objZone = new XmlPriceZone(objLibrary);
            objZone.Number = sNumber;
            objZone.Name = objNode == null ? sNumber : AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_ATT_NAME, sNumber);
            return objZone;
        }

        XmlOptionPrice DoGetOptionPrice(ILIBRARY objLibrary, XmlNode objNode, IOPTION_GROUP objGroup, IOPTION objOption)
        {
            XmlOptionPrice objPrice = new XmlOptionPrice(objLibrary, DoGetZone(objLibrary, AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_ZONE)), objGroup, objOption);
            // The v attribute is read as a double; pct is optional and defaults to false, so an
            // entry with v="12.5" and no pct is an absolute amount of 12.5.
            objPrice.Price = AXmlDB.GetDoubleAttribute(objNode, CONST_S_ATT_VALUE);
            objPrice.IsPercentage = AXmlDB.GetOptionalBooleanAttribute(objNode, CONST_S_ATT_PERCENTAGE, false);
            return objPrice;
        }

        XmlProductPrice DoGetProductPrice(XmlNode objNode)
        {
            // Only the value is kept; the node's part number and zone are not carried into the
            // price object.
            XmlProductPrice objPrice = new XmlProductPrice();
            objPrice.Price = AXmlDB.GetDoubleAttribute(objNode, CONST_S_ATT_VALUE);
            return objPrice;
        }

        public ILIBRARY_PRICES_INFO GetPricesInfo(ILIBRARY objLibrary)
        {
            XmlNode objRootNode = GetZonesDB(objLibrary).GetRootNodeInfo();
            // No root node in zones.xml means no price info at all, and the caller gets null
            // rather than an empty info object.
            if (objRootNode == null)
                return null;

            XmlLibraryPricesInfo objInfo = new XmlLibraryPricesInfo();
            objInfo.Library = objLibrary;
            // A missing metadate attribute gives DateTime.MinValue.
            objInfo.MetadataDateUTC = AXmlDB.GetOptionalDateTimeAttribute(objRootNode, CONST_S_ATT_METADATA_DATE, DateTime.MinValue);
            // Both kinds of entries are added up, e.g. 40 product prices and 15 option prices give
            // 55; zones are not counted.
            objInfo.PricesCount = GetProductPriceNodes(objLibrary).Count + GetOptionPriceNodes(objLibrary).Count;
            return objInfo;
        }

        public void LoadPriceZones(IList<IEDITABLE_PRICE_ZONE> lstPriceZones, ILIBRARY objLibrary)
        {
            // Appends to the caller's list without clearing it; a zone without nm is named after
            // its number.
            foreach (XmlNode objNode in GetZonesDB(objLibrary).GetAllNodes())
            {
                XmlPriceZone objZone = new XmlPriceZone(objLibrary);
                objZone.Number = AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_NUMBER);
                objZone.Name = AXmlDB.GetOptionalStringAttribute(objNode, CONST_S_ATT_NAME, objZone.Number);
                lstPriceZones.Add(objZone);
            }
        }

        public void LoadOptionPrices(IList<IEDITABLE_OPTION_PRICE> lstPrices, ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption)
        {
            // Keeps the entry of every zone for this group and option, and each DoGetOptionPrice
            // call rereads zones.xml to resolve that entry's zone.
            foreach (XmlNode objNode in GetOptionPriceNodes(objLibrary).Where(objItem => Is(objItem, CONST_S_ATT_GROUP, objGroup.Number) && Is(objItem, CONST_S_ATT_OPTION, objOption.Number)))
                lstPrices.Add(DoGetOptionPrice(objLibrary, objNode, objGroup, objOption));
        }

        public void LoadProductPrices(IList<IEDITABLE_PRODUCT_PRICE> lstPrices, ILIBRARY objLibrary, IPRODUCT objProduct)
        {
            // Matches on part number alone, so the product's prices for all zones are added.
            foreach (XmlNode objNode in GetProductPriceNodes(objLibrary).Where(objItem => Is(objItem, CONST_S_ATT_PART_NUMBER, objProduct.PartNumber)))
                lstPrices.Add(DoGetProductPrice(objNode));
        }

        public void LoadOptionPriceList(IList<IEDITABLE_OPTION_PRICE> lstPrices, ILIBRARY objLibrary)
        {
            // Unlike LoadOptionPrices, the group and option come from each node and are resolved
            // through the option DAO, once per price entry.
            foreach (XmlNode objNode in GetOptionPriceNodes(objLibrary))
            {
                IOPTION_GROUP objGroup = GetOptionDAO().GetOptionGroup(objLibrary, AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_GROUP));
                IOPTION objOption = GetOptionDAO().GetOption(objLibrary, AXmlDB.GetStringAttribute(objNode, CONST_S_ATT_OPTION));
                lstPrices.Add(DoGetOptionPrice(objLibrary, objNode, objGroup, objOption));
            }
        }

        public void LoadProductPriceList(IList<IEDITABLE_PRODUCT_PRICE> lstPrices, ILIBRARY objLibrary)
        {
            // Adds every product price in the file, for all products and zones.
            foreach (XmlNode objNode in GetProductPriceNodes(objLibrary))
                lstPrices.Add(DoGetProductPrice(objNode));
        }

        public IPRODUCT_PRICE GetProductPrice(ILIBRARY objLibrary, IPRODUCT objProduct, IPRICE_ZONE objZone)
        {
            // Returns the first entry matching both part number and zone, or null when none does;
            // any later duplicate is ignored.
            XmlNode objNode = GetProductPriceNodes(objLibrary).FirstOrDefault(objItem => Is(objItem, CONST_S_ATT_PART_NUMBER, objProduct.PartNumber) && Is(objItem, CONST_S_ATT_ZONE, objZone.Number));
            return objNode == null ? null : DoGetProductPrice(objNode);
        }

        public IOPTION_PRICE GetOptionPrice(ILIBRARY objLibrary, IOPTION_GROUP objGroup, IOPTION objOption, IPRICE_ZONE objZone)
        {
            // Same lookup for options: group, option and zone must all match.
            XmlNode objNode = GetOptionPriceNodes(objLibrary).FirstOrDefault(objItem => Is(objItem, CONST_S_ATT_GROUP, objGroup.Number) && Is(objItem, CONST_S_ATT_OPTION, objOption.Number) && Is(objItem, CONST_S_ATT_ZONE, objZone.Number));
            return objNode == null ? null : DoGetOptionPrice(objLibrary, objNode, objGroup, objOption);
        }

        /// <summary>
        /// The caching switches are empty, as each call builds its DB objects anew.
        /// </summary>
        public override void DisableCaching() { }
        public override void EnableCaching() { }

        /// <summary>
        /// The library is fixed at construction; number and name are filled in by DoGetZone or
        /// LoadPriceZones.
        /// </summary>
        class XmlPriceZone : IEDITABLE_PRICE_ZONE
        {
            public XmlPriceZone(ILIBRARY objLibrary) { Library = objLibrary; }
            public ILIBRARY Library { get; }
            public string Number { get; set; }
            public string Name { get; set; }
        }

        class XmlProductPrice : IEDITABLE_PRODUCT_PRICE
        {
            public double Price { get; set; }
        }

        /// <summary>
        /// Library, zone, group and option are fixed at construction; only the amount and the
        /// percentage flag are set afterwards.
        /// </summary>
        class XmlOptionPrice : IEDITABLE_OPTION_PRICE
        {
            public XmlOptionPrice(ILIBRARY objLibrary, IPRICE_ZONE objZone, IOPTION_GROUP objGroup, IOPTION objOption)
            {
                Library = objLibrary;
                PriceZone = objZone;
                Group = objGroup;
                Option = objOption;
            }
            public ILIBRARY Library { get; }
            public IPRICE_ZONE PriceZone { get; }
            public IOPTION_GROUP Group { get; }
            public IOPTION Option { get; }
            public double Price { get; set; }
            public bool IsPercentage { get; set; }
        }

        /// <summary>
        /// Filled in once by GetPricesInfo.
        /// </summary>
        class XmlLibraryPricesInfo : ILIBRARY_PRICES_INFO
        {
            public ILIBRARY Library { get; set; }
            public DateTime MetadataDateUTC { get; set; }
            public int PricesCount { get; set; }
        }
    }
}
