/*
 * Stands in for an editable product that is known only by part number, library and description,
 * and loads the full product only when needed. The constructor stores those values and a
 * GetProductHandler. Every member that needs more data goes through _fnGetRealObject. On its first
 * call, that delegate passes the part number and library to the handler, caches the returned
 * product and replaces itself with a plain cache read. Library, PartNumber, Description,
 * Identifier, EntityType, Equals and GetHashCode read only local fields, so code that touches only
 * these never calls the handler.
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
    /// <para>
    /// XmlHollowDescriptedProduct extends XmlHollowProduct by adding
    /// a solution for DAOs that need to provide a part number and 
    /// description at the same time. This will speed up searches for
    /// implementations that support it by bypassing a group of 
    /// unnecessary file reads.
    /// </para>
    /// <para>
    /// The way XmlHollow* works has been optimized for search loops,
    /// and does not initialize member fields until necessary.
    /// </para>
    /// </summary>
    internal class XmlHollowDescriptedProduct : IEDITABLE_PRODUCT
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
        /// Kept here rather than on the loaded product, so Description is answered without a load;
        /// this class never reads or writes the loaded product's own description.
        /// </summary>
        private string _sDescription;

        /// <summary>
        /// The loaded product: null until the first call through _fnGetRealObject, then kept for
        /// the life of this instance.
        /// </summary>
        private IEDITABLE_PRODUCT _objRealObject;
        private GetProductHandler _evGetProduct;
        /// <summary>
        /// Points to NotInitializedGet until a load has run, then to InitializedGet; members call
        /// this delegate instead of reading _objRealObject, which may still be null.
        /// </summary>
        private Func<IEDITABLE_PRODUCT> _fnGetRealObject;
        #endregion

        #region Constructors
        /// <summary>
        /// The handler is only stored here, not called; nothing is loaded until a member that needs
        /// the full product is used.
        /// </summary>
        public XmlHollowDescriptedProduct(string sPartNumber, string sDescription, ILIBRARY objLibrary, GetProductHandler evGetProduct)
        {
            _sPartNumber = sPartNumber;
            _objLibrary = objLibrary;
            _sDescription = sDescription;

            _objRealObject = null;
            _evGetProduct = evGetProduct;
            _fnGetRealObject = NotInitializedGet;
        }
        #endregion

        #region Methods (Interface)
        public ILIBRARY Library { get { return _objLibrary; } }
        /// <summary>
        /// The setter changes only the local field. Before the first load, it also changes which
        /// part number the handler is asked for. After the load, the loaded product keeps its own
        /// part number.
        /// </summary>
        public string PartNumber { get { return _sPartNumber; } set { _sPartNumber = value; } }
        #endregion

        #region IPRODUCT
        /// <summary>
        /// Explicit IPRODUCT members cast the loaded product to IPRODUCT, so they return the
        /// read-only variants instead of the editable ones declared further down; each one triggers
        /// the load on first use.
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
        /// Like every member in this region except Description, this forwards to the loaded
        /// product, so the first read loads it.
        /// </summary>
        public DateTime LastModificationUTC { get { return _fnGetRealObject().LastModificationUTC; } }
        double IPRODUCT.Width { get { return ((IPRODUCT)_fnGetRealObject()).Width; } }
        double IPRODUCT.Height { get { return ((IPRODUCT)_fnGetRealObject()).Height; } }
        double IPRODUCT.Length { get { return ((IPRODUCT)_fnGetRealObject()).Length; } }

        /// <summary>
        /// Assigning here does not reach the loaded product, so after a load the two descriptions
        /// can differ.
        /// </summary>
        public string Description { get { return _sDescription; } set { _sDescription = value; } }
        public IList<IEDITABLE_PRODUCT_CLASSIFICATION> Classifications { get { return _fnGetRealObject().Classifications; } }

        /// <summary>
        /// Setters load the product first and then write to it, so an assignment also costs a load
        /// if none has happened yet.
        /// </summary>
        public IEDITABLE_OPTION_RULE Rule { get { return _fnGetRealObject().Rule; } set { _fnGetRealObject().Rule = value; } }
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
        public double Length { get { return _fnGetRealObject().Length; } set { _fnGetRealObject().Length = value; } }
        public double DefaultHeight { get { return _fnGetRealObject().DefaultHeight; } set { _fnGetRealObject().DefaultHeight = value; } }
        #endregion

        #region Methods (Public)
        /// <summary>
        /// Forwards to the loaded product; this instance keeps no timestamp of its own.
        /// </summary>
        public void UpdateLastModificationUTC()
        {
            _fnGetRealObject().UpdateLastModificationUTC();
        }
        #endregion

        #region R_RALMETEC2013_0027, R_RALMETEC2013_0028
        // Don't include library in identifier.
        public string Identifier { get { return PartNumber; } }
        /// <summary>
        /// The same constant for every product, whatever its part number or load state.
        /// </summary>
        public string EntityType { get { return ProductServices.CONST_S_LIBRARY_ITEM_TYPE; } }
        #endregion

        #region GetHashCode and Equals methods
        /// <summary>
        /// Two products are equal when their part numbers match ignoring case under the invariant
        /// culture, e.g. "ab-12" and "AB-12". Type, library and load state play no part, so a
        /// hollow product can equal a fully loaded one.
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

                // If the other product's part number is null, this call throws
                // NullReferenceException, which is caught below and reported as not equal; if only
                // this part number is null, string.Equals returns false.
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
        /// PartNumber has a public setter, so changing it while this instance sits in a hash-based
        /// collection moves it to another hash and it may no longer be found there.
        /// </summary>
        public override int GetHashCode()
        {
            // Part-number hash, ignoring case, matching the equality above.
            return _sPartNumber == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(_sPartNumber);
        }
        #endregion

        #region Methods (Private)
        /// <summary>
        /// Asks the handler for the product, caches it and switches _fnGetRealObject to
        /// InitializedGet. If the handler throws, neither field changes and the next access tries
        /// again. If it returns null, that null is cached and later calls return null without
        /// asking the handler again.
        /// </summary>
        private IEDITABLE_PRODUCT NotInitializedGet()
        {
            _objRealObject = _evGetProduct(_sPartNumber, _objLibrary);
            _fnGetRealObject = InitializedGet;
            return _objRealObject;
        }

        /// <summary>
        /// Plain cache read used after the first load.
        /// </summary>
        private IEDITABLE_PRODUCT InitializedGet()
        {
            return _objRealObject;
        }
        #endregion
    }
}
