/*
 * Holds all data of an editable product in memory and serves it straight from fields, with no
 * loading step. Each value has two views: the public editable members, and explicit IPRODUCT
 * members that return read-only types over the same fields. The constructor creates one backing
 * list for classifications and one for texture layers, and wraps each twice: once in a
 * GenericDualList for editing and once in a ReadOnlyCollection for IPRODUCT. Identity, equality
 * and hashing rest only on the part number, compared ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    internal class XmlProduct : IEDITABLE_PRODUCT
                               , R_RALMETEC2013_0002
                               , R_RALMETEC2013_0003
                               , R_RALMETEC2013_0004
                               , R_RALMETEC2013_0005
                               , R_RALMETEC2013_0010
                               , R_RALMETEC2013_0011
                               , R_RALMETEC2013_0015
                               , R_RALMETEC2013_0016
                               , R_RALMETEC2013_0029
                               , R_RALMETEC2013_0030
                               , R_RALMETEC2013_0027
                               , R_RALMETEC2013_0028
    {
#region Member Fields
        /// <summary>
        /// The constructor gives this value to LastModificationUTC; it stays until
        /// UpdateLastModificationUTC or the public setter replaces it.
        /// </summary>
        public static readonly DateTime CONST_DT_DEFAULT_DATE = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private ILIBRARY _objLibrary;

        /// <summary>
        /// This field and the read-only one below are both built by the constructor over one list
        /// instance.
        /// </summary>
        private GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION> _lstClassifications;
        private ReadOnlyCollection<IPRODUCT_CLASSIFICATION> _lstReadOnlyClassifications;
        private IEDITABLE_OPTION_RULE _objRule;

        private string _sPartNumber;
        private string _sDescription;
        private IEDITABLE_PRODUCT _objMirrorProduct;

        private IEDITABLE_PRODUCT_DWG _objDWGGraphic2D;
        private IEDITABLE_PRODUCT_DWG _objDWGGraphic3D;
        private IEDITABLE_PRODUCT_RFA _objRFAGraphic;
        private IEDITABLE_PRODUCT_RVT _objRVTGraphic;
        private IEDITABLE_PRODUCT_SKP _objSKPGraphic2D;
        private IEDITABLE_PRODUCT_SKP _objSKPGraphic3D;

        /// <summary>
        /// The layers field and its read-only view below are likewise built over one shared list
        /// instance.
        /// </summary>
        private GenericDualList<IEDITABLE_TEXTURE_LAYER, ITEXTURE_LAYER> _lstLayers;
        private ReadOnlyCollection<ITEXTURE_LAYER> _lstReadOnlyLayers;

        private double _dWidth;
        private double _dHeight;
        private double _dLength;
        private double _dDefaultHeight;
#endregion

#region Constructors
        /// <summary>
        /// Rule, mirror product, description and every graphic start null from field defaults. All
        /// four dimensions start at 0.0, DefaultHeight through its field default.
        /// </summary>
        public XmlProduct(string sPartNumber, ILIBRARY objLibrary)
        {
            _sPartNumber = sPartNumber;
            _objLibrary = objLibrary;

            List<ITEXTURE_LAYER> lstListTextureLayer = new List<ITEXTURE_LAYER>();
            _lstLayers = new GenericDualList<IEDITABLE_TEXTURE_LAYER, ITEXTURE_LAYER>(lstListTextureLayer);
            // ReadOnlyCollection wraps lstListTextureLayer rather than copying it, so
            // IPRODUCT.Layers shows the entries of that same list. The local variable is not kept,
            // so the two wrappers are the only references to the list.
            _lstReadOnlyLayers = new ReadOnlyCollection<ITEXTURE_LAYER>(lstListTextureLayer);

            List<IPRODUCT_CLASSIFICATION> lstListClassifications = new List<IPRODUCT_CLASSIFICATION>();
            _lstClassifications = new GenericDualList<IEDITABLE_PRODUCT_CLASSIFICATION, IPRODUCT_CLASSIFICATION>(lstListClassifications);
            _lstReadOnlyClassifications = new ReadOnlyCollection<IPRODUCT_CLASSIFICATION>(lstListClassifications);

            // Goes through the auto-property setter, replacing DateTime's default value.
            LastModificationUTC = CONST_DT_DEFAULT_DATE;
            _dWidth = 0.0;
            _dHeight = 0.0;
            _dLength = 0.0;
        }
#endregion

#region Methods (Interface)
        /// <summary>
        /// Explicit IPRODUCT members return the same stored references, typed as their read-only
        /// interfaces, so a caller holding the IPRODUCT view sees later edits.
        /// </summary>
        ReadOnlyCollection<IPRODUCT_CLASSIFICATION> IPRODUCT.Classifications { get { return _lstReadOnlyClassifications; } }

        IOPTION_RULE IPRODUCT.Rule { get { return _objRule; } }
        IPRODUCT IPRODUCT.MirrorProduct { get { return _objMirrorProduct; } }

        IPRODUCT_DWG IPRODUCT.DWG2D { get { return _objDWGGraphic2D; } }
        IPRODUCT_DWG IPRODUCT.DWG3D { get { return _objDWGGraphic3D; } }
        IPRODUCT_RFA IPRODUCT.RFA { get { return _objRFAGraphic; } }
        IPRODUCT_RVT IPRODUCT.RVT { get { return _objRVTGraphic; } }
        IPRODUCT_SKP IPRODUCT.SKP2D { get { return _objSKPGraphic2D; } }
        IPRODUCT_SKP IPRODUCT.SKP3D { get { return _objSKPGraphic3D; } }

        ReadOnlyCollection<ITEXTURE_LAYER> IPRODUCT.Layers { get { return _lstReadOnlyLayers; } }
#endregion

#region Methods (Public)
        /// <summary>
        /// DateTime.Now is local time; ToUniversalTime converts it, so the stored value is UTC
        /// whatever the machine's time zone.
        /// </summary>
        public void UpdateLastModificationUTC()
        {
            LastModificationUTC = DateTime.Now.ToUniversalTime();
        }
#endregion

#region Properties
        /// <summary>
        /// The public setter lets any caller store a given timestamp instead of the current time.
        /// </summary>
        public DateTime LastModificationUTC
        {
            get;
            set;
        }
#endregion

#region IEDITABLE_PRODUCT
        public ILIBRARY Library { get { return _objLibrary; } }

        /// <summary>
        /// Returns the editable view built over the same list that IPRODUCT.Classifications wraps.
        /// </summary>
        public IList<IEDITABLE_PRODUCT_CLASSIFICATION> Classifications { get { return _lstClassifications; } }

        /// <summary>
        /// The explicit IPRODUCT dimensions read the same fields as the public Width, Height and
        /// Length, so both views always agree.
        /// </summary>
        double IPRODUCT.Width { get { return _dWidth; } }

        double IPRODUCT.Height { get { return _dHeight; } }

        double IPRODUCT.Length { get { return _dLength; } }

        /// <summary>
        /// Identifier, Equals and GetHashCode all follow this value, so a product renamed while
        /// stored in a hash-based collection may no longer be found.
        /// </summary>
        public string PartNumber { get { return _sPartNumber; } set { _sPartNumber = value; } }

        public IEDITABLE_OPTION_RULE Rule { get { return _objRule; } set { _objRule = value; } }

        public string Description { get { return _sDescription; } set { _sDescription = value; } }

        public IEDITABLE_PRODUCT MirrorProduct { get { return _objMirrorProduct; } set { _objMirrorProduct = value; } }

        public IEDITABLE_PRODUCT_DWG DWG2D { get { return _objDWGGraphic2D; } set { _objDWGGraphic2D = value; } }
        public IEDITABLE_PRODUCT_DWG DWG3D { get { return _objDWGGraphic3D; } set { _objDWGGraphic3D = value; } }
        public IEDITABLE_PRODUCT_RFA RFA { get { return _objRFAGraphic; } set { _objRFAGraphic = value; } }
        public IEDITABLE_PRODUCT_RVT RVT { get { return _objRVTGraphic; } set { _objRVTGraphic = value; } }
        public IEDITABLE_PRODUCT_SKP SKP2D { get { return _objSKPGraphic2D; } set { _objSKPGraphic2D = value; } }
        public IEDITABLE_PRODUCT_SKP SKP3D { get { return _objSKPGraphic3D; } set { _objSKPGraphic3D = value; } }

        /// <summary>
        /// The editable view over the list that IPRODUCT.Layers wraps.
        /// </summary>
        public IList<IEDITABLE_TEXTURE_LAYER> Layers { get { return _lstLayers; } }

        public double Width { get { return _dWidth; } set { _dWidth = value; } }

        public double Height { get { return _dHeight; } set { _dHeight = value; } }

        public double DefaultHeight { get { return _dDefaultHeight; } set { _dDefaultHeight = value; } }

        public double Length { get { return _dLength; } set { _dLength = value; } }
#endregion

#region R_RALMETEC2013_0027, R_RALMETEC2013_0028
        /// <summary>
        /// Only the part number, not the library, so products with the same part number in
        /// different libraries share one identifier.
        /// </summary>
        public string Identifier { get { return PartNumber; } }
        public string EntityType { get { return ProductServices.CONST_S_LIBRARY_ITEM_TYPE; } }
#endregion

#region GetHashCode and Equals methods
        public override bool Equals(object objCompared)
        {
            try
            {
                if (objCompared == null || !(objCompared is IPRODUCT))
                {
                    return false;
                }

                IPRODUCT objCompared2 = (IPRODUCT)objCompared;

                // A null part number on the other product throws NullReferenceException, which is
                // caught below and returned as false; a null part number here only makes
                // string.Equals return false.
                return objCompared2.PartNumber.Equals(PartNumber, StringComparison.InvariantCultureIgnoreCase);
            }
            catch (System.NullReferenceException)
            {
                return false;
            }
            catch (System.InvalidCastException)
            {
                return false;
            }
        }

        /// <summary>
        /// Null part numbers all hash to 0.
        /// </summary>
        public override int GetHashCode()
        {
            // The hash follows the part number ignoring case, matching Equals.
            return PartNumber == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(PartNumber);
        }
#endregion
    }
}
