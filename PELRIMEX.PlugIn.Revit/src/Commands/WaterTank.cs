/*
 * Opens the cold water tank window for non-free license tiers. The calculation service is first
 * given the active UI document. Two of its methods are then attached to
 * BRAVAFENColdWaterTankService's events: one for disabling a position and one for the current
 * document name. Both stay attached while the window is open and are detached after it returns, in
 * the same order they were added. Errors are logged, shown in a message box, and returned as
 * Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.MEP.Interface;
using PELRIMEX.MEP.Interface.Calculation.ColdWaterTank;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.Utils;
using System;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class WaterTank : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free-tier users get the upgrade prompt, and neither handler is attached.
                if (PELRIMEXMainApplication.IsFree())
                {
                    PELRIMEX.Interface.UI.WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDWATERTANK", PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                // Both callbacks below rely on the service state set here, so this call must come
                // before the window opens.
                CalculationRevitService.InitializeValues(revit.Application.ActiveUIDocument);
                // The DisablePositon method name is used as it stands; the delegate is kept in a
                // local so the later -= removes the same instance.
                BRAVAFENColdWaterTankService.DisablePosition disable = new BRAVAFENColdWaterTankService.DisablePosition(CalculationRevitService.DisablePositon);
                BRAVAFENColdWaterTankService.CurrentDocName doc = new BRAVAFENColdWaterTankService.CurrentDocName(CalculationRevitService.GetCurrentDocName);
                BRAVAFENColdWaterTankService.OnDisablePosition += disable;
                BRAVAFENColdWaterTankService.OnCurrentDocName += doc;
                // Both handlers are attached before this call, so the window can raise either
                // event during its lifetime.
                MEPDialogController.RunMEPColdWaterTankWindow(PELRIMEXRevitInterfaceController.RevitHandle);
                // These two removals run only after a normal return from the window; an exception
                // skips them and goes to the catch.
                BRAVAFENColdWaterTankService.OnDisablePosition -= disable;
                BRAVAFENColdWaterTankService.OnCurrentDocName -= doc;

                // Cancelled is returned after a normal close, matching the other window-based MEP
                // commands.
                return Result.Cancelled;
            }
            catch (Exception error)
            {
                // Any exception from initialization, event wiring or the window is logged here,
                // and the command returns Failed.
                ServiceLogger.LogMessage(string.Format(" *** CRITICAL ERROR: The WATER TANK command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(error);

                MessageBox.Show(string.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@vendor.example if this error persists.{0}{0}Details: {1}", "\n", error.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }      
        }     
    }
}
