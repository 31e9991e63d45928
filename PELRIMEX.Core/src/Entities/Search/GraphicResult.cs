/*
 * Immutable pair of a graphic file's name and size, built by the product adapter from a product's
 * drawing attachments.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public class GraphicResult : IGraphicResult
    {
        private string _sFilename;
        private long _lFilesize;

        public GraphicResult(string sFilename, long lFilesize)
        {
            _sFilename = sFilename;
            _lFilesize = lFilesize;
        }

        public string Filename
        {
            get { return _sFilename; }
        }

        public long Filesize
        {
            get { return _lFilesize; }
        }
    }
}
