using System;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    /// <summary>
    /// Fetches a product's graphic file; GetLastError tells why the last download failed.
    /// </summary>
    public interface IDownloadProductGraphic
    {
        bool DownloadFile(IPRODUCT_GRAPHIC objGraphic, string sDestinationFile);
        Exception GetLastError();
    }
}
