using PELRIMEX.Common.Interface.Services;

namespace OblaDex.Interface.Services
{
    /// <summary>
    /// OblaDex settings kept beside the shared preferences: the last known tick count and the two
    /// intervals chosen in WindowPreferences, in minutes.
    /// </summary>
    public class ServiceRegistry : ServiceRegistryCommon
    {
        private const string CONST_S_NUMBER_TICKS = "OblaDexNumberTicks";
        private const string CONST_S_MINIMUM_IDLE_TIME = "OblaDexMinimumIdleTime";
        private const string CONST_S_NOTIFICATION_TIME = "OblaDexNotificationTime";

        public static int GetNumberTicks() { return GetRegPropertyInt(CONST_S_NUMBER_TICKS); }
        public static void SetNumberTicks(int iTicks) { SetRegProperty(CONST_S_NUMBER_TICKS, iTicks); }

        /// <summary>
        /// 5 minutes when never set.
        /// </summary>
        public static int GetMinimumIdleTime()
        {
            int iMinutes = GetRegPropertyInt(CONST_S_MINIMUM_IDLE_TIME);
            return iMinutes > 0 ? iMinutes : 5;
        }

        public static void SetMinimumIdleTime(int iMinutes) { SetRegProperty(CONST_S_MINIMUM_IDLE_TIME, iMinutes); }

        /// <summary>
        /// Every 4 hours when never set; a stored 0 means never.
        /// </summary>
        public static int GetNotificationTime()
        {
            return GetRegProperty(CONST_S_NOTIFICATION_TIME) == null ? 240 : GetRegPropertyInt(CONST_S_NOTIFICATION_TIME);
        }

        public static void SetNotificationTime(int iMinutes) { SetRegProperty(CONST_S_NOTIFICATION_TIME, iMinutes); }
    }
}
