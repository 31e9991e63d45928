/*
 * Ribbon command that asks the update service for the status of all components and reports the
 * outcome in a dialog; it changes no document data, matching its read-only transaction mode.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Interface.UI;
using PELRIMEX.Core.Entities;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Classes;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.ReadOnly)]
    public class CheckForUpdates : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // Only UpToDate, CheckFailed and Undefined produce a dialog; any other status returns
            // without one.
            var enumStatus = ServiceUpdater.CheckForAllUpdates();

            if (enumStatus == LiveUpdateStatus.UpToDate)
            {
                System.Windows.MessageBox.Show(Properties.Resources.msgUpToDate, Properties.Resources.msgUpToDateCaption,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            } else if(enumStatus == LiveUpdateStatus.CheckFailed || enumStatus == LiveUpdateStatus.Undefined)
            {
                System.Windows.MessageBox.Show(Properties.Resources.msgFailedToCheck, Properties.Resources.msgUpToDateCaption,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }

            // Succeeded is returned whatever the status, including a failed check.
            return Result.Succeeded;
        }
    }
}
