/*
 * Exposes the current process's main window handle as an IWin32Window; the handle is captured
 * once, when GetActiveWindow creates the instance.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit
{
    class PELRIMEXPluginWin32Window : System.Windows.Forms.IWin32Window
    {
        public static IWin32Window GetActiveWindow()
        {
            return new PELRIMEXPluginWin32Window();
        }

        public IntPtr Handle
        {
            get { return _windowHandle; }
        }
        
        /// <summary>
        /// The handle stays IntPtr.Zero if the process has no main window.
        /// </summary>
        IntPtr _windowHandle = IntPtr.Zero;

        private PELRIMEXPluginWin32Window()
        {
            _windowHandle = Process.GetCurrentProcess().MainWindowHandle;
        }
    }
}
