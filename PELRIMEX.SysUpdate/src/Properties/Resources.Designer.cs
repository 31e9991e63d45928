namespace PELRIMEX.SysUpdate.Properties {
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings from Resources.resx.
    /// </summary>
    internal class Resources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("PELRIMEX.SysUpdate.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CONST_S_MSG_ALREADY_ASSOCIATED_SERIAL_NUMBER {
            get { return ResourceManager.GetString("CONST_S_MSG_ALREADY_ASSOCIATED_SERIAL_NUMBER", resourceCulture); }
        }

        internal static string CONST_S_MSG_DEACTIVATED {
            get { return ResourceManager.GetString("CONST_S_MSG_DEACTIVATED", resourceCulture); }
        }

        internal static string CONST_S_MSG_INVALID_DATA {
            get { return ResourceManager.GetString("CONST_S_MSG_INVALID_DATA", resourceCulture); }
        }

        internal static string CONST_S_MSG_PLATFORM_DONT_MATCH {
            get { return ResourceManager.GetString("CONST_S_MSG_PLATFORM_DONT_MATCH", resourceCulture); }
        }

        internal static string CONST_S_MSG_PRODUCT_NOT_PAID {
            get { return ResourceManager.GetString("CONST_S_MSG_PRODUCT_NOT_PAID", resourceCulture); }
        }

        internal static string CONST_S_MSG_PURCHASE_DONT_EXIST {
            get { return ResourceManager.GetString("CONST_S_MSG_PURCHASE_DONT_EXIST", resourceCulture); }
        }

        internal static string CONST_S_MSG_PRODUCT_SEED_DONT_EXIST {
            get { return ResourceManager.GetString("CONST_S_MSG_PRODUCT_SEED_DONT_EXIST", resourceCulture); }
        }

        internal static string CONST_S_MSG_UNKNOWN_ERROR {
            get { return ResourceManager.GetString("CONST_S_MSG_UNKNOWN_ERROR", resourceCulture); }
        }

        internal static string CONST_S_MSG_UNKNOWN_SERIAL_NUMBER {
            get { return ResourceManager.GetString("CONST_S_MSG_UNKNOWN_SERIAL_NUMBER", resourceCulture); }
        }

        internal static string msgActivateErrorNumber {
            get { return ResourceManager.GetString("msgActivateErrorNumber", resourceCulture); }
        }

        internal static string msgCancelActivation2 {
            get { return ResourceManager.GetString("msgCancelActivation2", resourceCulture); }
        }

        internal static string msgCancelActivation3 {
            get { return ResourceManager.GetString("msgCancelActivation3", resourceCulture); }
        }

        internal static string msgErrorTitle {
            get { return ResourceManager.GetString("msgErrorTitle", resourceCulture); }
        }
    }
}
