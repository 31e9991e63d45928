using System;
using System.ServiceModel;
using PELRIMEX.Common.Interface.PELRIMEXLibraryService;
using PELRIMEX.Common.Interface.PELRIMEXMailService;
using PELRIMEX.Common.Interface.PELRIMEXProductsService;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// Calls to the catalogue web services. Each service answers under the base address (set by the
    /// host, else registry value CatalogueServicesAddress of ServiceRegistryCommon, else this
    /// machine) followed by its name; errors reach the caller.
    /// </summary>
    public static partial class ServiceWeb
    {
        private const string CONST_S_ADDRESS_KEY = "CatalogueServicesAddress";
        private const string CONST_S_DEFAULT_ADDRESS = "http://127.0.0.1:8733/CatalogueServices/";

        private static string _sBaseAddress;

        /// <summary>
        /// Set by a host that knows where the services are; otherwise read from the registry.
        /// </summary>
        public static string BaseAddress
        {
            get { return _sBaseAddress ?? ServiceRegistryCommon.GetRegProperty(CONST_S_ADDRESS_KEY) ?? CONST_S_DEFAULT_ADDRESS; }
            set { _sBaseAddress = value; }
        }

        /// <summary>
        /// Runs one call on a fresh channel of contract T at BaseAddress + sServiceName.
        /// </summary>
        internal static TResult Call<T, TResult>(string sServiceName, Func<T, TResult> funCall)
        {
            BasicHttpBinding objBinding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            objBinding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            using (ChannelFactory<T> objFactory = new ChannelFactory<T>(objBinding, new EndpointAddress(BaseAddress + sServiceName)))
            {
                T objChannel = objFactory.CreateChannel();
                try
                {
                    TResult objResult = funCall(objChannel);
                    ((IClientChannel)objChannel).Close();
                    return objResult;
                }
                catch
                {
                    ((IClientChannel)objChannel).Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Libraries and products of all online libraries matching the term (iFilterValue: SearchGraphicFilter flags).
        /// </summary>
        public static PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService.SearchResult[] SearchAllLibraries(string sTerm, int iFilterValue)
        {
            return Call<PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService.ISearchLibraryService, PELRIMEX.Common.Interface.PELRIMEXSearchLibraryService.SearchResult[]>("SearchLibraryService", s => s.SearchAllLibraries(sTerm, iFilterValue));
        }

        #region Library service
        public static ContentCommunityAuthor[] GetAuthors()
        {
            return Call<ILibraryService, ContentCommunityAuthor[]>("LibraryService", s => s.GetAuthors());
        }

        /// <summary>
        /// The authors this product (its service key) may show.
        /// </summary>
        public static ContentCommunityAuthor[] GetAuthorsByPlatform()
        {
            return Call<ILibraryService, ContentCommunityAuthor[]>("LibraryService", s => s.GetAuthorsByService(ServiceMain.WebServiceKey));
        }

        public static ContentCommunityAuthor GetAuthorByNumber(string sAuthorNumber)
        {
            return Call<ILibraryService, ContentCommunityAuthor>("LibraryService", s => s.GetAuthorByNumber(sAuthorNumber));
        }

        public static ContentCommunityLibrary GetLibraryByNumber(string sAuthorNumber, string sLibraryNumber)
        {
            return Call<ILibraryService, ContentCommunityLibrary>("LibraryService", s => s.GetLibraryByNumber(sAuthorNumber, sLibraryNumber));
        }

        public static LibraryChangeLog GetLibraryChangeLog(string sAuthorNumber, string sLibraryNumber, string sLibraryVersion)
        {
            return Call<ILibraryService, LibraryChangeLog>("LibraryService", s => s.GetLibraryChangeLog(sAuthorNumber, sLibraryNumber, sLibraryVersion));
        }
        #endregion

        /// <summary>
        /// Address of the start-page thumbnail of an item.
        /// </summary>
        public static string GetMetroItemThumbnailUrl(string sNumber, string sAuthorNumber, string sLibraryNumber)
        {
            return string.Format("{0}Thumbnails/{1}/{2}/{3}.png", BaseAddress, Uri.EscapeDataString(sAuthorNumber), Uri.EscapeDataString(sLibraryNumber), Uri.EscapeDataString(sNumber));
        }

        public static bool SendEmail(string sMailAddresses, string sSubject, string sBody)
        {
            return Call<JaldeFenMailingSoap, bool>("MailService", s => s.SendEmail(sMailAddresses, sSubject, sBody, false));
        }

        internal static TResult CallProducts<TResult>(Func<JaldeFenProductsSoap, TResult> funCall)
        {
            return Call<JaldeFenProductsSoap, TResult>("ProductsService", funCall);
        }
    }
}
