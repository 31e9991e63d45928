/*
 * The static entry point for an add-in. Initialize stores the host's controller, starts it on the
 * product's own data folder and sets up the notification timer. After that, each host event is
 * passed to the controller through Run, which logs any exception instead of letting it reach the
 * host. IsClientPaused, UserIsInactive and GetActivityPeriodDuration read the controller directly,
 * outside Run. ActivitySavingAs and ActivitySaving share the pending Save As name, and the timer
 * thread and its STA threads share the controller with the host's calls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Media.Imaging;
using OblaDex.Core.Controller;
using OblaDex.Core.Model;
using OblaDex.Interface.Services;
using PELRIMEX.Common.Interface.Services;

namespace OblaDex.Core.Services
{
    /// <summary>
    /// The front end an add-in calls: it owns the data folder, the web-service key and the notification poll, and
    /// hands every call to the host's controller. Errors are logged, never thrown back into the host's events.
    /// </summary>
    public static class OblaDexService
    {
        /// <summary>
        /// Passed to the controller's Initialize together with the product's data folder.
        /// </summary>
        private const string CONST_S_SERVICE_KEY = "7D3F1A52-OBLADEX-2015-CLIENT";
        private const int CONST_I_NOTIFICATION_IMAGE_SIZE = 64;
        private const int CONST_I_TEXT_IMAGE_SIZE = 32;

        /// <summary>
        /// Set by Initialize; until then, the calls wrapped in Run only log their failure.
        /// </summary>
        private static IGlobalController _objController;
        private static System.Threading.Timer _objNotificationTimer;
        /// <summary>
        /// The start of the window asked for on the next check; it moves only after a check that
        /// got an answer.
        /// </summary>
        private static DateTime _dtLastNotificationCheck;

        /// <summary>
        /// The host reports Save As before it knows the new name, so the next save under a name the client does
        /// not hold is that Save As finishing.
        /// </summary>
        private static string _sSavingAsFileName;
        private static IActivityParameter _objSavingAsParameter;

        /// <summary>
        /// Where the sessions and the ticks are kept, one folder per product under it.
        /// </summary>
        public static string DataFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "jaldefen"), "OblaDex");

        /// <summary>
        /// Set by an installation from the Autodesk App Store; such installs are updated by the store.
        /// </summary>
        public static bool FromAutodeskAppStore = false;

        public static bool Initialized { get; set; }

        /// <summary>
        /// Can be called again: the old timer is disposed before a new one is made, so only one
        /// timer polls. If the controller's Initialize fails, the failure is logged and the timer
        /// is still set up.
        /// </summary>
        public static void Initialize(IWin32Window iMainWindowHandle, IGlobalController objController, string sProductName)
        {
            _objController = objController;
            _sSavingAsFileName = null;
            Run(() => objController.Initialize(Path.Combine(DataFolder, sProductName), CONST_S_SERVICE_KEY, iMainWindowHandle));

            // Notifications are checked every GetNotificationTime() minutes; 0 means never.
            _dtLastNotificationCheck = DateTime.Now;
            // For example, 30 starts the first check 30 minutes after Initialize and repeats it
            // every 30 minutes; 0 or less creates no timer.
            int iMinutes = ServiceRegistry.GetNotificationTime();
            if (_objNotificationTimer != null)
            {
                _objNotificationTimer.Dispose();
                _objNotificationTimer = null;
            }
            if (iMinutes > 0)
            {
                // The callback runs on a thread-pool thread, not on the host's UI thread.
                _objNotificationTimer = new System.Threading.Timer(CheckNotifications, null, TimeSpan.FromMinutes(iMinutes), TimeSpan.FromMinutes(iMinutes));
            }
        }

        public static void ClientOpened(string sClientName)
        {
            Run(() => _objController.SoftwareOpened(sClientName));
        }

        public static void ClientClosed(string sClientName)
        {
            Run(() => _objController.SoftwareClosed(sClientName));
        }

        public static void ActivityOpened(string sFileName, IActivityParameter objActivityParameter)
        {
            Run(() => _objController.ActivityOpened(sFileName, objActivityParameter));
        }

        public static void ActivitySaving(string sFileName)
        {
            Run(() =>
            {
                // For example, ActivitySavingAs("a", "b", p) leaves "b" pending. A later save of
                // "c", which the client does not hold, becomes ActivitySavingAs("b", "c", p),
                // while a save of a held name is an ordinary save. Either way the pending name is
                // cleared, so only the first save after a Save As is checked. If the controller
                // throws, Run logs it and the name stays pending.
                if (_sSavingAsFileName != null && !_objController.Client.ActivitiesSessions.ContainsKey(sFileName))
                {
                    _objController.ActivitySavingAs(_sSavingAsFileName, sFileName, _objSavingAsParameter);
                }
                else
                {
                    _objController.ActivitySaving(sFileName);
                }
                _sSavingAsFileName = null;
            });
        }

        public static void ActivitySavingAs(string sFileName, string sNewFileName, IActivityParameter objActivityParameter)
        {
            Run(() =>
            {
                _objController.ActivitySavingAs(sFileName, sNewFileName, objActivityParameter);
                // Recorded only after the controller has accepted the Save As.
                _sSavingAsFileName = sNewFileName;
                _objSavingAsParameter = objActivityParameter;
            });
        }

        public static void PausePeriod()
        {
            Run(() => _objController.PausePeriod());
        }

        public static void ResumePeriod()
        {
            Run(() => _objController.ResumePeriod());
        }

        public static bool IsClientPaused()
        {
            return _objController.Client.IsPaused;
        }

        public static bool UserIsInactive()
        {
            return _objController.UserIsAFK();
        }

        public static TimeSpan GetActivityPeriodDuration()
        {
            return _objController.Client.GetActivityPeriod();
        }

        public static void Report()
        {
            Run(() => _objController.ShowReport());
        }

        public static void ListFriends()
        {
            Run(() => _objController.ShowFriends());
        }

        public static void ShowLevel(IntPtr iHandle)
        {
            Run(() => _objController.ShowTicks(iHandle));
        }

        public static void Preferences(IntPtr iHandle)
        {
            Run(() => _objController.Preferences(iHandle));
        }

        public static bool IsFromAutodeskAppStore()
        {
            return FromAutodeskAppStore;
        }

        public static BitmapImage ConvertBitmapToBitmapImage(Bitmap objBitmap)
        {
            using (MemoryStream objStream = new MemoryStream())
            {
                objBitmap.Save(objStream, ImageFormat.Png);
                objStream.Position = 0;
                BitmapImage objImage = new BitmapImage();
                objImage.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream can be disposed
                // when this method returns.
                objImage.CacheOption = BitmapCacheOption.OnLoad;
                objImage.StreamSource = objStream;
                objImage.EndInit();
                return objImage;
            }
        }

        /// <summary>
        /// The text centred on a square button image, as large as fits.
        /// </summary>
        public static Image DrawText(string sText, Color clrText, Color clrBackground)
        {
            // The caller owns the returned bitmap and must dispose it.
            Bitmap objImage = new Bitmap(CONST_I_TEXT_IMAGE_SIZE, CONST_I_TEXT_IMAGE_SIZE);
            using (Graphics objGraphics = Graphics.FromImage(objImage))
            using (StringFormat objFormat = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                objGraphics.Clear(clrBackground);
                float fSize = 14f;
                Font objFont = new Font(FontFamily.GenericSansSerif, fSize, FontStyle.Bold, GraphicsUnit.Pixel);
                // The font shrinks one pixel at a time from 14 until the text width fits in 32
                // pixels or the size reaches 6. For example, text too wide at 14 and 13 but not at
                // 12 is drawn at 12. Only the width is measured, and text still too wide at 6 is
                // drawn anyway within the square.
                while (fSize > 6f && objGraphics.MeasureString(sText, objFont).Width > CONST_I_TEXT_IMAGE_SIZE)
                {
                    objFont.Dispose();
                    fSize--;
                    objFont = new Font(FontFamily.GenericSansSerif, fSize, FontStyle.Bold, GraphicsUnit.Pixel);
                }
                using (objFont)
                using (Brush objBrush = new SolidBrush(clrText))
                {
                    objGraphics.DrawString(sText, objFont, objBrush, new RectangleF(0, 0, CONST_I_TEXT_IMAGE_SIZE, CONST_I_TEXT_IMAGE_SIZE), objFormat);
                }
            }
            return objImage;
        }

        /// <summary>
        /// Shows what arrived since the last check, each on an STA thread of its own as WPF windows need.
        /// </summary>
        private static void CheckNotifications(object o)
        {
            Run(() =>
            {
                // Taken before the request, so a notification that arrives during the call falls
                // into the next window.
                DateTime dtCheck = DateTime.Now;
                INotification[] arrNotifications = _objController.GetNewNotifications(_dtLastNotificationCheck, CONST_I_NOTIFICATION_IMAGE_SIZE, CONST_I_NOTIFICATION_IMAGE_SIZE);
                // On null the window is not moved, and the same span is asked for again at the
                // next tick; an empty array does move it.
                if (arrNotifications == null) return;
                _dtLastNotificationCheck = dtCheck;

                foreach (INotification objNotification in arrNotifications)
                {
                    // Each thread wraps its work in Run because an exception left unhandled on its
                    // own thread would end the process.
                    Thread trdShow = new Thread(() => Run(() => _objController.ShowNotification(objNotification.Title, objNotification.Message, objNotification.ImageUrl, objNotification.NavigateUrl)));
                    // The apartment state must be set before Start.
                    trdShow.SetApartmentState(ApartmentState.STA);
                    trdShow.Start();
                }
            });
        }

        private static void Run(Action evAction)
        {
            try
            {
                evAction();
            }
            catch (Exception exc)
            {
                ServiceLogger.LogError(exc);
            }
        }
    }
}
