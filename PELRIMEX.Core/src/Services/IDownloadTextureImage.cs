/*
 * Saves image data to the given file and gives only a bool outcome.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public interface IDownloadTextureImage
    {
        bool DownloadFile(IImageData objImage, string sDestinationFile);
    }
}
