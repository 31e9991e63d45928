/*
 * Polls for network access in the background and notifies subscribers when a name lookup succeeds.
 * Start creates a thread-pool timer that first fires after three minutes and then every three
 * minutes. Each tick resolves a fixed host name and raises NetworkOnline whenever the lookup
 * succeeds, so handlers may run many times and on a pool thread. Stop disables the timer and drops
 * it.
 */
using PELRIMEX.Common.Interface.Services;
using System;
using System.Net;
using System.Threading;
using OblaDex.Core.Requirements;

namespace OblaDex.Core.Controller
{ 
    #region ENUM
    #endregion

    #region ABSTRACT_CLASS
    #endregion

    #region CLASSES
    public sealed class InternetConnectivityListener : Requirement_2013_000
    {
        private const string CONST_S_TEST_ADDRESS = "www.vendor.example";

        public static event Action NetworkOnline;

        private static Timer _objTimer;

        public static void Start()
        {
            _objTimer = new Timer(new TimerCallback(Check), null, new TimeSpan(0, 0, 3, 0, 00), new TimeSpan(0, 0, 3, 0, 0));                        
        }

        public static void Stop()
        {
            _objTimer.Change(-1, -1);
            _objTimer = null;
        }
        
        public static bool HasConnection()
        {
            try
            {
                IPAddress[] aIPs = Dns.GetHostAddresses(CONST_S_TEST_ADDRESS);
                
                // Counts as online only when the first resolved address prints as more than six
                // characters; a lookup failure or an empty address list throws into the catch and
                // gives false.
                if (aIPs[0].ToString().Length > 6)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        private static void RaiseNetworkOnline()
        {
            if (NetworkOnline != null)
            {
                NetworkOnline();
            }
        }

        private static void Check(object o)
        {
            if (HasConnection())
            {
                RaiseNetworkOnline();
            }
        }
    }
    #endregion
}
