namespace OblaDex.Interface.Properties
{
    /// <summary>
    /// Strings of Resources.resx.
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
                    resourceMan = new global::System.Resources.ResourceManager("OblaDex.Interface.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        public static string LoadingData { get { return ResourceManager.GetString("LoadingData", Culture); } }
        public static string NoDataLoaded { get { return ResourceManager.GetString("NoDataLoaded", Culture); } }
        public static string invite_email_sent_successfully { get { return ResourceManager.GetString("invite_email_sent_successfully", Culture); } }
        public static string invite_email_sent_failed { get { return ResourceManager.GetString("invite_email_sent_failed", Culture); } }
        public static string no_user_found { get { return ResourceManager.GetString("no_user_found", Culture); } }
        public static string friends_face_invitation { get { return ResourceManager.GetString("friends_face_invitation", Culture); } }
        public static string no_friends_face_invitation { get { return ResourceManager.GetString("no_friends_face_invitation", Culture); } }
        public static string was { get { return ResourceManager.GetString("was", Culture); } }
        public static string were { get { return ResourceManager.GetString("were", Culture); } }
        public static string every_30_minutes { get { return ResourceManager.GetString("every_30_minutes", Culture); } }
        public static string every_1_hour { get { return ResourceManager.GetString("every_1_hour", Culture); } }
        public static string every_2_hours { get { return ResourceManager.GetString("every_2_hours", Culture); } }
        public static string every_4_hours { get { return ResourceManager.GetString("every_4_hours", Culture); } }
        public static string never { get { return ResourceManager.GetString("never", Culture); } }
        public static string time_1_minute { get { return ResourceManager.GetString("time_1_minute", Culture); } }
        public static string time_3_minute { get { return ResourceManager.GetString("time_3_minute", Culture); } }
        public static string time_5_minute { get { return ResourceManager.GetString("time_5_minute", Culture); } }
        public static string time_10_minute { get { return ResourceManager.GetString("time_10_minute", Culture); } }
        public static string time_15_minute { get { return ResourceManager.GetString("time_15_minute", Culture); } }
    }
}
