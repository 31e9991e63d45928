/*
 * Keeps the plugin's activation result in one static instance and runs the trial activation
 * dialog. StartActivatorSetting must run before ActivatorResult is read, otherwise
 * PELRIMEXActivatorNotInitialized is thrown. ActivateTrial asks the user to confirm, then gets the
 * days already used and the days the web service grants. It checks them with CanActivateTrial and
 * stores the granted count through ServiceRegistryPELRIMEXPluginRevit, which GetTrialDays reads
 * back. A static flag stops a second activation in the same process.
 */
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.SysUpdate;
using PELRIMEX.SysUpdate.Interface;
using System;
using System.Windows;
using System.Windows.Interop;
using PELRIMEX.PlugIn.Revit.Properties;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    internal sealed class PELRIMEXActivatorSetting
    {
        /// <summary>
        /// Set only after a successful activation; it is not persisted, so each new process starts
        /// with false again.
        /// </summary>
        private static bool _bTrialActivated = false;

        #region values

        public const string CONST_S_UPDATE_PRODUCT_NUMBER = "JALDEFENIDC2015";
        public const string CONST_S_UPDATE_LANGUAGE_NUMBER = "en-US";
        public const string CONST_S_UPDATE_REG_ROOT = @"SOFTWARE\jaldefen\jaldefen ralmetec 2015 for Revit";

        public const string RALMETEC_S_REVIT_PRODUCT_SEED = "7004";
        public const string RALMETEC_S_REVIT_PRODUCT_NAME = @"jaldefen ralmetec 2015 for Revit";
        public const string RALMETEC_S_REVIT_PLATFORM_NUMBER = "RALMETEC2015ForRevit";

        public const string AEC_S_REVIT_PRODUCT_SEED = "7005";
        public const string AEC_S_REVIT_PRODUCT_NAME = @"jaldefen aec 2015 for Revit";
        public const string AEC_S_REVIT_PLATFORM_NUMBER = "AEC2015ForRevit";

        public const string MEP_S_REVIT_PRODUCT_SEED = "7006";
        public const string MEP_S_REVIT_PRODUCT_NAME = @"jaldefen mep 2015 for Revit";
        public const string MEP_S_REVIT_PLATFORM_NUMBER = "MEP2015ForRevit";

        #endregion

        /// <summary>
        /// The single instance, replaced on every StartActivatorSetting call and null until the
        /// first one.
        /// </summary>
        private static PELRIMEXActivatorSetting _objActivatorSetting;
        private readonly PELRIMEXActivatorResult _objResult;

        private PELRIMEXActivatorSetting(PELRIMEXActivatorResult objResult)
        {
            _objResult = objResult;
        }

        /// <summary>
        /// Throws PELRIMEXActivatorNotInitialized instead of returning null when
        /// StartActivatorSetting has not run yet.
        /// </summary>
        internal static PELRIMEXActivatorResult ActivatorResult
        {
            get
            {
                if (_objActivatorSetting == null)
                {
                    throw new PELRIMEXActivatorNotInitialized();
                }
                return _objActivatorSetting._objResult;
            }
        }

        internal static void StartActivatorSetting(PELRIMEXActivatorResult objResult)
        {
            _objActivatorSetting = new PELRIMEXActivatorSetting(objResult);
        }

        /// <summary>
        /// The handle is resolved through its HwndSource to the WPF Window that owns every message
        /// box shown here; sFeature is passed to the web service together with the days already
        /// used.
        /// </summary>
        internal static void ActivateTrial(IntPtr iParentHandle, string sFeature)
        {
            HwndSource source = HwndSource.FromHwnd(iParentHandle);
            Window w = source.RootVisual as Window;

            // A second call in the same process only tells the user that the trial is already
            // active.
            if (_bTrialActivated)
            {
                MessageBox.Show(w,
                                Resources.msgTrialAlreadyActivated,
                                Resources.msgTrialAlreadyActivatedTitle, MessageBoxButton.OK,
                                MessageBoxImage.Information);
                return;
            }

            if (
                 MessageBox.Show(w,
                                Resources.msgConfirmTrialActivation,
                                Resources.msgConfirmTrialActivationTitle,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question) != MessageBoxResult.Yes
               )
            {
                return;
            }

            try
            {
                int iUsedDays = GetUsedDays();
                int iNumberOfDays = 0;
                try
                {
                    // The service receives the number of days already used and returns the number
                    // of trial days to grant.
                    iNumberOfDays = ServiceWeb.GetTrialDaysForProduct(iUsedDays, sFeature);
                }
                catch (JaldeFen.NET.Client.NETClientController.NETClientLoginIncorrectlyFieldExcetion) //Exception for Login no incorrectly
                {
                    // An incorrect login ends the activation without the error message shown for
                    // other failures.
                    return;
                }

                // For example, 10 days used with 30 granted continues, while 0 days granted stops
                // here after the trial-ended message.
                if (!CanActivateTrial(w, iUsedDays, iNumberOfDays))
                {
                    return;
                }

                // The registry write comes before the flag is set, so if it throws, the trial
                // stays unmarked and the catch below reports the error.
                ServiceRegistryPELRIMEXPluginRevit.SetTrialDays(iNumberOfDays);

                MessageBox.Show(w, String.Format(Resources.msgTrialDays, iNumberOfDays),
                    Resources.msgTrialDaysTitle, MessageBoxButton.OK,
                                MessageBoxImage.Information);
                _bTrialActivated = true;
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(
                    String.Format("*** ERROR trying to get number of trials in days for the product {0}. See details below",
                                  PELRIMEXMainApplication.GetProductName()));
                ServiceLogger.LogError(ex);
                MessageBox.Show(w,
                                String.Format(Resources.msgErrorGettingTrialDays, ex.Message),
                                Resources.msgErrorGettingTrialDaysTitle, MessageBoxButton.OK,
                                MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Allows activation only when the service granted a positive count and the days used do
        /// not exceed it. With 30 granted, 30 days used passes, while 31 used, or 0 granted, shows
        /// the trial-ended message with the days used.
        /// </summary>
        private static bool CanActivateTrial(Window objOwner, int iUsedDays, int iNumberOfDays)
        {
            if (iNumberOfDays > 0 && iUsedDays <= iNumberOfDays)
            {
                return true;
            }

            MessageBox.Show(objOwner, String.Format(Resources.msgTrialEnded, iUsedDays),
                                                             Resources.msgTrialEndedTitle, MessageBoxButton.OK,
                                                             MessageBoxImage.Information);
            return false;

        }

        private static int GetUsedDays()
        {
            return PELRIMEXUpdateManager.GetUsedDays(PELRIMEXMainApplication.GetProductSeed());
        }

        /// <summary>
        /// Reads back the count stored by ActivateTrial; 0 when nothing valid is stored.
        /// </summary>
        internal static int GetTrialDays()
        {
            return ServiceRegistryPELRIMEXPluginRevit.GetTrialDays();
        }
    }

    /// <summary>
    /// Thrown by ActivatorResult when it is read before StartActivatorSetting.
    /// </summary>
    internal class PELRIMEXActivatorNotInitialized : Exception
    {
        public PELRIMEXActivatorNotInitialized()
        {
        }
    }
}
