/*
 * Provides process-wide access to corporate global settings through a singleton set up once by
 * Initialize. Settings are read from the DAO on first request and then cached statically.
 */
using PELRIMEX.Core.DAO;
using PELRIMEX.Core.Entities;

namespace PELRIMEX.Core.Services
{
    public class CorporateWideServices
    {
        private static CorporateWideServices _objCorporateServices = null;
        private static IGlobalSettings _objCachedGlobalSettings = null;
        
        private static ICorporateGlobalSettingsDAO _objGlobalSettingsDAO;

        /// <summary>
        /// Only the first call has any effect; later calls, even with a different DAO, are ignored.
        /// Current stays null until this runs.
        /// </summary>
        public static void Initialize(ICorporateGlobalSettingsDAO objCorporateGlobalSettingsDAO)
        {
            if (_objCorporateServices == null)
            {
                _objCorporateServices = new CorporateWideServices(objCorporateGlobalSettingsDAO);
            }
        }

        private CorporateWideServices(ICorporateGlobalSettingsDAO objCorporateGlobalSettingsDAO)
        {
            _objGlobalSettingsDAO = objCorporateGlobalSettingsDAO;
        }

        public static CorporateWideServices Current
        {
            get
            {
                return _objCorporateServices;
            }
        }

        public IGlobalSettings LoadGlobalSettings()
        {
            // If the DAO returns null, nothing is cached and the next call queries it again.
            if (_objCachedGlobalSettings == null)
            {
                _objCachedGlobalSettings = _objGlobalSettingsDAO.LoadGlobalSettings();
            }

            return _objCachedGlobalSettings;
        }
    }
}
