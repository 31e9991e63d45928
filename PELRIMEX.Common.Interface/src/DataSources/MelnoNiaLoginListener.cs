using System;
using JaldeFen.NET.Client;
using JaldeFen.NET.Client.NetWS;

namespace PELRIMEX.Common.Interface.DataSources
{
    /// <summary>
    /// Tells the start page when the user signs in or out of the user service. Check compares the
    /// client's session with the one seen last and raises the matching event.
    /// </summary>
    public static class MelnoNiaLoginListener
    {
        private static NETSessionInfo _objLastSession;

        public static event Action<NETSessionInfo> UserLogged;
        public static event Action UserLogout;

        public static bool IsLogged
        {
            get { return NETClientController.Current != null && NETClientController.Current.SessionInfo != null; }
        }

        public static void Check()
        {
            NETSessionInfo objSession = IsLogged ? NETClientController.Current.SessionInfo : null;
            if (objSession == _objLastSession)
                return;
            _objLastSession = objSession;
            if (objSession != null)
            {
                var evLogged = UserLogged;
                if (evLogged != null)
                    evLogged(objSession);
            }
            else
            {
                var evLogout = UserLogout;
                if (evLogout != null)
                    evLogout();
            }
        }
    }
}
