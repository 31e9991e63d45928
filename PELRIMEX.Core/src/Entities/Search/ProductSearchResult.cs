/*
 * Search hit for a product. It holds the product, exposed both as the generic Item and as Product,
 * plus a relevancy score that can be changed. Four graphic slots, for 2D DWG, 3D DWG, RFA and RVT
 * files, start null. Anyone may read them, but only code within this assembly can set them.
 */
using PELRIMEX.Core.Requirements;

namespace PELRIMEX.Core.Entities.Search
{
    public class ProductSearchResult : IProductSearchResult,
        R_RALMETEC2013_0006,
        R_RALMETEC2013_0009,
        R_RALMETEC2013_0010,
        R_RALMETEC2013_0011,
        R_RALMETEC2013_0012,
        R_RALMETEC2013_0013,
        R_RALMETEC2013_0014,
        R_RALMETEC2013_0015,
        R_RALMETEC2013_0016,
        R_RALMETEC2013_0007
    {
        private IPRODUCT _objProduct;
        private int _iRelevancy;

        private IGraphicResult _objDWG2DGraphic, _objDWG3DGraphic, _objRFAGraphic, _objRVTGraphic;


        public ProductSearchResult(IPRODUCT objProduct, int iRelevancy)
        {
            _objProduct = objProduct;
            _iRelevancy = iRelevancy;
            // All graphic slots begin empty; a null slot means no such graphic has been assigned.
            _objDWG2DGraphic = null;
            _objDWG3DGraphic = null;
            _objRFAGraphic = null;
            _objRVTGraphic = null;
        }

        public ILIBRARY_ITEM Item
        {
            get { return _objProduct; }
        }

        /// <summary>
        /// Writable after construction; hits created by the product adapter start at 0.
        /// </summary>
        public int Relevancy
        {
            get
            {
                return _iRelevancy;
            }
            set
            {
                _iRelevancy = value;
            }
        }

        public IPRODUCT Product
        {
            get
            {
                return _objProduct;
            }
        }

        public IGraphicResult DWG2DGraphic
        {
            get { return _objDWG2DGraphic; }
            // Internal setter: only code in this assembly can attach graphics.
            internal set { _objDWG2DGraphic = value; }
        }

        public IGraphicResult DWG3DGraphic
        {
            get { return _objDWG3DGraphic; }
            internal set { _objDWG3DGraphic = value; }
        }

        public IGraphicResult RFAGraphic
        {
            get { return _objRFAGraphic; }
            internal set { _objRFAGraphic = value; }
        }

        public IGraphicResult RVTGraphic
        {
            get { return _objRVTGraphic; }
            internal set { _objRVTGraphic = value; }
        }
    }
}
