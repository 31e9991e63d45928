using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Threading;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.Common.Interface.Services
{
    public delegate void VoidDelegate();

    /// <summary>
    /// Start of the shared services: the host names its product, culture and platform once; the
    /// UI dispatcher of that thread is the one later calls are marshalled to.
    /// </summary>
    public static partial class ServiceMain
    {
        private static Dispatcher _objDispatcher;

        public static string ProductNumber { get; private set; }
        public static string CultureName { get; private set; }
        public static string PlatformNumber { get; private set; }

        /// <summary>
        /// Key the product presents to the catalogue web services and the activation: its
        /// product number.
        /// </summary>
        public static string WebServiceKey { get { return ProductNumber; } }

        public static PELRIMEXUserSettings UserSettings { get; private set; }

        public static IntPtr MainWindowHandle
        {
            get { return Process.GetCurrentProcess().MainWindowHandle; }
        }

        public static void Initialize(string sProductNumber, string sCulture, string sPlatformNumber, DisplayGraphicType enumDisplayType, ICollection<SearchGraphicFilter> lstGraphicPriorities)
        {
            ProductNumber = sProductNumber;
            CultureName = sCulture;
            PlatformNumber = sPlatformNumber;
            Properties.Resources.Culture = new CultureInfo(sCulture);
            _objDispatcher = Dispatcher.CurrentDispatcher;
            UserSettings = new PELRIMEXUserSettings(JaldeFenAppSettings.GenerateUserSettingsPath(sProductNumber));
            InitializeCaches(enumDisplayType, lstGraphicPriorities);
        }

        /// <summary>
        /// Starts the catalogue cache and the start-page data (ServiceMain.Caches.cs).
        /// </summary>
        static partial void InitializeCaches(DisplayGraphicType enumDisplayType, ICollection<SearchGraphicFilter> lstGraphicPriorities);

        /// <summary>
        /// True on the UI thread, and before Initialize, when there is no UI thread to go to.
        /// </summary>
        public static bool CheckDispatcherAccess()
        {
            return _objDispatcher == null || _objDispatcher.CheckAccess();
        }

        /// <summary>
        /// Runs the delegate on the UI thread and waits for it.
        /// </summary>
        public static void Invoke(VoidDelegate objDelegate)
        {
            if (CheckDispatcherAccess())
                objDelegate();
            else
                _objDispatcher.Invoke(objDelegate);
        }
    }
}
