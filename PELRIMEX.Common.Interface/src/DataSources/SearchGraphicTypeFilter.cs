/*
 * Adapts the search filter strategy to ModelProduct by building a ProductSearchResult and a
 * ProductSearchResultGraphics from the product's graphic files. Only the file kinds the product
 * has, DWG2D, DWG3D, RFA and RVT, get a GraphicResult with filename and size; the rest stay unset.
 * The strategy is picked once from the given SearchGraphicFilter when the object is built, and
 * IsValid returns what it decides.
 */
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Services;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.IO.File.Data;

namespace PELRIMEX.Common.Interface.DataSources
{
    public class SearchGraphicTypeFilter :
        IGraphicTypeFilter
    {

        private IFilterStrategy _objGraphicFilter;

        public SearchGraphicTypeFilter(SearchGraphicFilter objGraphicType)
        {                        
            _objGraphicFilter = SearchServices.GetFilterStrategy(objGraphicType);
        }


        public bool IsValid(ModelProduct objProduct)
        {
            PELRIMEX.Core.Entities.IPRODUCT objRealProduct = objProduct.Product;
            ProductSearchResult objProductSearch = new ProductSearchResult(objRealProduct, 0);
            ProductSearchResultGraphics objResultGraphics = new ProductSearchResultGraphics();

            // A graphic the product lacks gives no entry, so the strategy sees it as missing
            // rather than empty.
            if (objRealProduct.DWG2D != null)
            {
                objResultGraphics.DWG2D = new GraphicResult(objRealProduct.DWG2D.Filename, objRealProduct.DWG2D.FileSize);
            }
            if (objRealProduct.DWG3D != null)
            {
                objResultGraphics.DWG3D = new GraphicResult(objRealProduct.DWG3D.Filename, objRealProduct.DWG3D.FileSize);
            }
            if (objRealProduct.RFA != null)
            {
                objResultGraphics.RFA = new GraphicResult(objRealProduct.RFA.Filename, objRealProduct.RFA.FileSize);
            }
            if (objRealProduct.RVT != null)
            {
                objResultGraphics.RVT = new GraphicResult(objRealProduct.RVT.Filename, objRealProduct.RVT.FileSize);
            }
            return _objGraphicFilter.Filter(objProductSearch, objResultGraphics);
        }
    }
}
