/*
 * Static entry points that open the add-in's WPF dialogs from host code. Each method builds a
 * window, sets its owner from a native handle where one is given, shows it, and turns the outcome
 * into a plain return value. Exceptions raised while doing so are caught and passed to
 * HandleUnexpectedError, which logs them and by default shows a topmost message box, so callers
 * receive a fallback value. The only shared state is a flag that ShowGroupRequest writes and
 * AnyButtonClickedOnWindowShowGroupRequest reads.
 */
using OblaDex.Core.Model;
using System;
using System.Windows.Forms;
using PELRIMEX.Common.Interface.Classes;
using PELRIMEX.Common.Interface.Services;

namespace OblaDex.Interface
{
    public static class WindowOblaDexController
    {
		private const string CONST_S_UNEXPECTED_ERROR = "WARNING: an unexpected error has occurred. The system was able to detect it but you may need to repeat your last action. If the problem continues, please contact the Northwind support team at support@northwind.example.\n\nMessage: {0}";
		/// <summary>
		/// Holds the result of the latest ShowGroupRequest; it is false before the first call and
		/// keeps its old value when a call throws before the window closes.
		/// </summary>
		private static bool _bAnyButtonClickedOnWindowShowGroupRequest = false;

		/// <summary>
		/// Describes the most recent group request window, so it should be read after
		/// ShowGroupRequest returns.
		/// </summary>
		public static bool AnyButtonClickedOnWindowShowGroupRequest()
		{
			return _bAnyButtonClickedOnWindowShowGroupRequest;
		}

		#region TICKS

		public static IUserPreferences RunPreferences(IntPtr iParentHwnd, IGroup[] arrGroups, IUserPreferences objPreferences)
        {
            IUserPreferences objUserPreferences = null;

            try
            {
                WindowPreferences frmPreferences = new WindowPreferences(arrGroups, objPreferences);
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(frmPreferences);
                wih.Owner = iParentHwnd;
                bool? bRetornoOk = frmPreferences.ShowDialog();

                // A null or false dialog result leaves the return value null.
                if (bRetornoOk.HasValue && bRetornoOk.Value == true)
                {
                    objUserPreferences = frmPreferences.Preferences;

                    // The new preferences are returned only when the group actually changes; for
                    // example, old GroupID 5 and new 5 give null, and new 7 gives the new
                    // preferences. With no previous preferences, any accepted result is returned.
                    if (objPreferences != null && objUserPreferences.GroupID == objPreferences.GroupID)
                    {
                        objUserPreferences = null;
                    }
                }

                return objUserPreferences;
            }
            catch (Exception exc)
            {
                HandleUnexpectedError("WindowOblaDexController.RunPreferences()", exc);

                // Returns whatever had been assigned before the failure, which is null unless the
                // dialog was accepted first.
                return objUserPreferences;
            }
        }

        public static void RunTicks(IntPtr iParentHwnd, IUserDataLoader objDataLoader, string sTicksUrl, string sMoreUrl, string sAvatarUrlFormat)
        {
            try
            {
                WindowTick frmTick = new WindowTick(objDataLoader, sTicksUrl, sMoreUrl, sAvatarUrlFormat);
                System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(frmTick);
                // The parent is a raw window handle rather than a WPF Window, so ownership goes
                // through WindowInteropHelper.
                wih.Owner = iParentHwnd;
                frmTick.ShowDialog();
            }
            catch (Exception exc)
            {
                HandleUnexpectedError("WindowOblaDexController.RunTicks()", exc);
            }
        }

		public static void RunWhatTicks(IntPtr iParentHwnd, string sTicksUrl)
		{
			try
			{
				WindowWhatTicks frmTick = new WindowWhatTicks(sTicksUrl);
				System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(frmTick);
				wih.Owner = iParentHwnd;
				frmTick.ShowDialog();
			}
			catch (Exception exc)
			{
				HandleUnexpectedError("WindowOblaDexController.RunWhatTicks()", exc);
			}
		}

        #endregion

        #region GROUP REGUEST

        public static bool ShowGroupRequest(IGroupRequest objGroupRequest)
        {
			try
			{
				WindowGroupRequest frmGrRequest = new WindowGroupRequest(objGroupRequest);
				// Unlike the other dialogs here, this one is shown without an owner.
				bool? bRetorno = frmGrRequest.ShowDialog();

				// Read after the dialog closes, so the flag reflects the finished interaction.
				_bAnyButtonClickedOnWindowShowGroupRequest = frmGrRequest.AnyButtonClicked();

				// Both null and false give false.
				if (bRetorno == true)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception exc)
			{
				HandleUnexpectedError("WindowOblaDexController.ShowGroupRequest()", exc);
				return false;
			}
        }

        #endregion

		#region NOTIFICATION

		public static void RunNotification(string sTitle, string sMessage, string sImageUrl, string sNavigateUrl, IWin32Window iMainWindowHandle)
		{
			try
			{
				WindowNotification frmNotification = new WindowNotification();
				System.Windows.Interop.WindowInteropHelper wih = new System.Windows.Interop.WindowInteropHelper(frmNotification);
				// A null iMainWindowHandle throws a NullReferenceException here, which the catch
				// below treats as "not InvalidOperationException" and so retries without an owner.
				wih.Owner = iMainWindowHandle.Handle;
				// The notification is only added, not shown with ShowDialog, so this call doesn't
				// wait for the user.
				frmNotification.AddNotification(new Notification() { Title = sTitle, ImageUrl = sImageUrl, Message = sMessage, NavigateUrl = sNavigateUrl });
			}
			catch (Exception exc)
			{
				// An InvalidOperationException is only logged. Any other error retries once with a
				// new window that has no owner, and a failed retry is also only logged, so this
				// method never shows a message box.
				if (exc is InvalidOperationException)
				{
					HandleUnexpectedError("WindowOblaDexController.RunNotification()", exc, false);
				}
				else
				{
					try
					{
						WindowNotification frmNotification = new WindowNotification();
						frmNotification.AddNotification(new Notification() { Title = sTitle, ImageUrl = sImageUrl, Message = sMessage, NavigateUrl = sNavigateUrl });
					}
					catch (Exception exc2)
					{
						HandleUnexpectedError("WindowOblaDexController.RunNotification()", exc2, false);
					}
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Method responsable for displaying an error message when there is an unexpected error.
		/// </summary>
		/// <param name="sMethodCaller">The name of the method that called HandleUnexpectedError (ClassName.MethodName)</param>
		private static void HandleUnexpectedError(string sMethodCaller, Exception excUnexpected, bool bSHowMessageBox = true)
		{
			// Caller name first, then the exception details, so each log entry pair names where
			// the error arose.
			ServiceLogger.LogMessage(string.Format("*** UNEXPECTED ERROR while calling the method {0}. See details below", sMethodCaller));
			ServiceLogger.LogError(excUnexpected);
			if (bSHowMessageBox)
			{
				TopMostMessageBox.Show(string.Format(CONST_S_UNEXPECTED_ERROR, excUnexpected.Message), "Unexpected Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
			}
		}

		#endregion
	}
}
