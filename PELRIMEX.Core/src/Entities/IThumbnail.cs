/*
 * An image read as a stream or byte array, plus a validity check.
 */
using System.IO;

namespace PELRIMEX.Core.Entities
{
    public interface IThumbnail
    {
        Stream GetNewImageStreamInstance();
        bool IsValid();
        byte[] AsArray();
    }
}
