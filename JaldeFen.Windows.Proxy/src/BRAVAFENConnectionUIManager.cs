using System;
using System.Drawing;
using System.Windows.Forms;
using JaldeFen.Utilities.Logger;

namespace JaldeFen.Windows.Proxy
{
    /// <summary>
    /// Called again, with the arguments given to CheckConnectionAndOpenWizard, once the user has
    /// saved settings that reach the internet.
    /// </summary>
    public delegate void BRAVAFENConnectionRetryCallbackEmptyHandler(params object[] arrArgs);

    public static class BRAVAFENConnectionUIManager
    {
        /// <summary>
        /// Tests the current settings; when they fail, the connection wizard is opened. Returns OK
        /// when the connection works (at once, or after the wizard saved new settings) and the
        /// wizard's result otherwise.
        /// </summary>
        public static DialogResult CheckConnectionAndOpenWizard(IWin32Window objOwner, Image objLogo, OFCILogger objLogger, BRAVAFENConnectionRetryCallbackEmptyHandler evRetryCallback, object[] arrArgs)
        {
            try
            {
                BRAVAFENInternetConnectionManager.TestCurrentSettings(objLogger);
                return DialogResult.OK;
            }
            catch (BRAVAFENInvalidInterneConnectionException)
            {
                // The wizard below lets the user fix the settings.
            }

            DialogResult eResult;
            using (ConnectionWizardScreen frmWizard = new ConnectionWizardScreen(objLogo, objLogger))
            {
                eResult = frmWizard.ShowDialog(objOwner);
            }

            if (eResult == DialogResult.OK && evRetryCallback != null)
            {
                evRetryCallback(arrArgs);
            }
            return eResult;
        }
    }
}
