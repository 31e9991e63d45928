/*
 * Returns the current corporate source's global settings, or a fixed set with no restrictions when
 * there is no source or it returns null, so callers never receive null.
 */
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Services;

namespace PELRIMEX.Common.Interface.Services
{
    /// <summary>
    /// The corporate policy of this installation: core's global settings when a corporate source
    /// was set up (CorporateWideServices.Initialize), else no restriction.
    /// </summary>
    public static class ServiceCorporate
    {
        /// <summary>
        /// One instance serves every fallback because it holds no state.
        /// </summary>
        private static readonly IGlobalSettings _objNoRestrictions = new UnrestrictedSettings();

        public static IGlobalSettings LoadGlobalSettings()
        {
            IGlobalSettings objSettings = CorporateWideServices.Current == null ? null : CorporateWideServices.Current.LoadGlobalSettings();
            return objSettings ?? _objNoRestrictions;
        }

        /// <summary>
        /// Grants every update, install and preference permission, asks for no library backup, and
        /// gives null proxy and dialog preferences.
        /// </summary>
        private class UnrestrictedSettings : IGlobalSettings
        {
            public IProxySetting Proxy { get { return null; } }
            public IDialogPreferences DialogPreferences { get { return null; } }
            public bool HasPermissionUpdateApp { get { return true; } }
            public bool HasPermissionUpdateLibrary { get { return true; } }
            public bool HasPermissionInstallLibrary { get { return true; } }
            public bool HasPermissionChangePreferences { get { return true; } }
            public bool ShouldBackupLibrary { get { return false; } }
        }
    }
}
