/*
 * Opens the floor space ratio window for non-free license tiers. Helper initialization, a static
 * Revit-mode flag on FSRService and the window run together inside a culture override. Errors are
 * logged, shown in a message box, and returned as Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.Localization;
using PELRIMEX.Interface.Services;
using PELRIMEX.Interface.UI;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Utils;
using System;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class FloorSpaceRatio : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free-tier users get the upgrade prompt, and the window never opens.
                if (PELRIMEXMainApplication.IsFree())
                {
                    PELRIMEX.Interface.UI.WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDFSR", PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                // All three steps run inside the override's callback, so the window works under
                // the culture the override applies for that call.
                BRAVAFENCultureOverride.Use(() =>
                {
                    CreationHelperUtils.InitializeValues(revit);
                    // The flag is set to true on every run and is not reset here, so it stays true
                    // after the window closes.
                    FSRService.IsRevitMode = true;
                    WindowController.RunFSR(PELRIMEXRevitInterfaceController.RevitHandle);
                });

                return Result.Succeeded;
            }
            catch (Exception error)
            {
                // Exceptions thrown inside the culture callback also reach this handler, which
                // returns Failed.
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The FSR command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(error);

                MessageBox.Show(String.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@vendor.example if this error persists.{0}{0}Details: {1}", "\n", error.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
