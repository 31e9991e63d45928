/*
 * A product found by a search, with the product itself and one graphic result each for DWG 2D, DWG
 * 3D, RFA and RVT.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface IProductSearchResult : ISearchResult
    {
        IPRODUCT Product { get; }
        IGraphicResult DWG2DGraphic { get; }
        IGraphicResult DWG3DGraphic { get; }
        IGraphicResult RFAGraphic { get; }
        IGraphicResult RVTGraphic { get; }
    }
}
