using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public interface IModuleFileDownloader
    {
        bool DownloadModuleFile(ILOCATION objLocation, string sAuthorNumber, string sMajorMinorBase, int iPlatformID, string sDestinationFile);
    }
}
