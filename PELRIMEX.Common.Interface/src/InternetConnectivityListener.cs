/*
 * Tracks internet reachability in a static flag by resolving a fixed host name through DNS. The
 * static constructor checks once at first use, then a timer checks again one minute later and
 * every minute after that. Through the private ConnectionOnline setter, NetworkOffline or
 * NetworkOnline is raised only when the state flips, so repeated equal results raise nothing.
 */
using System;
using System.Net;
using System.Threading;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface
{
    public sealed class InternetConnectivityListener
    {
        private const string CONST_S_TEST_ADDRESS = "www.connectivity-check.example";

        public static event System.Action NetworkOnline;
        public static event System.Action NetworkOffline;

        private static System.Threading.Timer _objTimer;
        /// <summary>
        /// Starts as true, so a failing first check raises NetworkOffline once.
        /// </summary>
        private static bool _bConnectionOnline = true;

        static InternetConnectivityListener(){
            Check(null);
            Start();
        }

        private static void Start() {
            // Timer callbacks run on thread-pool threads, so the events can be raised off the UI
            // thread.
            _objTimer = new System.Threading.Timer(new TimerCallback(Check), null, new TimeSpan(0, 0, 1, 0, 0), new TimeSpan(0, 0, 1, 0, 0) );
        }

        private static void RaiseNetworkOnline() {
            if (NetworkOnline != null) {
                NetworkOnline();
            }
        }

        private static void RaiseNetworkOffline() {
            if (NetworkOffline != null) {
                NetworkOffline();
            }
        }

        private static void Check(object o) {
            ConnectionOnline = HasConnection();
        }

        /// <summary>
        /// Looks the test address up now, without touching ConnectionOnline or raising events.
        /// </summary>
        public static bool HasConnection() {
            try
            {
                // Any lookup error, or an empty address array that makes iPs[0] throw, is caught
                // below and counts as offline.
                IPAddress[] iPs = Dns.GetHostAddresses(CONST_S_TEST_ADDRESS);
                
                // An address whose text form has six characters or fewer counts as no connection.
                if (iPs[0].ToString().Length > 6)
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

        /// <summary>
        /// Stops the periodic check; ConnectionOnline keeps its last value.
        /// </summary>
        public static void Stop() {
            // Throws if called before the timer exists, which cannot happen once the static
            // constructor has run.
            _objTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public static bool ConnectionOnline {
            get {
                return _bConnectionOnline;
            }
            private set {
                if (_bConnectionOnline && !value) {
                    _bConnectionOnline = value;
                    RaiseNetworkOffline();
                }
                else {
                    if (!_bConnectionOnline && value) {
                        _bConnectionOnline = value;
                        RaiseNetworkOnline();
                    }
                }
            }
        }
    }

}
