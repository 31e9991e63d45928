/*
 * Connection checks for the update process, each using the proxy connection logger from the log
 * manager. The CheckConnection overloads hand off to the connection UI manager and return its
 * dialog result. TryCheckConnection and IsConnectionOnline turn the invalid-connection exception
 * into Abort or false.
 */
using System.Windows.Forms;
using JaldeFen.Windows.Proxy;

namespace PELRIMEX.SysUpdate
{
    internal class PELRIMEXActivatorConnectionManagement
    {
        /// <summary>
        /// Forwards the retry callback and arrArgs unchanged; the overload below passes null for
        /// both.
        /// </summary>
        internal static DialogResult CheckConnection(IWin32Window objOwner, BRAVAFENConnectionRetryCallbackEmptyHandler evRetryCallback, params object[] arrArgs)
        {
            return BRAVAFENConnectionUIManager.CheckConnectionAndOpenWizard(objOwner, null, SysUpdate.LogManager.GetProxyConnectionLogger(), evRetryCallback, arrArgs);
        }

        internal static DialogResult CheckConnection(IWin32Window objOwner)
        {
            return BRAVAFENConnectionUIManager.CheckConnectionAndOpenWizard(objOwner, null, SysUpdate.LogManager.GetProxyConnectionLogger(), null, null);
        }

        internal static DialogResult TryCheckConnection(IWin32Window objOwner)
        {
            try
            {
                return CheckConnection(objOwner);
            }
            catch (BRAVAFENInvalidInterneConnectionException)
            {
            }
            // Reached only after the invalid-connection exception; other exceptions still
            // propagate.
            return DialogResult.Abort;
        }

        internal static bool IsConnectionOnline()
        {
            try
            {
                BRAVAFENInternetConnectionManager.TestCurrentSettings(SysUpdate.LogManager.GetProxyConnectionLogger());
                return true;
            }
            catch (BRAVAFENInvalidInterneConnectionException)
            {
                // Only this exception type maps to false; any other exception escapes to the
                // caller.
                return false;
            }
        }
    }
}
