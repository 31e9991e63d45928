/*
 * Wraps the cloud, typical-render and products service calls that must carry the signed-in user's
 * session key along with the product's web service key. Each call opens a fresh channel through
 * Call or CallProducts.
 */
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;
using System;
using PELRIMEX.Common.Interface.PELRIMEXCloudService;
using PELRIMEX.Common.Interface.PELRIMEXProductsService;
using PELRIMEX.Common.Interface.PELRIMEXTypicalRenderService;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The calls made in the name of the signed-in user (his session key).
    /// </summary>
    public static partial class ServiceWeb
    {
        private static string SessionKey
        {
            // Read from the client controller's current session at every call, so a user must be
            // signed in: with no controller or no session, reading Key throws instead of sending a
            // request.
            get { return ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key; }
        }

        public static FSRParameter[] GetFSRParameters(int iConstructionType)
        {
            return Call<ICloudService, FSRParameter[]>("CloudService", s => s.GetFSRParameters(ServiceMain.WebServiceKey, SessionKey, ServiceMain.CultureName, iConstructionType));
        }

        public static int GetTrialDaysForProduct(int iUsedDays, string sFeatureRequested)
        {
            return Call<ICloudService, int>("CloudService", s => s.GetTrialDaysForProduct(ServiceMain.WebServiceKey, SessionKey, iUsedDays, sFeatureRequested));
        }

        public static TypicalRequestResult RequestTypicalRenderFromWarehouse(string sProjectID, int iWidth, int iHeight)
        {
            return Call<ITypicalCloudRenderServices, TypicalRequestResult>("TypicalRenderService", s => s.StartTypicalRenderRequestFromWarehouse(ServiceMain.WebServiceKey, SessionKey, sProjectID, iWidth, iHeight));
        }

        /// <summary>
        /// The package of a library's files (product "author/library") for the user, from its local version on.
        /// </summary>
        public static BRAVAFENPckg GetLibraryPackage(string sAuthorNumber, string sLibraryNumber, string sLocalVersion)
        {
            // The product identifier joins author and library numbers with a slash, e.g. author 7
            // and library 3 give "7/3", and the request time is sent as UTC.
            return CallProducts(s => s.GetUserProductUpdatePackage(ServiceMain.WebServiceKey, SessionKey, string.Empty, sAuthorNumber + "/" + sLibraryNumber, ServiceMain.CultureName, ServiceMain.PlatformNumber, sLocalVersion, DateTime.UtcNow));
        }
    }
}
