/*
 * Stands in for an editable product known only by its part number and library, and loads the full
 * product on demand. Each member that needs product data calls _fnGetRealObject, which starts as
 * NotInitializedGet. The first call passes the part number and library to the stored
 * GetProductHandler, caches the returned product and switches the delegate to InitializedGet,
 * which only returns the cache. Library, PartNumber, Identifier, EntityType, Equals and
 * GetHashCode use local fields and never cause a load. Description, unlike in
 * XmlHollowDescriptedProduct, does cause a load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Requirements;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Core.DAO.XmlDAO
{
    /// <summary>
    /// Declares the same interfaces as XmlProduct and forwards data members to the product returned
    /// by the handler, so it can be passed wherever an IEDITABLE_PRODUCT is expected.
    /// </summary>
    internal class XmlHollowProduct : IEDITABLE_PRODUCT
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
        private ILIBRARY _objLibrary;
        private string _sPartNumber;

        /// <summary>
        /// Null until the first call through _fnGetRealObject; afterwards it holds whatever the
        /// handler returned.
        /// </summary>
        private IEDITABLE_PRODUCT _objRealObject;
        private GetProductHandler _evGetProduct;
        /// <summary>
        /// NotInitializedGet until a load has run, InitializedGet afterwards; members always call
        /// this rather than reading _objRealObject.
        /// </summary>
        private Func<IEDITABLE_PRODUCT> _fnGetRealObject;
#endregion

#region Constructors
        /// <summary>
        /// Only stores the handler; no load happens until a forwarded member is used.
        /// </summary>
        public XmlHollowProduct(string sPartNumber, ILIBRARY objLibrary, GetProductHandler evGetProduct)
        {
            _sPartNumber = sPartNumber;
            _objLibrary = objLibrary;

            _objRealObject = null;
            _evGetProduct = evGetProduct;
            _fnGetRealObject = NotInitializedGet;
        }
#endregion

#region Methods (Interface)
        public ILIBRARY Library { get { return _objLibrary; } }
        /// <summary>
        /// Only the local field changes. Before the first load this also changes what the handler
        /// is asked for; afterwards the loaded product keeps its own part number.
        /// </summary>
        public string PartNumber { get { return _sPartNumber; } set { _sPartNumber = value; } }
        #endregion

#region IPRODUCT
        /// <summary>
        /// The cast to IPRODUCT selects the read-only member variants on the loaded product instead
        /// of the editable ones below.
        /// </summary>
        ReadOnlyCollection<IPRODUCT_CLASSIFICATION> IPRODUCT.Classifications { get { return ((IPRODUCT)_fnGetRealObject()).Classifications; } }

        IOPTION_RULE IPRODUCT.Rule { get { return ((IPRODUCT)_fnGetRealObject()).Rule; } }
        IPRODUCT IPRODUCT.MirrorProduct { get { return ((IPRODUCT)_fnGetRealObject()).MirrorProduct; } }

        IPRODUCT_DWG IPRODUCT.DWG2D { get { return ((IPRODUCT)_fnGetRealObject()).DWG2D; } }
        IPRODUCT_DWG IPRODUCT.DWG3D { get { return ((IPRODUCT)_fnGetRealObject()).DWG3D; } }
        IPRODUCT_RFA IPRODUCT.RFA { get { return ((IPRODUCT)_fnGetRealObject()).RFA; } }
        IPRODUCT_RVT IPRODUCT.RVT { get { return ((IPRODUCT)_fnGetRealObject()).RVT; } }
        IPRODUCT_SKP IPRODUCT.SKP2D { get { return ((IPRODUCT)_fnGetRealObject()).SKP2D; } }
        IPRODUCT_SKP IPRODUCT.SKP3D { get { return ((IPRODUCT)_fnGetRealObject()).SKP3D; } }

        ReadOnlyCollection<ITEXTURE_LAYER> IPRODUCT.Layers { get { return ((IPRODUCT)_fnGetRealObject()).Layers; } }
#endregion

#region IEDITABLE_PRODUCT
        /// <summary>
        /// Forwarded, so the first read triggers the load.
        /// </summary>
        public DateTime LastModificationUTC { get { return _fnGetRealObject().LastModificationUTC; } }
        public IList<IEDITABLE_PRODUCT_CLASSIFICATION> Classifications { get { return _fnGetRealObject().Classifications; } }
        double IPRODUCT.Width { get { return ((IPRODUCT)_fnGetRealObject()).Width; } }
        double IPRODUCT.Height { get { return ((IPRODUCT)_fnGetRealObject()).Height; } }
        double IPRODUCT.Length { get { return ((IPRODUCT)_fnGetRealObject()).Length; } }

        /// <summary>
        /// Setters also load first, then write into the loaded product.
        /// </summary>
        public IEDITABLE_OPTION_RULE Rule { get { return _fnGetRealObject().Rule; } set { _fnGetRealObject().Rule = value; } }
        /// <summary>
        /// Description is forwarded as well, so reading it in a search loop loads the full product;
        /// XmlHollowDescriptedProduct avoids that by keeping the description locally.
        /// </summary>
        public string Description { get { return _fnGetRealObject().Description; } set { _fnGetRealObject().Description = value; } }
        public IEDITABLE_PRODUCT MirrorProduct { get { return _fnGetRealObject().MirrorProduct; } set { _fnGetRealObject().MirrorProduct = value; } }

        public IEDITABLE_PRODUCT_DWG DWG2D { get { return _fnGetRealObject().DWG2D; } set { _fnGetRealObject().DWG2D = value; } }
        public IEDITABLE_PRODUCT_DWG DWG3D { get { return _fnGetRealObject().DWG3D; } set { _fnGetRealObject().DWG3D = value; } }
        public IEDITABLE_PRODUCT_RFA RFA { get { return _fnGetRealObject().RFA; } set { _fnGetRealObject().RFA = value; } }
        public IEDITABLE_PRODUCT_RVT RVT { get { return _fnGetRealObject().RVT; } set { _fnGetRealObject().RVT = value; } }
        public IEDITABLE_PRODUCT_SKP SKP2D { get { return _fnGetRealObject().SKP2D; } set { _fnGetRealObject().SKP2D = value; } }
        public IEDITABLE_PRODUCT_SKP SKP3D { get { return _fnGetRealObject().SKP3D; } set { _fnGetRealObject().SKP3D = value; } }

        public IList<IEDITABLE_TEXTURE_LAYER> Layers { get { return _fnGetRealObject().Layers; } }

        public double Width { get { return _fnGetRealObject().Width; } set { _fnGetRealObject().Width = value; } }
        public double Height { get { return _fnGetRealObject().Height; } set { _fnGetRealObject().Height = value; } }
        public double DefaultHeight { get { return _fnGetRealObject().DefaultHeight; } set { _fnGetRealObject().DefaultHeight = value; } }
        public double Length { get { return _fnGetRealObject().Length; } set { _fnGetRealObject().Length = value; } }
#endregion

#region Methods (Public)
        /// <summary>
        /// Forwards to the loaded product; no timestamp is held here.
        /// </summary>
        public void UpdateLastModificationUTC()
        {
            _fnGetRealObject().UpdateLastModificationUTC();
        }
#endregion

#region R_RALMETEC2013_0027, R_RALMETEC2013_0028
        // Don't include library in identifier.
        public string Identifier { get { return PartNumber; } }
        public string EntityType { get { return ProductServices.CONST_S_LIBRARY_ITEM_TYPE; } }
#endregion

#region GetHashCode and Equals methods
        /// <summary>
        /// Equal when the other object is an IPRODUCT whose part number matches this one ignoring
        /// case under the invariant culture, e.g. "ab-12" and "AB-12"; library and load state are
        /// not compared.
        /// </summary>
        public override bool Equals(object objCompared)
        {
            try
            {
                if (objCompared == null || !(objCompared is IPRODUCT))
                {
                    return false;
                }

                IPRODUCT objCompared2 = (IPRODUCT)objCompared;

                // A null part number on the other product throws NullReferenceException, caught
                // below as not equal; a null part number here alone gives false from
                // string.Equals.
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
        /// Since PartNumber can be reassigned, changing it while this instance is stored in a
        /// hash-based collection changes its hash, and the collection may no longer find it.
        /// </summary>
        public override int GetHashCode()
        {
            // Part-number hash, aligned with the case-insensitive part-number Equals.
            return PartNumber == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(PartNumber);
        }
#endregion

#region Methods (Private)
        /// <summary>
        /// Fetches the product through the handler, caches it and switches the delegate. A throw
        /// from the handler leaves both fields unchanged, so the next access retries. A null result
        /// is cached, and the handler is not called again.
        /// </summary>
        private IEDITABLE_PRODUCT NotInitializedGet()
        {
            _objRealObject = _evGetProduct(_sPartNumber, _objLibrary);
            _fnGetRealObject = InitializedGet;
            return _objRealObject;
        }

        /// <summary>
        /// Cache read used once the load has run.
        /// </summary>
        private IEDITABLE_PRODUCT InitializedGet()
        {
            return _objRealObject;
        }
#endregion
    }
}
