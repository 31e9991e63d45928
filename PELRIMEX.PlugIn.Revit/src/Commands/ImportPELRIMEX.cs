/*
 * Starts an import from a PELRIMEX file by handing the Revit application to a new import/export
 * controller and returning its result unchanged. Any exception is logged with a header line and
 * the full error, shown in a warning dialog with its message, and reported to Revit as Failed.
 */
using System;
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
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// Manual mode leaves transaction handling to the controller's import.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ImportPELRIMEX : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // Import has no edition check, so free editions can use it.
            try
            {
                // The controller is created on each run and kept in a local, so this command holds
                // nothing between imports.
                var objImpProj = new PELRIMEXImportExportController();
                // Only the application is passed; the controller picks the file and target
                // document itself.
                return objImpProj.ImportFromPELRIMEXFile(revit.Application);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(
                    " *** CRITICAL ERROR: The IMPORT PELRIMEX command has encountered an unexpected error. See details below");
                ServiceLogger.LogError(ex);

                var sMessage =
                    $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
