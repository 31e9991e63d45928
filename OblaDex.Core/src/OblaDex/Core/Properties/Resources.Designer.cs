namespace OblaDex.Core.Properties
{
    /// <summary>
    /// Strings and images of Resources.resx.
    /// </summary>
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("OblaDex.Core.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string msgUpToDate { get { return ResourceManager.GetString("msgUpToDate", Culture); } }
        public static string msgUpToDateCaption { get { return ResourceManager.GetString("msgUpToDateCaption", Culture); } }
        public static string msgFailedToCheck { get { return ResourceManager.GetString("msgFailedToCheck", Culture); } }
        public static string panelCurrent { get { return ResourceManager.GetString("panelCurrent", Culture); } }
        public static string panelMain { get { return ResourceManager.GetString("panelMain", Culture); } }
        public static string panelOnline { get { return ResourceManager.GetString("panelOnline", Culture); } }
        public static string panelSettings { get { return ResourceManager.GetString("panelSettings", Culture); } }
        public static string btnTimerTooltip { get { return ResourceManager.GetString("btnTimerTooltip", Culture); } }
        public static string btnPlayText { get { return ResourceManager.GetString("btnPlayText", Culture); } }
        public static string btnPlayTooltip { get { return ResourceManager.GetString("btnPlayTooltip", Culture); } }
        public static string btnStopText { get { return ResourceManager.GetString("btnStopText", Culture); } }
        public static string btnStopTooltip { get { return ResourceManager.GetString("btnStopTooltip", Culture); } }
        public static string btnProfileTooltip { get { return ResourceManager.GetString("btnProfileTooltip", Culture); } }
        public static string btnFriendsTooltip { get { return ResourceManager.GetString("btnFriendsTooltip", Culture); } }
        public static string btnPreferencesText { get { return ResourceManager.GetString("btnPreferencesText", Culture); } }
        public static string btnPreferencesTooltip { get { return ResourceManager.GetString("btnPreferencesTooltip", Culture); } }
        public static string btnAboutText { get { return ResourceManager.GetString("btnAboutText", Culture); } }
        public static string btnAboutTooltip { get { return ResourceManager.GetString("btnAboutTooltip", Culture); } }
        public static string btnUpdateText { get { return ResourceManager.GetString("btnUpdateText", Culture); } }
        public static string btnUpdateToolTip { get { return ResourceManager.GetString("btnUpdateToolTip", Culture); } }
        public static global::System.Drawing.Bitmap About { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("About", Culture); } }
        public static global::System.Drawing.Bitmap AboutIcon { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("AboutIcon", Culture); } }
        public static global::System.Drawing.Bitmap logo_blue_32x32 { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("logo_blue_32x32", Culture); } }
        public static global::System.Drawing.Bitmap Play { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Play", Culture); } }
        public static global::System.Drawing.Bitmap Pause { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Pause", Culture); } }
        public static global::System.Drawing.Bitmap profile_32x32 { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("profile_32x32", Culture); } }
        public static global::System.Drawing.Bitmap friends_32x32 { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("friends_32x32", Culture); } }
        public static global::System.Drawing.Bitmap Preferences { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("Preferences", Culture); } }
        public static global::System.Drawing.Bitmap CheckForUpdates { get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("CheckForUpdates", Culture); } }
    }
}
