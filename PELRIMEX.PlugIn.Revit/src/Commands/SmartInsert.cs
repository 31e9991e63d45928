/*
 * Opens the content palette through the insert controller and returns its result to Revit. Any
 * error is logged with a header and the full exception, shown in a warning dialog, and reported as
 * Failed.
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
using System;
using PELRIMEX.PlugIn.Revit.Classes;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// Manual mode leaves transaction handling to whatever the palette does.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SmartInsert : IExternalCommand
    {
        /// <summary>
        /// Opens the content palette; the true flag is passed straight through to the controller.
        /// </summary>
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                return PELRIMEXInsertController.ShowContentPalete(revit.Application, true);
            }
            catch (Exception ex)
            {
                // The log header names the content palette rather than the class name, so look for
                // this command's errors in the log under that label.
                ServiceLogger.LogMessage(
                    " *** CRITICAL ERROR: The CONTENT PALETTE command has encountered an unexpected error. See details below");
                ServiceLogger.LogError(ex);

                var sMessage =
                    $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                // The command still returns Failed after the dialog closes, so Revit records the
                // run as failed.
                MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
