/*
 * A graphic file found by a search, given by its name and size.
 */
namespace PELRIMEX.Core.Entities.Search
{
    public interface IGraphicResult
    {
        string Filename { get; }
        long Filesize { get; }
    }
}
