// Stands in for the catalogue web services that 001's ServiceWeb calls (products/updates and library packages, library, mail, cloud, typical render, start-page content),
// on this machine: WCF BasicHttpBinding services at <base>ProductsService, LibraryService, MailService,
// CloudService, TypicalRenderService, SearchLibraryService and MetroContentService (see MetroContentService.cs), where <base> is what ServiceWeb.BaseAddress must hold,
// and plain HTTP downloads at <base>Graphics/... and <base>Thumbnails/... (HttpListener). Answers come from a folder:
//   Updates/<product>/<version>/...        the files of that product's update package for that version
//   Updates/<product>/changelog-<version>.txt   the changes of that version (product history, up to the running version)
//   Libraries/<author>/author.txt          the author's name; each sub-folder is one of its libraries
//   Libraries/<author>/<library>/library.txt   the library's name (line 1) and version (line 2)
//   Libraries/<author>/<library>/changelog-<version>.txt   the changes of that version
//   Libraries/<author>/<library>/items.txt     number;description per line (see MetroContentService.cs), also what SearchLibraryService finds
//   Libraries/<author>/<library>/package/...   the library's files, sent as its package (GetUserProductUpdatePackage)
//   Graphics/<author>/<library>/<file>     product graphics (ProductDownloader), sent as they are; a missing file is HTTP 404
//   Thumbnails/<author>.png, Thumbnails/<author>/<library>.png, Thumbnails/<author>/<library>/<item>.png   pictures of authors, libraries and start-page items
//   FSR/<construction type>.csv            Name;Rule;Unit;SelectionType;DefaultValue;DefaultProjectValue per line
//   Mail/                                  every mail sent is written here as a text file
//   Renders/<project>.txt                  each typical render request (width x height), refused without a session
// Trial days belong to the licence: like the activation server, that call always refuses.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Threading;
using PELRIMEX.Common.Interface.PELRIMEXCloudService;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;
using PELRIMEX.Common.Interface.PELRIMEXMailService;
using PELRIMEX.Common.Interface.PELRIMEXProductsService;
using PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService;
using PELRIMEX.Common.Interface.PELRIMEXTypicalRenderService;

namespace CatalogueServices
{
    public sealed class CatalogueServicesStub : IDisposable
    {
        private readonly ServiceHost[] _arrHosts;
        private readonly HttpListener _objFiles = new HttpListener();

        public CatalogueServicesStub(string sRootFolder, string sBaseAddress)
        {
            // Mono's WCF hosts keep pool threads waiting on their listeners; more threads up front
            // keep the rest of the process (background workers) from starving behind them.
            int iWorkers, iPorts;
            ThreadPool.GetMinThreads(out iWorkers, out iPorts);
            ThreadPool.SetMinThreads(Math.Max(iWorkers, 32), Math.Max(iPorts, 32));
            _arrHosts = new[]
            {
                Open(new ProductsService(sRootFolder), typeof(JaldeFenProductsSoap), sBaseAddress + "ProductsService"),
                Open(new LibraryService(sRootFolder), typeof(ILibraryService), sBaseAddress + "LibraryService"),
                Open(new MailService(sRootFolder), typeof(JaldeFenMailingSoap), sBaseAddress + "MailService"),
                Open(new CloudService(sRootFolder), typeof(ICloudService), sBaseAddress + "CloudService"),
                Open(new TypicalRenderService(sRootFolder), typeof(ITypicalCloudRenderServices), sBaseAddress + "TypicalRenderService"),
                Open(new SearchLibraryService(sRootFolder), typeof(ISearchLibraryService), sBaseAddress + "SearchLibraryService"),
                Open(new MetroContentService(sRootFolder), typeof(PELRIMEX.Common.Interface.MetroContentService.IMetroContentService), sBaseAddress + "MetroContentService"),
            };
            // Mono's WCF hosts listen on every address of their port: the files share that listener.
            Uri objBase = new Uri(sBaseAddress);
            _objFiles.Prefixes.Add(string.Format("http://*:{0}{1}Graphics/", objBase.Port, objBase.AbsolutePath));
            _objFiles.Prefixes.Add(string.Format("http://*:{0}{1}Thumbnails/", objBase.Port, objBase.AbsolutePath));
            _objFiles.Start();
            new Thread(() => ServeFiles(sRootFolder, objBase.AbsolutePath)) { IsBackground = true, Name = "CatalogueServicesStub files" }.Start();
        }

        /// <summary>The file under the folder at the path asked for below the base address, or HTTP 404.</summary>
        private void ServeFiles(string sRootFolder, string sBasePath)
        {
            while (_objFiles.IsListening)
            {
                HttpListenerContext objContext;
                try { objContext = _objFiles.GetContext(); }
                catch (Exception) { return; }
                string sFile = Path.Combine(sRootFolder, Uri.UnescapeDataString(objContext.Request.Url.AbsolutePath.Substring(sBasePath.Length)));
                bool bFound = File.Exists(sFile);
                byte[] arrBytes = bFound ? File.ReadAllBytes(sFile) : new byte[0];
                // A response that can no longer be written (the stand-in was closed meanwhile) ends only that answer.
                try
                {
                    objContext.Response.StatusCode = bFound ? 200 : 404;
                    objContext.Response.ContentLength64 = arrBytes.Length;
                    objContext.Response.OutputStream.Write(arrBytes, 0, arrBytes.Length);
                    objContext.Response.Close();
                }
                catch (Exception) { }
            }
        }

        private static ServiceHost Open(object objService, Type tContract, string sAddress)
        {
            ServiceHost objHost = new ServiceHost(objService);
            objHost.AddServiceEndpoint(tContract, new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, sAddress);
            objHost.Open();
            return objHost;
        }

        public void Dispose()
        {
            foreach (ServiceHost objHost in _arrHosts)
                objHost.Close();
            _objFiles.Close();
        }

        internal static Version ParseVersion(string sText)
        {
            Version objVersion;
            return Version.TryParse(sText, out objVersion) ? objVersion : new Version(0, 0);
        }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class ProductsService : JaldeFenProductsSoap
    {
        private readonly string _sRoot;
        public ProductsService(string sRoot) { _sRoot = sRoot; }

        /// <summary>The highest version folder of the product, or null.</summary>
        private string GetLatestFolder(string sProductGUID)
        {
            string sFolder = Path.Combine(_sRoot, "Updates", sProductGUID);
            return Directory.Exists(sFolder) ? Directory.GetDirectories(sFolder).OrderByDescending(d => CatalogueServicesStub.ParseVersion(Path.GetFileName(d))).FirstOrDefault() : null;
        }

        public bool IsProductUpdateRequired(string sProductGUID, string sCurrentVersion)
        {
            string sLatest = GetLatestFolder(sProductGUID);
            return sLatest != null && CatalogueServicesStub.ParseVersion(Path.GetFileName(sLatest)) > CatalogueServicesStub.ParseVersion(sCurrentVersion);
        }

        public BRAVAFENPckg GetUpdatePackage(string sProductGUID, BRAVAFENPckgHeader objLocalHeader)
        {
            if (!IsProductUpdateRequired(sProductGUID, objLocalHeader.Version))
                throw new FaultException("No update for " + sProductGUID + " " + objLocalHeader.Version);
            string sLatest = GetLatestFolder(sProductGUID);
            return new BRAVAFENPckg
            {
                Header = new BRAVAFENPckgHeader { Version = Path.GetFileName(sLatest) },
                Files = Directory.GetFiles(sLatest, "*", SearchOption.AllDirectories)
                    .Select(f => new BRAVAFENFile { RelativePath = f.Substring(sLatest.Length + 1), Content = File.ReadAllBytes(f) }).ToArray()
            };
        }

        public BRAVAFENFile DoDownloadWithSerialNumber(string a, string b, string c, int d, int e, int f) { throw new NotSupportedException(); }
        public BRAVAFENFile DoDownloadWithoutSerialNumber(string a, string b, string c, int d) { throw new NotSupportedException(); }
        public BRAVAFENFile DoDownloadWithoutSession(string a, string b, int c) { throw new NotSupportedException(); }
        public BRAVAFEN_PRODUCT GetProductByProductKey(string a, string b, string c) { throw new NotSupportedException(); }
        public BRAVAFEN_PRODUCT GetProductByProductKeyWithoutSession(string a, string b) { throw new NotSupportedException(); }
        public BRAVAFEN_PRODUCT_CHANGE_LOG[] GetProductChangeLog(string sProductGUID, string sProductVersion)
        {
            string sFolder = Path.Combine(_sRoot, "Updates", sProductGUID);
            return !Directory.Exists(sFolder) ? new BRAVAFEN_PRODUCT_CHANGE_LOG[0] : Directory.GetFiles(sFolder, "changelog-*.txt")
                .Select(f => new BRAVAFEN_PRODUCT_CHANGE_LOG { Version = Path.GetFileNameWithoutExtension(f).Substring("changelog-".Length), ChangeLog = File.ReadAllText(f) })
                .Where(c => CatalogueServicesStub.ParseVersion(c.Version) <= CatalogueServicesStub.ParseVersion(sProductVersion))
                .OrderByDescending(c => CatalogueServicesStub.ParseVersion(c.Version)).ToArray();
        }
        public System.Data.DataSet GetProductDownloadReport(string a, string b, int c, int d, DateTime e, DateTime f) { throw new NotSupportedException(); }
        public BRAVAFENPckgHeader GetUpdatePackageHeader(string a, BRAVAFENPckgHeader b) { throw new NotSupportedException(); }
        public bool IsUserProductUpdatePackageGenerating(string a, string b, string c, string d, string e, string f, string g, DateTime h) { throw new NotSupportedException(); }
        public bool IsUserProductUpdatePackageGenerated(string a, string b, string c, string d, string e, string f, string g, DateTime h) { throw new NotSupportedException(); }
        public bool IsUserProductUpdateRequired(string a, string b, string c, string d, string e, string f, string g, DateTime h) { throw new NotSupportedException(); }
        public BRAVAFENPckgHeader GetUserProductUpdatePackageInfo(string a, string b, string c, string d, string e, string f, string g, DateTime h) { throw new NotSupportedException(); }
        public BRAVAFENPckgHeader GetUserProductCurrentInfo(string a, string b, string c, string d, string e, string f) { throw new NotSupportedException(); }
        /// <summary>A library's package (product "author/library"): every file under its package folder; refused without a session.</summary>
        public BRAVAFENPckg GetUserProductUpdatePackage(string sServiceKey, string sSessionKey, string sUserSerialNumber, string sProductGUID, string sLanguageNumber, string sPlatformNumber, string sProductLocalVersion, DateTime dtProductLocalVersion)
        {
            if (string.IsNullOrEmpty(sSessionKey))
                throw new FaultException("Not signed in.");
            string[] arrNumbers = sProductGUID.Split('/');
            string sLibrary = Path.Combine(_sRoot, "Libraries", arrNumbers[0], arrNumbers[1]);
            string sPackage = Path.Combine(sLibrary, "package");
            if (!Directory.Exists(sPackage))
                throw new FaultException("No package for " + sProductGUID);
            return new BRAVAFENPckg
            {
                Header = new BRAVAFENPckgHeader { Version = File.ReadAllLines(Path.Combine(sLibrary, "library.txt")).Skip(1).FirstOrDefault() },
                Files = Directory.GetFiles(sPackage, "*", SearchOption.AllDirectories)
                    .Select(f => new BRAVAFENFile { RelativePath = f.Substring(sPackage.Length + 1), Content = File.ReadAllBytes(f) }).ToArray()
            };
        }
        public string StartGeneratingUserProductUpdatePackage(string a, string b, string c, string d, string e, string f, string g, DateTime h) { throw new NotSupportedException(); }
        public string StartGeneratingUserProductUpdatePackage2013(string a, string b, string c, string d, string e, string f, string g, DateTime h) { throw new NotSupportedException(); }
        public BRAVAFENUserProductUpdateEligibilityResult GetUserProductUpdateEligibility(string a, string b, string c, string d, string e, string f, string g, string h, string i, DateTime j) { throw new NotSupportedException(); }
        public string GetErrorMessage(string a, string b) { throw new NotSupportedException(); }
        public DateTime GetCurrentDate(string a) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class LibraryService : ILibraryService
    {
        private readonly string _sLibraries;
        public LibraryService(string sRoot) { _sLibraries = Path.Combine(sRoot, "Libraries"); }

        private static string ReadLine(string sFile, int iLine)
        {
            return File.Exists(sFile) ? File.ReadAllLines(sFile).Skip(iLine).FirstOrDefault() : null;
        }

        private ContentCommunityAuthor ReadAuthor(string sFolder)
        {
            return new ContentCommunityAuthor { Number = Path.GetFileName(sFolder), Name = ReadLine(Path.Combine(sFolder, "author.txt"), 0), LibraryCount = Directory.GetDirectories(sFolder).Length };
        }

        public ContentCommunityAuthor[] GetAuthors()
        {
            return Directory.Exists(_sLibraries) ? Directory.GetDirectories(_sLibraries).Select(ReadAuthor).ToArray() : new ContentCommunityAuthor[0];
        }

        public ContentCommunityAuthor[] GetAuthorsByService(string sServiceKey) { return GetAuthors(); }

        public ContentCommunityAuthor GetAuthorByNumber(string sNumber)
        {
            string sFolder = Path.Combine(_sLibraries, sNumber);
            return Directory.Exists(sFolder) ? ReadAuthor(sFolder) : null;
        }

        public ContentCommunityLibrary GetLibraryByNumber(string sAuthorNumber, string sLibraryNumber)
        {
            string sFile = Path.Combine(_sLibraries, sAuthorNumber, sLibraryNumber, "library.txt");
            if (!File.Exists(sFile))
                return null;
            return new ContentCommunityLibrary { AuthorNumber = sAuthorNumber, Number = sLibraryNumber, Name = ReadLine(sFile, 0), Version = ReadLine(sFile, 1), MetadataLength = new FileInfo(sFile).Length };
        }

        public ContentCommunityLibrary[] GetLibraries(string sAuthorNumber)
        {
            string sFolder = Path.Combine(_sLibraries, sAuthorNumber);
            return Directory.Exists(sFolder) ? Directory.GetDirectories(sFolder).Select(d => GetLibraryByNumber(sAuthorNumber, Path.GetFileName(d))).Where(l => l != null).ToArray() : new ContentCommunityLibrary[0];
        }

        public ContentCommunityLibrary[] GetLibrariesByNumber(string[] arrLibrariesNumber)
        {
            return GetAuthors().SelectMany(a => GetLibraries(a.Number)).Where(l => arrLibrariesNumber.Contains(l.Number, StringComparer.InvariantCultureIgnoreCase)).ToArray();
        }

        public LibraryChangeLog GetLibraryChangeLog(string sAuthorNumber, string sLibraryNumber, string sLibraryVersion)
        {
            string sFile = Path.Combine(_sLibraries, sAuthorNumber, sLibraryNumber, "changelog-" + sLibraryVersion + ".txt");
            return File.Exists(sFile) ? new LibraryChangeLog { Version = sLibraryVersion, Log = File.ReadAllText(sFile) } : null;
        }

        public ContentCommunityInfo GetLibraryInfo(string a, string b, string c) { throw new NotSupportedException(); }
        public void SetLibraryVisibility(string a, PlatformType b, bool c) { throw new NotSupportedException(); }
        public ContentPlatformVisibility GetLibraryVisibility(string a, PlatformType b) { throw new NotSupportedException(); }
        public void ChangeLibraryActiveFlag(string a, bool b) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class MailService : JaldeFenMailingSoap
    {
        private readonly string _sMail;
        public MailService(string sRoot) { _sMail = Path.Combine(sRoot, "Mail"); }

        public bool SendEmail(string sMailAddresses, string sSubject, string sBodyMessage, bool bIsHtml)
        {
            Directory.CreateDirectory(_sMail);
            File.WriteAllText(Path.Combine(_sMail, DateTime.UtcNow.Ticks + ".txt"), string.Format("To: {0}\nSubject: {1}\n\n{2}", sMailAddresses, sSubject, sBodyMessage));
            return true;
        }

        public bool SendTemplateEmail(BRAVAFEN_MAIL_TEMPLATE objEmail) { throw new NotSupportedException(); }
        public string GetErrorMessage(string a, string b) { throw new NotSupportedException(); }
        public DateTime GetCurrentDate(string a) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class CloudService : ICloudService
    {
        private readonly string _sFSR;
        public CloudService(string sRoot) { _sFSR = Path.Combine(sRoot, "FSR"); }

        public FSRParameter[] GetFSRParameters(string sServiceKey, string sSessionKey, string sCultureName, int iConstructionType)
        {
            string sFile = Path.Combine(_sFSR, iConstructionType + ".csv");
            if (!File.Exists(sFile))
                return new FSRParameter[0];
            return File.ReadAllLines(sFile).Where(l => l.Length > 0).Select(l => l.Split(';')).Select(a => new FSRParameter
            {
                Name = a[0], Rule = int.Parse(a[1]), Unit = int.Parse(a[2]), SelectionType = int.Parse(a[3]), DefaultValue = a[4], DefaultProjectValue = a[5]
            }).ToArray();
        }

        /// <summary>Licence: always refused.</summary>
        public int GetTrialDaysForProduct(string sServiceKey, string sSessionKey, int iUsedDays, string sFeatureRequested)
        {
            throw new FaultException("Trial days refused.");
        }

        public ContentCommunityProductResult GetProduct(string a, string b, string c, string d, string e) { throw new NotSupportedException(); }
        public byte[] GetTextureActualImage(string a, string b, string c, string d) { throw new NotSupportedException(); }
        public byte[] GetTextureThumbnailImage(string a, string b, string c, string d, int e, int f) { throw new NotSupportedException(); }
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class TypicalRenderService : ITypicalCloudRenderServices
    {
        private readonly string _sRenders;
        public TypicalRenderService(string sRoot) { _sRenders = Path.Combine(sRoot, "Renders"); }

        public TypicalRequestResult StartTypicalRenderRequestFromWarehouse(string sServiceKey, string sSessionKey, string sProjectID, int iWidth, int iHeight)
        {
            if (string.IsNullOrEmpty(sSessionKey))
                throw new FaultException("Not signed in.");
            Directory.CreateDirectory(_sRenders);
            File.AppendAllText(Path.Combine(_sRenders, sProjectID + ".txt"), iWidth + "x" + iHeight + "\n");
            return new TypicalRequestResult();
        }

        public TypicalRequestResult StartTypicalRenderRequest(string a, string b, byte[] c, int d, int e) { throw new NotSupportedException(); }
        public TypicalRequestResult GetTypicalRequestStatus(string a, string b, string c) { throw new NotSupportedException(); }
    }

    /// <summary>Libraries whose name, and products whose part number or description, hold the term (any case).</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    internal sealed class SearchLibraryService : ISearchLibraryService
    {
        private readonly LibraryService _objLibraries;
        private readonly string _sLibraries;
        public SearchLibraryService(string sRoot) { _objLibraries = new LibraryService(sRoot); _sLibraries = Path.Combine(sRoot, "Libraries"); }

        private static bool Holds(string sText, string sTerm) { return sText != null && sText.IndexOf(sTerm, StringComparison.InvariantCultureIgnoreCase) >= 0; }

        public SearchResult[] SearchLibrary(string sTerm, string sAuthorNumber, string sLibraryNumber, int iFilterValue)
        {
            return _objLibraries.GetAuthors().Where(a => sAuthorNumber == null || a.Number == sAuthorNumber).SelectMany(a => _objLibraries.GetLibraries(a.Number)
                .Where(l => sLibraryNumber == null || l.Number == sLibraryNumber).SelectMany(l =>
                {
                    string sFile = Path.Combine(_sLibraries, a.Number, l.Number, "items.txt");
                    var lstProducts = (File.Exists(sFile) ? File.ReadAllLines(sFile) : new string[0]).Select(s => s.Split(';'))
                        .Where(arr => Holds(arr[0], sTerm) || Holds(arr.ElementAtOrDefault(1), sTerm))
                        .Select(arr => new SearchResult { AuthorNumber = a.Number, AuthorName = a.Name, LibraryNumber = l.Number, LibraryName = l.Name, PartNumber = arr[0], Description = arr.ElementAtOrDefault(1) });
                    return Holds(l.Name, sTerm) ? new[] { new SearchResult { AuthorNumber = a.Number, AuthorName = a.Name, LibraryNumber = l.Number, LibraryName = l.Name } }.Concat(lstProducts) : lstProducts;
                })).ToArray();
        }

        public SearchResult[] SearchAllLibraries(string sTerm, int iFilterValue) { return SearchLibrary(sTerm, null, null, iFilterValue); }
        public SearchResult[] SearchAllLibrariesWithUser(string a, string b, string sTerm, int iFilterValue) { return SearchLibrary(sTerm, null, null, iFilterValue); }
        public SearchResult[] SearchAuthorLibraries(string sTerm, string sAuthorNumber, int iFilterValue) { return SearchLibrary(sTerm, sAuthorNumber, null, iFilterValue); }
    }
}
