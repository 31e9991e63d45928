/*
 * Sends each user action to the online content service, making one call per action through Send.
 * Send opens a new service client, passes the web service key and the signed-in user's session
 * key, and disposes the client afterwards. Any exception, including one thrown when no user is
 * signed in, is logged and not rethrown, so a failed log never reaches the caller.
 */
using System;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;
using PELRIMEX.Common.Interface.DataSources.Online;
using PELRIMEX.Common.Interface.MetroContentService;
using PELRIMEX.Common.Interface.Models.Metro;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// Sends the user's actions to the content service, which builds his online recent and
    /// favorite lists from them; a failed call is logged.
    /// </summary>
    public class OnlineDataLogStrategy : IDataLogStrategy
    {
        private static void Send(Action<MetroContentServiceClient, string, string> evCall)
        {
            try
            {
                using (var objService = OnlineDataServices.GetServiceInstance())
                {
                    // The session info is cast to BRAVAFENSessionKey for its Key; a session of
                    // another type throws InvalidCastException, which the catch below logs.
                    evCall(objService, ServiceMain.WebServiceKey, ((BRAVAFENSessionKey)NETClientController.Current.SessionInfo).Key);
                }
            }
            catch (Exception e)
            {
                ServiceLogger.LogError(e);
            }
        }

        public void LogFavoriteToogle(IMetroItem objItem, bool bFavorite)
        {
            // ToContentItem sends only the item's author, library, number and description.
            Send((s, sServiceKey, sSessionKey) => s.LogFavorite(sServiceKey, sSessionKey, OnlineDataServices.ToContentItem(objItem), bFavorite));
        }

        public void LogItemView(IMetroItem objItem, string sSourceIdentifier)
        {
            Send((s, sServiceKey, sSessionKey) => s.LogItemView(sServiceKey, sSessionKey, OnlineDataServices.ToContentItem(objItem), sSourceIdentifier));
        }

        public void LogItemInsert(IMetroItem objItem, string sSourceIdentifier)
        {
            Send((s, sServiceKey, sSessionKey) => s.LogItemInsert(sServiceKey, sSessionKey, OnlineDataServices.ToContentItem(objItem), sSourceIdentifier));
        }

        public void LogSearch(string sTermSearched)
        {
            Send((s, sServiceKey, sSessionKey) => s.LogSearch(sServiceKey, sSessionKey, sTermSearched));
        }
    }
}
