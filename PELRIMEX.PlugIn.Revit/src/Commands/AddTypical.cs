/*
 * Saves the user's current selection as a new typical and refuses free editions. Execute shows the
 * upgrade prompt to free editions; otherwise it hands DoAddTypical to the shared controller, which
 * calls it with the selected project and products. DoAddTypical repeats the edition check and
 * opens the add-typical dialog with the project; a true answer maps to Succeeded and anything else
 * to Failed. Unexpected errors are logged, shown to the user and reported as Failed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.UI;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Classes;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// Manual mode leaves transaction handling to the code this command calls.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class AddTypical : IExternalCommand
    {

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {

                if (PELRIMEXMainApplication.IsFree())
                {
                    // ActivateTrial is passed as the handler for the prompt's trial button.
                    WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle,
                        PELRIMEXMainApplication.GetProductSingleName(), sFeature: "CMDADDTYPICAL",
                        evOnTrialClick: PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                // The shared controller collects the selection and calls DoAddTypical with it.
                return PELRIMEXCommonController.Execute(revit, DoAddTypical);
            }
            catch (Exception ex)
            {
                // A header line and then the full exception go to the log, while the user sees
                // only the message text.
                ServiceLogger.LogMessage(
                    " *** CRITICAL ERROR: The ADD TYPICAL command has encountered an unexpected error. See details below");
                ServiceLogger.LogError(ex);

                var sMessage =
                    $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }

        /// <summary>
        /// The edition is checked again, so this callback refuses free editions even when called by
        /// another route.
        /// </summary>
        private Result DoAddTypical(PELRIMEXProject objProject, List<ModelFinishedProduct> lstProducts)
        {
            if (PELRIMEXMainApplication.IsFree())
            {
                WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle,
                    PELRIMEXMainApplication.GetProductSingleName(), sFeature: "CMDADDTYPICAL",
                    evOnTrialClick: PELRIMEXActivatorSetting.ActivateTrial);
                return Result.Cancelled;
            }
            
            // The dialog is owned by the Revit window handle and receives the whole selected
            // project.
            if (WindowController.AddNewTypical(PELRIMEXRevitInterfaceController.RevitHandle, objProject))
            {
                return Result.Succeeded;
            }

            // A cancelled or failed save both end as Failed.
            return Result.Failed;
        }
    }
}
