/*
 * Plain entity classes holding author, library, classification, graphic, tag, family, resource and
 * compare data read from a location's XML files. Each class implements an editable interface and,
 * through explicit members, the matching read-only interface. Those members return the same
 * objects, or read-only wrappers over the class's own lists. Identities such as Number, GUID or
 * Filename are fixed by the constructor, while the rest is settable. Part-number and
 * parameter-name lookups ignore case throughout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Author as stored in the location's authors.xml: &lt;author nb nm mcode acad revit angle scale tex texdate&gt;.
    /// </summary>
    internal class XmlAuthor : IEDITABLE_AUTHOR
    {
        /// <summary>
        /// Location and Number are set once here; every other property keeps its default until
        /// assigned.
        /// </summary>
        public XmlAuthor(ILOCATION objLocation, string sNumber)
        {
            Location = objLocation;
            Number = sNumber;
        }

        public ILOCATION Location { get; }
        public string Number { get; }
        public string Name { get; set; }
        public string ManufacturerCode { get; set; }
        public string AutoCADDefaultHeightName { get; set; }
        public string RevitDefaultHeightName { get; set; }
        public AngleUnitType AngleUnit { get; set; }
        public ScaleUnitType ScaleUnit { get; set; }
        public bool ContainsTextures { get; set; }
        public DateTime TexturesMetadataDateUTC { get; set; }
    }

    /// <summary>
    /// Library as stored under its author in authors.xml: &lt;library nb nm desc ver code …/&gt;.
    /// </summary>
    internal class XmlLibrary : IEDITABLE_LIBRARY
    {
        public XmlLibrary(XmlAuthor objAuthor, string sNumber)
        {
            Author = objAuthor;
            Number = sNumber;
        }

        /// <summary>
        /// Taken from the author, so a library always reports its author's location.
        /// </summary>
        public ILOCATION Location { get { return Author.Location; } }
        public IEDITABLE_AUTHOR Author { get; }
        /// <summary>
        /// Read-only view of the same author object.
        /// </summary>
        IAUTHOR ILIBRARY.Author { get { return Author; } }
        public string Number { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string CatalogCode { get; set; }
        public AngleUnitType AngleUnit { get; set; }
        public ScaleUnitType ScaleUnit { get; set; }
        public bool IsPricingON { get; set; }
        public bool IsTexturesON { get; set; }
        public DateTime PricesMetadataDateUTC { get; set; }
        public DateTime VersionDateUTC { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsPricesPrivate { get; set; }
    }

    /// <summary>
    /// Classification of classifications.xml: &lt;class nb nm ord&gt; nesting its sub-classes and
    /// holding &lt;prod pn/&gt; and &lt;typ nb/&gt; links.
    /// </summary>
    internal class XmlProductClassification : IEDITABLE_PRODUCT_CLASSIFICATION
    {
        /// <summary>
        /// Backing lists of the classification. Each editable list below is given the same list
        /// that the matching read-only member wraps.
        /// </summary>
        private List<IPRODUCT_CLASSIFICATION> _lstChildren = new List<IPRODUCT_CLASSIFICATION>();
        private List<IPRODUCT> _lstProducts = new List<IPRODUCT>();
        private List<ILIBRARY_TYPICAL> _lstTypicals = new List<ILIBRARY_TYPICAL>();

        public XmlProductClassification(ILIBRARY objLibrary, string sNumber)
        {
            Library = objLibrary;
            Number = sNumber;
            Children = new GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION>(_lstChildren);
            Products = new GenericDualList<IEDITABLE_PRODUCT, IPRODUCT>(_lstProducts);
            Typicals = new GenericDualList<IEDITABLE_TYPICAL, ILIBRARY_TYPICAL>(_lstTypicals);
        }

        public ILIBRARY Library { get; }
        public string Number { get; }
        public string Name { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Settable; the read-only Parent returns this same object.
        /// </summary>
        public IEDITABLE_PRODUCT_CLASSIFICATION Parent { get; set; }
        public IList<IEDITABLE_PRODUCT_CLASSIFICATION> Children { get; }
        public IList<IEDITABLE_PRODUCT> Products { get; }
        public IList<IEDITABLE_TYPICAL> Typicals { get; }

        IPRODUCT_CLASSIFICATION IPRODUCT_CLASSIFICATION.Parent { get { return Parent; } }
        /// <summary>
        /// AsReadOnly wraps the current list on each call, so the view reflects later additions and
        /// removals.
        /// </summary>
        ReadOnlyCollection<IPRODUCT_CLASSIFICATION> IPRODUCT_CLASSIFICATION.Children { get { return _lstChildren.AsReadOnly(); } }
        ReadOnlyCollection<IPRODUCT> IPRODUCT_CLASSIFICATION.Products { get { return _lstProducts.AsReadOnly(); } }
        ReadOnlyCollection<ILIBRARY_TYPICAL> IPRODUCT_CLASSIFICATION.Typicals { get { return _lstTypicals.AsReadOnly(); } }
    }

    /// <summary>
    /// A graphic file of a product: &lt;dwg2d fn size date …/&gt; and the like under &lt;prod&gt;.
    /// </summary>
    internal class XmlProductGraphic : IEDITABLE_PRODUCT_GRAPHIC
    {
        public XmlProductGraphic(IPRODUCT objProduct, string sFilename)
        {
            Product = objProduct;
            Filename = sFilename;
        }

        public IPRODUCT Product { get; }
        public string Filename { get; }
        /// <summary>
        /// Changed only through UpdateFileInfo.
        /// </summary>
        public long FileSize { get; private set; }
        public DateTime FileDateUTC { get; private set; }

        /// <summary>
        /// Reads the size and last write time of the file at the path. FileInfo.Length throws
        /// FileNotFoundException if the file does not exist.
        /// </summary>
        public void UpdateFileInfo(string sFileName) { UpdateFileInfo(new FileInfo(sFileName)); }
        public void UpdateFileInfo(FileInfo objInfo) { UpdateFileInfo(objInfo.Length, objInfo.LastWriteTimeUtc); }
        /// <summary>
        /// Stores the values as given, without converting the time to UTC.
        /// </summary>
        public void UpdateFileInfo(long iFilesize, DateTime dtLastWriteTime)
        {
            FileSize = iFilesize;
            FileDateUTC = dtLastWriteTime;
        }
    }

    /// <summary>
    /// DWG and SKP graphics add a layer name plus 3D and mirrored flags to the shared file data.
    /// </summary>
    internal class XmlProductDWG : XmlProductGraphic, IEDITABLE_PRODUCT_DWG
    {
        public XmlProductDWG(IPRODUCT objProduct, string sFilename) : base(objProduct, sFilename) { }
        public string Layer { get; set; }
        public bool Is3D { get; set; }
        public bool IsMirrored { get; set; }
    }

    internal class XmlProductSKP : XmlProductGraphic, IEDITABLE_PRODUCT_SKP
    {
        public XmlProductSKP(IPRODUCT objProduct, string sFilename) : base(objProduct, sFilename) { }
        public string Layer { get; set; }
        public bool Is3D { get; set; }
        public bool IsMirrored { get; set; }
    }

    /// <summary>
    /// The text and CSV details are separate objects that stay null until assigned. The read-only
    /// members return the same objects.
    /// </summary>
    internal class XmlProductRFA : XmlProductGraphic, IEDITABLE_PRODUCT_RFA
    {
        public XmlProductRFA(IPRODUCT objProduct, string sFilename) : base(objProduct, sFilename) { }
        public string FamilyType { get; set; }
        public bool IsMirrored { get; set; }
        public IEDITABLE_PRODUCT_RFA_TEXT TextInfo { get; set; }
        public IEDITABLE_PRODUCT_RFA_CSV CSVInfo { get; set; }
        IPRODUCT_RFA_TEXT IPRODUCT_RFA.TextInfo { get { return TextInfo; } }
        IPRODUCT_RFA_CSV IPRODUCT_RFA.CSVInfo { get { return CSVInfo; } }
    }

    internal class XmlProductRVT : XmlProductGraphic, IEDITABLE_PRODUCT_RVT
    {
        public XmlProductRVT(IPRODUCT objProduct, string sFilename) : base(objProduct, sFilename) { }
        public string Identifier { get; set; }
    }

    /// <summary>
    /// Tag of tags.xml: &lt;tag nm&gt;&lt;prod pn/&gt;…&lt;/tag&gt;.
    /// </summary>
    internal class XmlProductTag : IEDITABLE_PRODUCT_TAG
    {
        /// <summary>
        /// Part numbers in insertion order; nothing here prevents duplicates.
        /// </summary>
        private List<string> _lstPartNumbers = new List<string>();

        public string Name { get; set; }
        /// <summary>
        /// Returns the list itself, so callers edit the tag's part numbers directly.
        /// </summary>
        public IList<string> ProductPartNumbers { get { return _lstPartNumbers; } }
        ReadOnlyCollection<string> IPRODUCT_TAG.ProductPartNumbers { get { return _lstPartNumbers.AsReadOnly(); } }
    }

    /// <summary>
    /// Parameter of a family with its value per product part number.
    /// </summary>
    internal class XmlProductParameter : IEDITABLE_PRODUCT_PARAMETER
    {
        /// <summary>
        /// One value per part number. The comparer ignores case, so "ab-1" and "AB-1" share one
        /// entry.
        /// </summary>
        private Dictionary<string, string> _mapValues = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        public XmlProductParameter(string sName) { Name = sName; }

        public string Name { get; }
        public bool ContainsValue(string sPartNumber) { return _mapValues.ContainsKey(sPartNumber); }
        /// <summary>
        /// Gives null for an unknown part number; ContainsValue tells that case apart from a stored
        /// null.
        /// </summary>
        public string GetValue(string sPartNumber) { return ContainsValue(sPartNumber) ? _mapValues[sPartNumber] : null; }
        /// <summary>
        /// Overwrites any existing value. For example, adding "10" and then "12" for the same part
        /// number leaves "12".
        /// </summary>
        public void AddProductValue(string sPartNumber, string sValue) { _mapValues[sPartNumber] = sValue; }
        /// <summary>
        /// The live dictionary, read by code in this assembly.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Values { get { return _mapValues; } }

        public string Formula { get; set; }
        public string Group { get; set; }
        public bool Locked { get; set; }
        public bool Remove { get; set; }
        public bool Reporting { get; set; }
        public int Creation { get; set; }
        public int Discipline { get; set; }
        public int RevitCategory { get; set; }
        public int RevitGroup { get; set; }
        public int RevitParameterStatus { get; set; }
        public int RevitStorageType { get; set; }
        public int RevitType { get; set; }
        public int Type { get; set; }
    }

    /// <summary>
    /// Family of families.xml: &lt;family guid nm ver comp&gt;&lt;prod pn/&gt;&lt;param nm …&gt;&lt;val pn v/&gt;&lt;/param&gt;.
    /// </summary>
    internal class XmlProductFamily : IEDITABLE_PRODUCT_FAMILY
    {
        /// <summary>
        /// Part numbers are kept unique, ignoring case, by AddProduct. Parameters are found by
        /// name, also ignoring case.
        /// </summary>
        private List<string> _lstProducts = new List<string>();
        private List<XmlProductParameter> _lstParameters = new List<XmlProductParameter>();

        public XmlProductFamily(ILIBRARY objLibrary, string sGUID)
        {
            Library = objLibrary;
            // The GUID is fixed here, and no member changes it.
            GUID = sGUID;
        }

        public ILIBRARY Library { get; }
        public string GUID { get; }
        public string Computer { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }

        public bool ContainsParameter(string sName) { return GetParameter(sName) != null; }
        public bool ContainsProduct(string sPartNumber) { return _lstProducts.Contains(sPartNumber, StringComparer.InvariantCultureIgnoreCase); }

        /// <summary>
        /// Registers the part number, finds the parameter by name or creates and appends it, then
        /// sets its value. For example, ("P1","Width","600") followed by ("p1","width","650")
        /// leaves one product P1 and one Width parameter whose value for P1 is "650".
        /// </summary>
        public void SetProductValue(string sPartNumber, string sParamName, string sParamValue)
        {
            AddProduct(sPartNumber);
            XmlProductParameter objParameter = (XmlProductParameter)GetParameter(sParamName);
            if (objParameter == null)
            {
                objParameter = new XmlProductParameter(sParamName);
                _lstParameters.Add(objParameter);
            }
            objParameter.AddProductValue(sPartNumber, sParamValue);
        }

        internal void AddProduct(string sPartNumber)
        {
            if (!ContainsProduct(sPartNumber)) _lstProducts.Add(sPartNumber);
        }

        /// <summary>
        /// The cast throws InvalidCastException for any other parameter type. No name check is
        /// made, and GetParameter then returns the first parameter with a given name.
        /// </summary>
        public void AddParameter(IEDITABLE_PRODUCT_PARAMETER objParameter) { _lstParameters.Add((XmlProductParameter)objParameter); }
        public void ClearParameters() { _lstParameters.Clear(); }
        /// <summary>
        /// Removes every parameter with that name, ignoring case.
        /// </summary>
        public void RemoveParameter(string sParameterName) { _lstParameters.RemoveAll(objItem => objItem.Name.Equals(sParameterName, StringComparison.InvariantCultureIgnoreCase)); }
        public void RemoveParameter(IPRODUCT_PARAMETER objParameter) { RemoveParameter(objParameter.Name); }

        public IEDITABLE_PRODUCT_PARAMETER GetParameter(string sName)
        {
            return _lstParameters.FirstOrDefault(objItem => objItem.Name.Equals(sName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Returns a new list, so adding to or removing from it does not change the family's
        /// parameters.
        /// </summary>
        public IEnumerable<IEDITABLE_PRODUCT_PARAMETER> GetParameters() { return _lstParameters.ToList<IEDITABLE_PRODUCT_PARAMETER>(); }

        /// <summary>
        /// Parameter name and value of each parameter that has a value for the product.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetProductParameters(string sPartNumber)
        {
            // Only parameters holding a value for the part number appear, in parameter order. The
            // list is built now, so later edits don't change it.
            return _lstParameters.Where(objItem => objItem.ContainsValue(sPartNumber))
                .Select(objItem => new KeyValuePair<string, string>(objItem.Name, objItem.GetValue(sPartNumber))).ToList();
        }

        /// <summary>
        /// A copy of the part numbers, not the backing list.
        /// </summary>
        public IEnumerable<string> GetProducts() { return _lstProducts.ToList(); }

        IPRODUCT_PARAMETER IPRODUCT_FAMILY.GetParameter(string sName) { return GetParameter(sName); }
        IEnumerable<IPRODUCT_PARAMETER> IPRODUCT_FAMILY.GetParameters() { return _lstParameters.ToList<IPRODUCT_PARAMETER>(); }
    }

    /// <summary>
    /// Resource of resources.xml: &lt;resource nb title local&gt; with &lt;prod nb desc/&gt;, &lt;opt nb desc/&gt; and
    /// &lt;typ nb desc/&gt; items.
    /// </summary>
    internal class XmlLibraryResource : IEDITABLE_LIBRARY_RESOURCE
    {
        public XmlLibraryResource(ILIBRARY objLibrary, string sNumber)
        {
            Library = objLibrary;
            Number = sNumber;
        }

        public ILIBRARY Library { get; }
        public string Number { get; }
        public string Title { get; set; }
        public bool IsLocal { get; set; }
    }

    /// <summary>
    /// One item of a resource; the owner is the product, option or typical it stands for, read
    /// through the given function when asked.
    /// </summary>
    internal class XmlLibraryResourceItem : IEDITABLE_LIBRARY_RESOURCE_PRODUCT, IEDITABLE_LIBRARY_RESOURCE_FINISH_OPTION, IEDITABLE_LIBRARY_RESOURCE_TYPICAL
    {
        /// <summary>
        /// Called on every GetOwner; the result is not kept.
        /// </summary>
        private Func<IIDSEntity> _fnGetOwner;

        public XmlLibraryResourceItem(IEDITABLE_LIBRARY_RESOURCE objResource, string sNumber, Func<IIDSEntity> fnGetOwner)
        {
            LibraryResource = objResource;
            Number = sNumber;
            _fnGetOwner = fnGetOwner;
        }

        public IEDITABLE_LIBRARY_RESOURCE LibraryResource { get; }
        ILIBRARY_RESOURCE ILIBRARY_RESOURCE_ITEM.LibraryResource { get { return LibraryResource; } }
        public string Number { get; }
        public string ExtendedDescription { get; set; }
        public IIDSEntity GetOwner() { return _fnGetOwner(); }

        /// <summary>
        /// Each property calls the function again and casts with as. It gives null unless the owner
        /// implements that interface.
        /// </summary>
        public IPRODUCT Product { get { return GetOwner() as IPRODUCT; } }
        public IOPTION Option { get { return GetOwner() as IOPTION; } }
        public ITypical Typical { get { return GetOwner() as ITypical; } }
    }

    /// <summary>
    /// Part numbers added, removed or changed (another last modification date) in a new copy of a
    /// library compared with the installed one.
    /// </summary>
    public class XmlLibraryCompareResult : ILibraryCompareResult
    {
        /// <summary>
        /// All three lists start empty. The properties have no setters, so callers fill these lists
        /// through Add.
        /// </summary>
        public XmlLibraryCompareResult()
        {
            AddedProducts = new List<string>();
            RemovedProducts = new List<string>();
            ChangedProducts = new List<string>();
        }

        public IList<string> AddedProducts { get; }
        public IList<string> RemovedProducts { get; }
        public IList<string> ChangedProducts { get; }
    }
}
