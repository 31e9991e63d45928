/*
 * Opens the sewage disposal window for non-free license tiers. The calculation service is first
 * given the active UI document. Its document-name getter is then attached to
 * BRAVAFENHydraulicPumpService's event for the lifetime of the window and detached when the window
 * returns. Unlike the rainwater command, no culture override wraps the window. Errors are logged,
 * shown in a message box, and returned as Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.MEP.Interface;
using PELRIMEX.MEP.Interface.Calculation.HydraulicPump;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.Utils;
using System;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class SewageDisposal : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free-tier users get the upgrade prompt, and nothing is attached or opened.
                if (PELRIMEXMainApplication.IsFree())
                {
                    PELRIMEX.Interface.UI.WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDSEWAGEDISPOSAL", PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                // The service is initialized first so that the document-name callback has a
                // document to report.
                CalculationRevitService.InitializeValues(revit.Application.ActiveUIDocument);
                // The delegate is held in a local so that the matching -= below removes this exact
                // instance.
                BRAVAFENHydraulicPumpService.CurrentDocName doc = new BRAVAFENHydraulicPumpService.CurrentDocName(CalculationRevitService.GetCurrentDocName);
                BRAVAFENHydraulicPumpService.OnCurrentDocName += doc;
                // The handler stays attached while this window runs; the window has to return
                // before the handler is detached.
                MEPDialogController.RunMEPSewageDisposalWindow(PELRIMEXRevitInterfaceController.RevitHandle);
                // Skipped if the window throws, because control then goes straight to the catch
                // block.
                BRAVAFENHydraulicPumpService.OnCurrentDocName -= doc;
               
                return Result.Cancelled;
            }
            catch (Exception error)
            {
                // Exceptions from initialization or the window end here, and the command returns
                // Failed.
                ServiceLogger.LogMessage(string.Format(" *** CRITICAL ERROR: The SEWAGE DISPOSAL command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(error);

                MessageBox.Show(String.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@vendor.example if this error persists.{0}{0}Details: {1}", "\n", error.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }      
    }
}
