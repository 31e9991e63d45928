using System;
using System.ComponentModel;
using System.Windows;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.Common.Interface
{
    /// <summary>
    /// Gives a window the place and size it had when it was last closed, and keeps extra values
    /// of the window (column widths and the like) beside them. Everything is kept in the user
    /// settings under the window's type name.
    /// </summary>
    public class DialogAutoPositioner
    {
        /// <summary>
        /// The values kept for one window.
        /// </summary>
        public class WindowPositionSettings
        {
            private readonly JaldeFenAppSettings _objSettings;
            private readonly string _sPrefix;

            internal WindowPositionSettings(JaldeFenAppSettings objSettings, string sWindowName)
            {
                _objSettings = objSettings;
                _sPrefix = sWindowName + "_";
            }

            public string GetProperty(string sName)
            {
                return _objSettings == null ? null : _objSettings.GetProperty(_sPrefix + sName);
            }

            public void SetProperty(string sName, object objValue)
            {
                if (_objSettings != null)
                    _objSettings.SetProperty(_sPrefix + sName, objValue);
            }

            private double GetDouble(string sName)
            {
                double dValue;
                return double.TryParse(GetProperty(sName), out dValue) ? dValue : 0;
            }

            public double Left { get { return GetDouble("Left"); } }
            public double Top { get { return GetDouble("Top"); } }

            /// <summary>
            /// 0 while the window was never saved.
            /// </summary>
            public double Width { get { return GetDouble("Width"); } }
            public double Height { get { return GetDouble("Height"); } }

            /// <summary>
            /// Stores the window's normal bounds and whether it is maximized, and writes the settings.
            /// </summary>
            public void SaveWindow(Window objWindow)
            {
                Rect objBounds = objWindow.WindowState == WindowState.Normal ? new Rect(objWindow.Left, objWindow.Top, objWindow.ActualWidth, objWindow.ActualHeight) : objWindow.RestoreBounds;
                if (objBounds.IsEmpty)
                    return;
                SetProperty("Left", objBounds.Left);
                SetProperty("Top", objBounds.Top);
                SetProperty("Width", objBounds.Width);
                SetProperty("Height", objBounds.Height);
                SetProperty("Maximized", objWindow.WindowState == WindowState.Maximized);
                if (_objSettings != null)
                    _objSettings.Save();
            }
        }

        private readonly Window _objWindow;
        private readonly Action<WindowPositionSettings> _evLoading;
        private readonly Action<WindowPositionSettings> _evSaving;

        public WindowPositionSettings CurrentPosition { get; private set; }

        private DialogAutoPositioner(Window objWindow, JaldeFenAppSettings objSettings, Action<WindowPositionSettings> evLoading, Action<WindowPositionSettings> evSaving)
        {
            _objWindow = objWindow;
            _evLoading = evLoading;
            _evSaving = evSaving;
            CurrentPosition = new WindowPositionSettings(objSettings, objWindow.GetType().Name);
            objWindow.SourceInitialized += Window_SourceInitialized;
            objWindow.Closing += Window_Closing;
        }

        /// <summary>
        /// Keeps the window's place in the user settings of ServiceMain.
        /// </summary>
        public static DialogAutoPositioner AttachPositionerToWindow(Window objWindow)
        {
            return AttachPositionerToWindow(objWindow, ServiceMain.UserSettings);
        }

        public static DialogAutoPositioner AttachPositionerToWindow(Window objWindow, JaldeFenAppSettings objSettings)
        {
            return AttachPositionerToWindow(objWindow, objSettings, null, null);
        }

        /// <summary>
        /// evLoading runs once the window's content exists, after the place is restored;
        /// evSaving runs while the window closes, before the place is saved.
        /// </summary>
        public static DialogAutoPositioner AttachPositionerToWindow(Window objWindow, JaldeFenAppSettings objSettings, Action<WindowPositionSettings> evLoading, Action<WindowPositionSettings> evSaving)
        {
            return new DialogAutoPositioner(objWindow, objSettings, evLoading, evSaving);
        }

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            Rect objSaved = new Rect(CurrentPosition.Left, CurrentPosition.Top, CurrentPosition.Width, CurrentPosition.Height);
            Rect objScreen = new Rect(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop, SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight);
            // A place saved on a screen that is gone is not restored.
            if (objSaved.Width > 0 && objSaved.Height > 0 && objScreen.IntersectsWith(objSaved))
            {
                _objWindow.WindowStartupLocation = WindowStartupLocation.Manual;
                _objWindow.Left = objSaved.Left;
                _objWindow.Top = objSaved.Top;
                if (_objWindow.ResizeMode != ResizeMode.NoResize)
                {
                    _objWindow.Width = objSaved.Width;
                    _objWindow.Height = objSaved.Height;
                }
                if (CurrentPosition.GetProperty("Maximized") == bool.TrueString)
                    _objWindow.WindowState = WindowState.Maximized;
            }
            if (_evLoading != null)
                _evLoading(CurrentPosition);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
                return;
            if (_evSaving != null)
                _evSaving(CurrentPosition);
            CurrentPosition.SaveWindow(_objWindow);
        }
    }
}
