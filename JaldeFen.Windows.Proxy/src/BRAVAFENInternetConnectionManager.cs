/*
 * Reads the connection settings from the registry, tests them with one HTTP request and writes
 * them back. GetProxy turns settings into a WebProxy, or null for a direct connection, and both
 * the test request and ApplySettings use it. TestSettings throws on failure, so in SaveSettings
 * and TestCurrentSettings a failed test skips every later step: nothing is written and the process
 * proxy is left as it was. TestDirectConnection and TestSettings only test.
 */
using System;
using System.Net;
using JaldeFen.Utilities.Logger;
using JaldeFen.Windows.Proxy.Properties;
using Microsoft.Win32;

namespace JaldeFen.Windows.Proxy
{
    /// <summary>
    /// Reads, tests and saves the connection settings, kept for all jaldefen applications under
    /// HKEY_CURRENT_USER\SOFTWARE\JaldeFen\Proxy. Saved or tested settings become the default web
    /// proxy of this process.
    /// </summary>
    public static class BRAVAFENInternetConnectionManager
    {
        private const string CONST_S_REGISTRY_KEY = @"SOFTWARE\JaldeFen\Proxy";
        private const string CONST_S_DEFAULT_TEST_ADDRESS = "http://webservices.example/";
        private const int CONST_I_TEST_TIMEOUT = 15000;

        public static BRAVAFENInternetConnectionSettings GetCurrentConnectionSettings()
        {
            BRAVAFENInternetConnectionSettings objSettings = new BRAVAFENInternetConnectionSettings();
            int iPort;

            using (RegistryKey objKey = Registry.CurrentUser.OpenSubKey(CONST_S_REGISTRY_KEY))
            {
                // With no registry key every setting falls back: a direct connection, an empty
                // server, user and password, port 0 and the built-in test address. UseProxy is
                // true only for the exact string "1", and a missing or non-numeric port becomes 0.
                objSettings.UseProxy = objKey != null && "1".Equals(objKey.GetValue("UseProxy"));
                objSettings.Server = objKey == null ? String.Empty : (string)objKey.GetValue("Server", String.Empty);
                objSettings.Port = objKey != null && Int32.TryParse((string)objKey.GetValue("Port", ""), out iPort) ? iPort : 0;
                objSettings.User = objKey == null ? String.Empty : (string)objKey.GetValue("User", String.Empty);
                objSettings.Password = objKey == null ? String.Empty : (string)objKey.GetValue("Password", String.Empty);
                // SaveSettings does not write TestAddress, so it keeps whatever the registry
                // holds, or the default.
                objSettings.TestAddress = objKey == null ? CONST_S_DEFAULT_TEST_ADDRESS : (string)objKey.GetValue("TestAddress", CONST_S_DEFAULT_TEST_ADDRESS);
            }

            return objSettings;
        }

        /// <summary>
        /// The settings are tested first; settings that cannot reach the internet are not saved.
        /// </summary>
        public static void SaveSettings(BRAVAFENInternetConnectionSettings objSettings, OFCILogger objLogger)
        {
            TestSettings(objSettings, objLogger);

            using (RegistryKey objKey = Registry.CurrentUser.CreateSubKey(CONST_S_REGISTRY_KEY))
            {
                objKey.SetValue("UseProxy", objSettings.UseProxy ? "1" : "0");
                objKey.SetValue("Server", objSettings.Server ?? String.Empty);
                objKey.SetValue("Port", objSettings.Port.ToString());
                objKey.SetValue("User", objSettings.User ?? String.Empty);
                objKey.SetValue("Password", objSettings.Password ?? String.Empty);
            }
            ApplySettings(objSettings);
        }

        public static void TestDirectConnection(OFCILogger objLogger)
        {
            BRAVAFENInternetConnectionSettings objSettings = GetCurrentConnectionSettings();
            // The settings object was just read from the registry, so turning the proxy off here
            // changes nothing that is stored.
            objSettings.UseProxy = false;

            TestSettings(objSettings, objLogger);
        }

        public static void TestCurrentSettings(OFCILogger objLogger)
        {
            BRAVAFENInternetConnectionSettings objSettings = GetCurrentConnectionSettings();

            TestSettings(objSettings, objLogger);
            ApplySettings(objSettings);
        }

        /// <summary>
        /// Any answer from the test address, an HTTP error included, means the internet is reached;
        /// a 407 (the proxy refused the user or password) is not an answer from it.
        /// </summary>
        public static void TestSettings(BRAVAFENInternetConnectionSettings objSettings, OFCILogger objLogger)
        {
            // A null proxy on the request means no proxy at all; leaving the request's proxy unset
            // would instead use WebRequest.DefaultWebProxy, which ApplySettings may have changed.
            IWebProxy objProxy = GetProxy(objSettings);

            try
            {
                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(objSettings.TestAddress);
                objRequest.Proxy = objProxy;
                objRequest.Timeout = CONST_I_TEST_TIMEOUT;

                // Closing the response frees its connection.
                objRequest.GetResponse().Close();
            }
            catch (WebException ex)
            {
                // For example, a 404 or 500 from the test address carries a response and counts as
                // a pass. A 407 fails the test, and so do a time-out after 15 seconds and a name
                // or connection failure, which carry no response.
                if (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode != HttpStatusCode.ProxyAuthenticationRequired)
                {
                    ex.Response.Close();
                }
                else
                {
                    if (objLogger != null)
                    {
                        objLogger.LogError(Guid.NewGuid().ToString(), ex, "Connection test to " + objSettings.TestAddress);
                    }

                    // Which exception is thrown depends only on UseProxy, not on what failed.
                    if (objSettings.UseProxy)
                    {
                        throw new BRAVAFENProxyException(Resources.ConnectionFailed_Title, Resources.ConnectionFailed_ProxyMessage, ex);
                    }
                    throw new BRAVAFENInvalidInterneConnectionException(Resources.ConnectionFailed_Title, Resources.ConnectionFailed_DirectMessage, ex);
                }
            }
        }

        private static void ApplySettings(BRAVAFENInternetConnectionSettings objSettings)
        {
            // A direct connection installs an empty WebProxy, whose null address sends requests
            // straight out rather than through the system proxy.
            WebRequest.DefaultWebProxy = GetProxy(objSettings) ?? new WebProxy();
        }

        private static IWebProxy GetProxy(BRAVAFENInternetConnectionSettings objSettings)
        {
            if (!objSettings.UseProxy)
            {
                return null;
            }

            WebProxy objProxy = new WebProxy(objSettings.Server, objSettings.Port);
            // Credentials are attached only when a user is given; the password may be empty.
            if (!String.IsNullOrEmpty(objSettings.User))
            {
                objProxy.Credentials = new NetworkCredential(objSettings.User, objSettings.Password);
            }
            return objProxy;
        }
    }
}
