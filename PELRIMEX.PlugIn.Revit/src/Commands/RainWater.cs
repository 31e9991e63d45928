/*
 * Opens the rainwater calculation window for non-free license tiers. The calculation service is
 * first given the active UI document. Its document-name getter is then hooked onto
 * BRAVAFENRainwaterService's event, so the window can query the current document name while it is
 * open. The handler is removed after the window returns. The window runs under an MEP culture
 * override, and errors are logged, shown, and returned as Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.MEP.Interface;
using PELRIMEX.MEP.Interface.Calculation.Rainwater;
using PELRIMEX.MEP.Interface.Localization;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.Utils;
using System;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class RainWater : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free-tier users get the upgrade prompt, and no handler is attached.
                if (PELRIMEXMainApplication.IsFree())
                {
                    PELRIMEX.Interface.UI.WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDRAINWATER", PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                // Initialization comes first so that GetCurrentDocName has a document to report
                // once the event fires.
                CalculationRevitService.InitializeValues(revit.Application.ActiveUIDocument);
                // The same delegate instance is kept in a local so that the later -= removes
                // exactly the handler added here.
                BRAVAFENRainwaterService.CurrentDocName doc = new BRAVAFENRainwaterService.CurrentDocName(CalculationRevitService.GetCurrentDocName);
                BRAVAFENRainwaterService.OnCurrentDocName += doc;

                // The window call is wrapped in the culture override's callback, so it runs under
                // the culture the override applies for that call.
                OFCMEPCultureOverride.Use(() =>
                {
                    MEPDialogController.RunMEPRainWaterWindow(PELRIMEXRevitInterfaceController.RevitHandle);
                });

                // This runs only when the window returns normally; if the window throws, control
                // jumps to the catch and this line is skipped.
                BRAVAFENRainwaterService.OnCurrentDocName -= doc;

                // Cancelled is returned after a normal close, as the other window-based commands
                // do.
                return Result.Cancelled;
            }
            catch (Exception error)
            {
                ServiceLogger.LogMessage(string.Format(" *** CRITICAL ERROR: The RAIN WATER command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(error);

                MessageBox.Show(String.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@vendor.example if this error persists.{0}{0}Details: {1}", "\n", error.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
