using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Fetches a library's metadata files into the given folder of a location.
    /// </summary>
    public interface ILibraryDownloader
    {
        bool DownloadLibraryMetadata(ILOCATION objLocation, string sAuthorNumber, string sLibraryNumber, string sDestinationPath);
    }
}
