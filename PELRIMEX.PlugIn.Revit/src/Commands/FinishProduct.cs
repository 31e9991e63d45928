/*
 * Ribbon command that opens finish management for the current Revit session. The edition check
 * runs first and cancels with an upgrade prompt for free users. Licensed users get
 * PELRIMEXFinishesController.ManageFinishes, whose result, message and element set pass straight
 * through to Revit. Unexpected exceptions are logged and shown, and the command returns Failed.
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
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class FinishProduct : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            // This check sits outside the try, so an exception while showing the upgrade prompt is
            // not caught by this command.
            if (PELRIMEXMainApplication.IsFree())
            {
                WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle,
                    PELRIMEXMainApplication.GetProductSingleName(), sFeature: "CMDFINISHES",
                    evOnTrialClick: PELRIMEXActivatorSetting.ActivateTrial);
                return Result.Cancelled;
            }

            try
            {
                // message is passed by reference, so text the controller writes there reaches
                // Revit when the result is Failed.
                return PELRIMEXFinishesController.ManageFinishes(revit, ref message, elements);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(
                    " *** CRITICAL ERROR: The FINISH command has encountered an unexpected error. See details below");
                ServiceLogger.LogError(ex);

                var sMessage =
                    $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
