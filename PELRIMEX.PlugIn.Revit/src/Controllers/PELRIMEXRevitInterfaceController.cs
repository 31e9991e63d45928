/*
 * Keeps one wrapper around the Revit process's main window handle and uses it to bring Revit to
 * the foreground or send Escape keys to it. The static constructor performs the first lookup, and
 * ActivateRevitWindow refreshes the handle before each use. RevitHandle and RevitWindow return
 * whatever handle was last captured, which may be zero. The class also chooses graphic search
 * filters and a display type depending on whether PELRIMEXMainApplication reports MEP.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using PELRIMEX.Core.Entities.Search;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Utils;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public static class PELRIMEXRevitInterfaceController
    {
        #region Constructor

        static PELRIMEXRevitInterfaceController()
        {
            // Setting null first makes RefreshRevitWindow take its lookup branch before any member
            // is used.
            _hWndRevit = null;

            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
        }

        #endregion Constructor

        #region Public Static Methods

        public static void RefreshRevitWindow()
        {
            // The handle is looked up until a non-zero handle has been captured; that handle is
            // then kept for the rest of the session.
            if (_hWndRevit == null || _hWndRevit.Handle == IntPtr.Zero)
            {
                // Find Revit window and sets it as a main parent
                System.Diagnostics.Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                IntPtr iMainRevitWindow = currentProcess.MainWindowHandle;
                _hWndRevit = new WindowOwner(iMainRevitWindow);
            }
        }

        public static void ActivateRevitWindow()
        {
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            // The foreground switch is what lets the keystrokes sent by callers reach Revit.
            PInvokeHelper.SetForegroundWindow(_hWndRevit.Handle);
        }

        /// <summary>
        /// Returns without waiting; the Escape keys are sent later from a thread-pool thread.
        /// </summary>
        public static void CancelCurrentCommand()
        {
            ActivateRevitWindow();
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(CloseCurrentCommand));
        }

        /// <summary>
        /// Sends Escape three times to Revit. Any exception from activation or SendKeys is
        /// swallowed, so none leaves the pool thread.
        /// </summary>
        public static void CloseCurrentCommand(object state)
        {
            try
            {
                ActivateRevitWindow();
                SendKeys.SendWait("{ESC}");
                SendKeys.SendWait("{ESC}");
                SendKeys.SendWait("{ESC}");
            }
            catch
            {

            }
        }

        /// <summary>
        /// Built on the first call and then cached. Non-MEP gives Typical followed by
        /// GraphicDWG2D3D, while MEP gives only Typical. IsMEP is not checked again afterwards,
        /// unlike GetDisplayGraphicType, which checks it on every call.
        /// </summary>
        public static ICollection<SearchGraphicFilter> GetGraphicPriorities()
        {
            if (_lstGraphicPriorities == null)
            {
                if (PELRIMEXMainApplication.IsMEP() == false)
                {
                    _lstGraphicPriorities = new SearchGraphicFilter[]{SearchGraphicFilter.Typical, SearchGraphicFilter.GraphicDWG2D3D};
                }
                else
                {
                    _lstGraphicPriorities = new SearchGraphicFilter[] { SearchGraphicFilter.Typical };
                }
            }

            return _lstGraphicPriorities;
        }

        public static DisplayGraphicType GetDisplayGraphicType()
        {
            if (PELRIMEXMainApplication.IsMEP() == false)
            {
                return DisplayGraphicType.GD_ALL;
            }
            else
            {
                return DisplayGraphicType.GD_MEP;
            }
        }

        #endregion Public Static Methods

        #region Static Properties

        public static IntPtr RevitHandle
        {
            // Not refreshed here, so this is IntPtr.Zero if no main window had been found yet.
            get { return _hWndRevit.Handle; }
        }

        public static IWin32Window RevitWindow
        {
            get { return _hWndRevit;  }
        }

        #endregion Static Properties

        #region Static Members

        /// <summary>
        /// Never null after the static constructor, since RefreshRevitWindow assigns a WindowOwner
        /// whenever the field is null.
        /// </summary>
        private static WindowOwner _hWndRevit;
        private static ICollection<SearchGraphicFilter> _lstGraphicPriorities;

        #endregion Static Members
    }


}
