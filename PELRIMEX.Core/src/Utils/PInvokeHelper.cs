using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace PELRIMEX.Core.Utils
{
    /// <summary>
    /// Windows calls the add-ins need.
    /// </summary>
    public static class PInvokeHelper
    {
        private const int CONST_I_LOCALE_NAME_MAX_LENGTH = 85;

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("kernel32.dll", EntryPoint = "GetUserDefaultLocaleName", CharSet = CharSet.Unicode)]
        private static extern int NativeGetUserDefaultLocaleName(StringBuilder sbLocaleName, int iLength);

        /// <summary>
        /// The locale the user chose in Windows (e.g. "de-DE"); where there is no Windows, the
        /// culture the process started with.
        /// </summary>
        public static string GetUserDefaultLocaleName()
        {
            try
            {
                StringBuilder sbLocaleName = new StringBuilder(CONST_I_LOCALE_NAME_MAX_LENGTH);
                return NativeGetUserDefaultLocaleName(sbLocaleName, sbLocaleName.Capacity) > 0 ? sbLocaleName.ToString() : null;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return CultureInfo.InstalledUICulture.Name;
            }
        }
    }
}
