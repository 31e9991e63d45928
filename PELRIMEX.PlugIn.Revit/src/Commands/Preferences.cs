/*
 * Ribbon command that shows the preferences window with the insert-mode tab and tells the user to
 * restart when the main location changed. The location's number and path are captured before the
 * window opens and compared, ignoring case, after it closes. Cancelling the window, or ending with
 * no main location, returns Cancelled.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Interface.UI;
using System;
using PELRIMEX.PlugIn.Revit.UserControls;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.PlugIn.Revit.Classes;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// ReadOnly mode means this command cannot change the active document.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class Preferences : IExternalCommand
    {
        private const string CONST_S_MSG_APP_NEED_RESTART = "Due to changes in the main location you need to restart you application.";
        private const string CONST_S_MSG_APP_NEED_RESTART_TITLE = "Restart Application";

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                PELRIMEXRevitInterfaceController.RefreshRevitWindow();

                // A missing location becomes empty strings, so a location first set in this dialog
                // counts as a change.
                var sLocation = ServiceCache.MainLocation == null ? string.Empty : ServiceCache.MainLocation.Number;
                var sPath = ServiceCache.MainLocation == null ? string.Empty : ServiceCache.MainLocation.Path;
                IList<PreferenceTabForm> lstPreferences = new List<PreferenceTabForm>();
                lstPreferences.Add(new InsertModeTab(revit.Application));
                // A false result from the window ends the command as Cancelled, with no location
                // check.
                if (!WindowController.RunPreferences(PELRIMEXRevitInterfaceController.RevitHandle, lstPreferences))
                {
                    return Result.Cancelled;
                }

                if (ServiceCache.MainLocation == null)
                {
                    return Result.Cancelled;
                }

                // Either a different number or a different path triggers the message; LOC1 against
                // loc1 does not.
                if (!sLocation.Equals(ServiceCache.MainLocation.Number, System.StringComparison.InvariantCultureIgnoreCase) ||
                    !sPath.Equals(ServiceCache.MainLocation.Path, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    System.Windows.Forms.MessageBox.Show(CONST_S_MSG_APP_NEED_RESTART, CONST_S_MSG_APP_NEED_RESTART_TITLE,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                }

                // Succeeded is returned whether or not the restart notice was shown.
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(
                    " *** CRITICAL ERROR: The PREFERENCES command has encountered an unexpected error. See details below");
                ServiceLogger.LogError(ex);

                var sMessage =
                    $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return Result.Failed;
            }
        }
    }
}
