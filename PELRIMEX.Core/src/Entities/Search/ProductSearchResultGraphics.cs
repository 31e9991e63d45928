/*
 * Groups four graphic results, one per file format; any property left unset stays null.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public class ProductSearchResultGraphics
    {
        public IGraphicResult DWG2D { get; set; }
        public IGraphicResult DWG3D { get; set; }
        public IGraphicResult RFA { get; set; }
        public IGraphicResult RVT { get; set; }
    }
}
