/*
 * Fetches an author's texture metadata into a folder; the bool gives the outcome.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public interface IAuthorTexturesDownloader
    {
        bool DownloadAuthorTexturesMetadata(ILOCATION objLocation, string sAuthorNumber, string sDestinationPath);
    }
}
