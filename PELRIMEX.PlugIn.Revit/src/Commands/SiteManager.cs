/*
 * Opens the site manager window, except in free editions, which get only the upgrade prompt.
 * Helper setup for the Revit command data and the window call run together in one lambda handed to
 * BRAVAFENCultureOverride.Use. Any exception is logged, shown to the user and turned into Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.Localization;
using PELRIMEX.Interface.UI;
using PELRIMEX.MEP.Interface;
using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation;
using PELRIMEX.PlugIn.Revit.Utils;
using System;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// Opens the site manager under the culture override; returns Succeeded once the dialog closes.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SiteManager : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                
                // This check comes before the culture override, so the upgrade prompt runs under
                // the host's own culture.
                if (PELRIMEXMainApplication.IsFree())
                {
                    PELRIMEX.Interface.UI.WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDSITE", PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                BRAVAFENCultureOverride.Use(() =>
                {
                    // Runs inside the override so the helper is set up under the same culture the
                    // dialog uses.
                    CreationHelperUtils.InitializeValues(revit);
                    // The window receives the same Revit main window handle that the upgrade
                    // prompt and the error paths use.
                    WindowController.RunSiteManager(PELRIMEXRevitInterfaceController.RevitHandle);
                });
                
                // Succeeded is returned however the window was closed, because no result from it
                // is checked.
                return Result.Succeeded;
            }
            catch (Exception error)
            {
                // The header line goes to the log before the exception details.
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The site manager command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(error);

                MessageBox.Show(String.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@vendor.example if this error persists.{0}{0}Details: {1}", "\n", error.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // Failed signals the error to Revit after the message box has been dismissed.
                return Result.Failed;
            }
        }
    }
}
