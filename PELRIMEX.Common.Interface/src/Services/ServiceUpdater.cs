/*
 * Checks the products service for a newer build of the product that Initialize set up. When one is
 * required, it unpacks the returned package under the temp folder and starts the first .exe or
 * .msi file in it. Initialize must run first: until it stores a product number, every check
 * returns Undefined. Both public entry points go through CheckForAppUpdates, which turns any
 * exception into ConnectionProblem or Error, and the user-requested check folds those two into
 * CheckFailed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using Microsoft.Win32;
using PELRIMEX.Common.Interface.PELRIMEXProductsService;

namespace PELRIMEX.Common.Interface.Services
{
    public enum LiveUpdateStatus
    {
        Undefined,
        UpToDate,
        PerformingUpdate,
        CheckFailed,
        ConnectionProblem,
        Error
    }

    /// <summary>
    /// Asks the products service whether a newer version of the running product exists; when it
    /// does, the update package is written to a temporary folder and its installer started, and
    /// the host stops loading.
    /// </summary>
    public static class ServiceUpdater
    {
        private const string CONST_S_LAST_CHECK = "LastUpdateCheck";

        private static string _sRegRoot;
        private static string _sVersion;
        private static string _sProductNumber;

        public static void Initialize(string regRoot, string serialNumber, string version, string productNumber, string languageNumber, string platformNumber)
        {
            _sRegRoot = regRoot;
            _sVersion = version;
            _sProductNumber = productNumber;
            // Serial, language and platform numbers only go into the log; the check itself uses
            // just the product number and version.
            ServiceLogger.LogMessage(string.Format("Updater for {0} {1} ({2}, {3}, serial {4}).", productNumber, version, languageNumber, platformNumber, serialNumber));
        }

        /// <summary>
        /// The check made while the host starts.
        /// </summary>
        public static LiveUpdateStatus InitialCheckForAppUpdates()
        {
            return CheckForAppUpdates();
        }

        /// <summary>
        /// The check the user asks for; a check that could not be made is CheckFailed.
        /// </summary>
        public static LiveUpdateStatus CheckForAllUpdates()
        {
            LiveUpdateStatus enumStatus = CheckForAppUpdates();
            // The startup check reports ConnectionProblem and Error separately, but here both
            // become CheckFailed, while Undefined, UpToDate and PerformingUpdate pass through
            // unchanged.
            return enumStatus == LiveUpdateStatus.ConnectionProblem || enumStatus == LiveUpdateStatus.Error ? LiveUpdateStatus.CheckFailed : enumStatus;
        }

        public static LiveUpdateStatus CheckForAppUpdates()
        {
            // Without Initialize there is no product to ask about, so no service call is made.
            if (_sProductNumber == null)
                return LiveUpdateStatus.Undefined;
            try
            {
                bool bRequired = ServiceWeb.CallProducts(s => s.IsProductUpdateRequired(_sProductNumber, _sVersion));
                using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(_sRegRoot))
                {
                    // The time is written as soon as the service answers, so it records a check
                    // that reached the server even if the download or install fails later; format
                    // "o" keeps it UTC when parsed back.
                    objKey.SetValue(CONST_S_LAST_CHECK, DateTime.UtcNow.ToString("o"));
                }
                if (!bRequired)
                    return LiveUpdateStatus.UpToDate;

                BRAVAFENPckg objPackage = ServiceWeb.CallProducts(s => s.GetUpdatePackage(_sProductNumber, new BRAVAFENPckgHeader { Version = _sVersion }));
                // Files land in temp/productNumber/packageVersion, e.g. product 12 at version 5.1
                // goes under %TEMP%\12\5.1\, so packages of different versions stay apart, and
                // WriteAllBytes overwrites files already there.
                string sFolder = Path.Combine(Path.GetTempPath(), _sProductNumber, objPackage.Header.Version);
                foreach (BRAVAFENFile objFile in objPackage.Files)
                {
                    string sPath = Path.Combine(sFolder, objFile.RelativePath);
                    Directory.CreateDirectory(Path.GetDirectoryName(sPath));
                    File.WriteAllBytes(sPath, objFile.Content);
                }
                // The installer is the first file, in package order, whose path ends in .exe or
                // .msi, ignoring case. Every file is written before this, so the installer starts
                // with the whole package already on disk.
                BRAVAFENFile objSetup = objPackage.Files.FirstOrDefault(f => f.RelativePath.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || f.RelativePath.EndsWith(".msi", StringComparison.OrdinalIgnoreCase));
                if (objSetup == null)
                    throw new InvalidDataException(string.Format("The update package {0} of {1} has no installer.", objPackage.Header.Version, _sProductNumber));
                // UseShellExecute lets an .msi open through its file association; the method
                // returns once the process starts and does not wait for it.
                Process.Start(new ProcessStartInfo(Path.Combine(sFolder, objSetup.RelativePath)) { UseShellExecute = true });
                return LiveUpdateStatus.PerformingUpdate;
            }
            catch (Exception exc)
            {
                ServiceLogger.LogError(exc);
                // Walks the inner exceptions so that a network failure wrapped in another
                // exception still counts. FaultException derives from CommunicationException but
                // carries a server-side error, so it is excluded and ends as Error.
                for (Exception excInner = exc; excInner != null; excInner = excInner.InnerException)
                {
                    if ((excInner is CommunicationException && !(excInner is FaultException)) || excInner is TimeoutException || excInner is WebException || excInner is System.Net.Sockets.SocketException)
                        return LiveUpdateStatus.ConnectionProblem;
                }
                return LiveUpdateStatus.Error;
            }
        }
    }
}
