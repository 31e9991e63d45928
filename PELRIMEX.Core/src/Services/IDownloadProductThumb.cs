/*
 * Saves a product graphic to a file and gives only a bool outcome.
 */
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public interface IDownloadProductThumb
    {
        bool DownloadFile(IPRODUCT_GRAPHIC objGraphic, string sDestinationFile);
    }
}
