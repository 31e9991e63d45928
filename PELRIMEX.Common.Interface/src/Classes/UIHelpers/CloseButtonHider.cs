using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace PELRIMEX.Common.Interface.Classes.UIHelpers
{
    /// <summary>
    /// Hides and shows the system menu (and with it the close button) of a WPF window's title bar.
    /// </summary>
    public class CloseButtonHider
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private readonly Window _objWindow;
        private bool _bHidden;

        public CloseButtonHider(Window objWindow)
        {
            _objWindow = objWindow;
            // Before the native window exists the style is applied once it is created.
            _objWindow.SourceInitialized += (sender, e) => Apply();
        }

        public void Hide()
        {
            _bHidden = true;
            Apply();
        }

        public void Show()
        {
            _bHidden = false;
            Apply();
        }

        private void Apply()
        {
            IntPtr hWnd = new WindowInteropHelper(_objWindow).Handle;
            if (hWnd == IntPtr.Zero)
                return;
            int iStyle = GetWindowLong(hWnd, GWL_STYLE);
            SetWindowLong(hWnd, GWL_STYLE, _bHidden ? iStyle & ~WS_SYSMENU : iStyle | WS_SYSMENU);
        }
    }
}
