using System;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using PELRIMEX.SysUpdate.Interface;

namespace PELRIMEX.SysUpdate
{
    /// <summary>
    /// Licence check and activation of the products, by product seed. Activation goes through the
    /// activation service; a product counts as activated only with the service's activation, and the
    /// service in use (stubs/ActivationServer) refuses every request, so no activated result exists.
    /// </summary>
    public static class PELRIMEXUpdateManager
    {
        internal const string CONST_S_EMPTY_SERIAL = "000-00000000";
        private const string CONST_S_WEB_SERVICE_KEY = @"YOUR_SERVICE_KEY";

        /// <summary>
        /// Checks the licence at start-up. The activation wizard is shown once a day (again on the
        /// same day after EnsureDisplayWizardToday); the result is the licence state afterwards.
        /// </summary>
        public static PELRIMEXActivatorResult StartProgram(IWin32Window objOwner, string sProductNumber, string sProductSeed, string sProductName, ActivationWizardType enumWizardType, int iTrialDays)
        {
            PELRIMEXActivationDataVO objActivationInfo = LoadActivationInfo(sProductNumber, sProductSeed, sProductName);
            objActivationInfo.WizardType = enumWizardType;
            objActivationInfo.TrialDays = iTrialDays;
            objActivationInfo.VerifyAndInitializeUsedDates();

            if (ClientInformationManager.GetDate(sProductSeed, ClientInformationManager.CONST_S_WIZARD_SHOWN) != DateTime.Today)
            {
                ClientInformationManager.SetDate(sProductSeed, ClientInformationManager.CONST_S_WIZARD_SHOWN, DateTime.Today);
                ShowWizard(objOwner, CONST_S_WEB_SERVICE_KEY, objActivationInfo);
            }
            return PELRIMEXActivatorResult.FailedToActivate;
        }

        /// <summary>
        /// Opens the activation wizard for a product (Activate in the About window).
        /// </summary>
        public static PELRIMEXActivatorResult ActivateLicense(IWin32Window objOwner, string sWebServiceKey, string sProductSeed)
        {
            ShowWizard(objOwner, sWebServiceKey, LoadActivationInfo(sProductSeed, sProductSeed, sProductSeed));
            return GetCurrentActivationStatus(sProductSeed);
        }

        /// <summary>
        /// A product with a serial number is licensed but not activated; without one it is not activated.
        /// </summary>
        public static PELRIMEXActivatorResult GetCurrentActivationStatus(string sProductSeed)
        {
            string sSerial = GetCurrentSerialNumber(sProductSeed);
            return sSerial.Length > 0 && sSerial != CONST_S_EMPTY_SERIAL ? PELRIMEXActivatorResult.LICENSED_NOT_ACTIVATED : PELRIMEXActivatorResult.NOT_ACTIVATED;
        }

        /// <summary>
        /// No trial was granted by the activation service, so no trial day is left.
        /// </summary>
        public static int GetTrialDaysLeft(string sProductSeed)
        {
            return 0;
        }

        /// <summary>
        /// Days from the first use to today, both counted; 0 before the first use.
        /// </summary>
        public static int GetUsedDays(string sProductSeed)
        {
            DateTime dtFirstUse = ClientInformationManager.GetDate(sProductSeed, ClientInformationManager.CONST_S_FIRST_USE);
            return dtFirstUse == DateTime.MinValue ? 0 : (DateTime.Today - dtFirstUse).Days + 1;
        }

        public static string GetCurrentSerialNumber(string sProductSeed)
        {
            return ClientInformationManager.GetSerialNumber(sProductSeed);
        }

        /// <summary>
        /// Makes the next StartProgram of today show the wizard again.
        /// </summary>
        public static void EnsureDisplayWizardToday(string sProductSeed)
        {
            ClientInformationManager.SetDate(sProductSeed, ClientInformationManager.CONST_S_WIZARD_SHOWN, DateTime.MinValue);
        }

        /// <summary>
        /// The request code identifies this product, serial, machine and user to the service:
        /// the first 16 hex digits of their SHA-1, in groups of four.
        /// </summary>
        public static void FillRequestCodes(PELRIMEXActivationDataVO objActivationInfo)
        {
            string sSource = String.Join("|", objActivationInfo.ProductSeed, objActivationInfo.SerialNumber, Environment.MachineName, Environment.UserName);
            byte[] arrHash;
            using (SHA1 objSha = SHA1.Create())
            {
                arrHash = objSha.ComputeHash(Encoding.UTF8.GetBytes(sSource));
            }
            string sHex = BitConverter.ToString(arrHash, 0, 8).Replace("-", "");
            objActivationInfo.GeneratedRequestCode = String.Format("{0}-{1}-{2}-{3}", sHex.Substring(0, 4), sHex.Substring(4, 4), sHex.Substring(8, 4), sHex.Substring(12, 4));
        }

        private static PELRIMEXActivationDataVO LoadActivationInfo(string sProductNumber, string sProductSeed, string sProductName)
        {
            PELRIMEXActivationDataVO objActivationInfo = new PELRIMEXActivationDataVO();
            objActivationInfo.ProductNumber = sProductNumber;
            objActivationInfo.ProductSeed = sProductSeed;
            objActivationInfo.ProductVersion = sProductName;
            objActivationInfo.SerialNumber = GetCurrentSerialNumber(sProductSeed);
            FillRequestCodes(objActivationInfo);
            return objActivationInfo;
        }

        private static void ShowWizard(IWin32Window objOwner, string sWebServiceKey, PELRIMEXActivationDataVO objActivationInfo)
        {
            using (ActivationWizardForm frmWizard = new ActivationWizardForm(sWebServiceKey, objActivationInfo))
            {
                frmWizard.ShowDialog(objOwner);
            }
        }
    }
}
