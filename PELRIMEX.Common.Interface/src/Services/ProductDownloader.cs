/*
 * Downloads one product graphic over HTTP into a ".part" file beside the target and then moves it
 * onto the destination, so the destination changes only after the transfer has finished.
 * DownloadStarted fires first, and WebClient percentages are forwarded only when progress
 * reporting was requested. A failure returns false, deletes the partial file and keeps the
 * exception for GetLastError.
 */
using System;
using System.ComponentModel;
using System.Net;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// Fetches a product graphic from the catalogue server ({BaseAddress}Graphics/{author}/{library}/{file})
    /// when the location does not hold it, reporting the percentage done.
    /// </summary>
    public class ProductDownloader : IDownloadProductGraphic
    {
        private readonly IPRODUCT_GRAPHIC _objGraphic;
        private readonly bool _bReportProgress;
        private Exception _objLastError;

        public event Action DownloadStarted;
        public event Action<int> ProgressChanged;

        public ProductDownloader(IPRODUCT_GRAPHIC objGraphic, bool bReportProgress)
        {
            _objGraphic = objGraphic;
            _bReportProgress = bReportProgress;
        }

        public static string GetGraphicUrl(IPRODUCT_GRAPHIC objGraphic)
        {
            // Each segment is escaped, so a name with spaces or slashes stays one path segment;
            // for example "a b.png" becomes "a%20b.png".
            return string.Format("{0}Graphics/{1}/{2}/{3}", ServiceWeb.BaseAddress, Uri.EscapeDataString(objGraphic.Product.Library.Author.Number), Uri.EscapeDataString(objGraphic.Product.Library.Number), Uri.EscapeDataString(objGraphic.Filename));
        }

        public bool DownloadFile(IPRODUCT_GRAPHIC objGraphic, string sDestinationFile)
        {
            var sTempFile = sDestinationFile + ".part";
            var evStarted = DownloadStarted;
            if (evStarted != null)
            {
                evStarted();
            }
            try
            {
                using (var objClient = new WebClient())
                {
                    if (_bReportProgress)
                    {
                        objClient.DownloadProgressChanged += (s, e) => { var ev = ProgressChanged; if (ev != null) ev(e.ProgressPercentage); };
                    }
                    // A graphic passed as the argument takes precedence over the one given to the
                    // constructor; Wait blocks until the download ends and wraps failures in
                    // AggregateException.
                    objClient.DownloadFileTaskAsync(new Uri(GetGraphicUrl(objGraphic ?? _objGraphic)), sTempFile).Wait();
                }
                // File.Move fails when the target exists, so the old file is deleted first.
                if (System.IO.File.Exists(sDestinationFile))
                {
                    System.IO.File.Delete(sDestinationFile);
                }
                System.IO.File.Move(sTempFile, sDestinationFile);
                return true;
            }
            catch (Exception e)
            {
                // The AggregateException from Wait is unwrapped so that callers see the underlying
                // network or file error.
                _objLastError = e is AggregateException ? e.InnerException : e;
                if (System.IO.File.Exists(sTempFile))
                {
                    System.IO.File.Delete(sTempFile);
                }
                return false;
            }
        }

        public Exception GetLastError()
        {
            return _objLastError;
        }
    }
}
