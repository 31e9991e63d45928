using System;
using System.IO;
using PELRIMEX.Common.Interface.PELRIMEXProductsService;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// Fetches a library's package from the products service and writes its files into the
    /// library's folder of the location, reporting the share written.
    /// </summary>
    public class LibraryDownloader : ILibraryDownloader
    {
        private readonly string _sLocalVersion;

        public event Action<int> ProgressChanged;

        public LibraryDownloader(string sLocalVersion)
        {
            _sLocalVersion = sLocalVersion;
        }

        public bool DownloadLibraryMetadata(ILOCATION objLocation, string sAuthorNumber, string sLibraryNumber, string sDestinationPath)
        {
            BRAVAFENPckg objPackage = ServiceWeb.GetLibraryPackage(sAuthorNumber, sLibraryNumber, _sLocalVersion);
            if (objPackage == null || objPackage.Files == null)
                return false;
            for (int i = 0; i < objPackage.Files.Length; i++)
            {
                string sPath = Path.Combine(sDestinationPath, objPackage.Files[i].RelativePath);
                Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                File.WriteAllBytes(sPath, objPackage.Files[i].Content);
                var evProgress = ProgressChanged;
                if (evProgress != null)
                    evProgress((i + 1) * 100 / objPackage.Files.Length);
            }
            return true;
        }
    }
}
