using System;
using System.Windows;
using System.Windows.Interop;
using IWin32Window = System.Windows.Forms.IWin32Window;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Hands a native window handle (the host's main window or a WPF window) to WinForms dialogs
    /// as their owner.
    /// </summary>
    public class WindowOwner : IWin32Window
    {
        private IntPtr _iHwnd;

        /// <summary>
        /// The host's main window, as ServiceMain knows it.
        /// </summary>
        public WindowOwner() : this(ServiceMain.MainWindowHandle)
        {
        }

        public WindowOwner(IntPtr iHwnd)
        {
            // A zero handle is not stored, so Handle then stays at its default of zero.
            if (IntPtr.Zero != iHwnd)
            {
                _iHwnd = iHwnd;
            }
        }

        public WindowOwner(Window objWindow) : this(new WindowInteropHelper(objWindow).Handle)
        {
        }

        public IntPtr Handle
        {
            get { return _iHwnd; }
        }
    }
}
