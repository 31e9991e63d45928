using System;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface.DataSources.Listeners
{
    /// <summary>
    /// Tells the start page whether the user wants online content and when that choice changes.
    /// </summary>
    public static class PreferencesListener
    {
        public static event Action DataSourcePreferenceChanged;

        public static bool OnlineDataSourceStreategyRequired
        {
            get { return ServiceRegistryCommon.GetOnlineContentPalleteDataSource(); }
        }

        public static void RaiseDataSourcePreferenceChanged()
        {
            Action evChanged = DataSourcePreferenceChanged;
            if (evChanged != null)
                evChanged();
        }
    }
}
