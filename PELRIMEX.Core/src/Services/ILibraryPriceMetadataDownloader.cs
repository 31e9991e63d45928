/*
 * Fetches a library's extended metadata into a folder of a location; the bool gives the outcome.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public interface ILibraryPriceMetadataDownloader
    {
        bool DownloadExtendedMetadata(ILOCATION objLocation, string sAuthorNumber, string sLibraryNumber, string sDestinationPath);
    }
}
