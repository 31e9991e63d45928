/*
 * Runs the cold and hot water calculation on the active Revit document for non-free license tiers.
 * The calculation service is first given the active UI document. The calculation then records its
 * findings in a validation object, and a report dialog opens only when it holds at least one
 * message. Errors are logged, shown in a message box, and returned as Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards;
using System;
using System.Windows.Forms;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.MEP.Interface;
using PELRIMEX.PlugIn.Revit.MEP.Calculation;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class ColdHotWater : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free-tier users get the upgrade prompt, and no calculation runs.
                if (PELRIMEXMainApplication.IsFree())
                {
                    PELRIMEX.Interface.UI.WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDCOLDHOTWATER", PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                // Must come before RunColdHotWater, which works against whatever document the
                // service was initialized with.
                CalculationRevitService.InitializeValues(revit.Application.ActiveUIDocument);
                var validationMEP = new IDSMEPValidation();

                IDSMEPStandardColdHotWater.RunColdHotWater(revit, validationMEP);

                // With zero messages, no dialog is shown, and the command still returns Succeeded.
                if (validationMEP.CountMessagesValidation() > 0)
                {
                    // The report is shown with the ColdWater report type even though this command
                    // covers both cold and hot water.
                    validationMEP.ShowMEPReportDialog(PELRIMEXRevitInterfaceController.RevitHandle, true, ReportType.ColdWater);
                }

                return Result.Succeeded;
            }
            catch (Exception error)
            {
                // Any exception from initialization, the calculation or the report lands here and
                // ends the command as Failed.
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The Cold/Hot Water command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(error);

                MessageBox.Show(String.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@vendor.example if this error persists.{0}{0}Details: {1}", "\n", error.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }

    }
}
