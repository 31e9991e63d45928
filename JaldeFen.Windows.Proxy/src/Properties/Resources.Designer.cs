namespace JaldeFen.Windows.Proxy.Properties {
    using System.Drawing;
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings from Resources.resx; the sidebar image is an embedded PNG.
    /// </summary>
    internal class Resources {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager {
            get {
                if (resourceMan == null) {
                    resourceMan = new ResourceManager("JaldeFen.Windows.Proxy.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static Bitmap imgWizardSidebar {
            get { return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("JaldeFen.Windows.Proxy.Properties.imgWizardSidebar.png")); }
        }

        internal static string ConnectionWizardScreen_btnFinish_CancelWizard {
            get { return ResourceManager.GetString("ConnectionWizardScreen_btnFinish_CancelWizard", resourceCulture); }
        }

        internal static string ConnectionWizardScreen_btnFinish_SaveSettings {
            get { return ResourceManager.GetString("ConnectionWizardScreen_btnFinish_SaveSettings", resourceCulture); }
        }

        internal static string ConnectionWizardScreen_ErrorSaving_Message {
            get { return ResourceManager.GetString("ConnectionWizardScreen_ErrorSaving_Message", resourceCulture); }
        }

        internal static string ConnectionWizardScreen_ErrorSaving_Title {
            get { return ResourceManager.GetString("ConnectionWizardScreen_ErrorSaving_Title", resourceCulture); }
        }

        internal static string ConnectionFailed_Title {
            get { return ResourceManager.GetString("ConnectionFailed_Title", resourceCulture); }
        }

        internal static string ConnectionFailed_DirectMessage {
            get { return ResourceManager.GetString("ConnectionFailed_DirectMessage", resourceCulture); }
        }

        internal static string ConnectionFailed_ProxyMessage {
            get { return ResourceManager.GetString("ConnectionFailed_ProxyMessage", resourceCulture); }
        }
    }
}
