/*
 * Runs the list comparison command. In the free edition it only offers an upgrade and cancels.
 * Otherwise it builds a project from the user's current selection and passes it to the comparison
 * window, with the Revit window handle as owner. Any exception is logged, shown to the user, and
 * reported to Revit as a failure.
 */
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.PlugIn.Revit.Controllers;
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using PELRIMEX.Interface.UI;
using System;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class BOMComparison : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // The upgrade prompt's return value does not change the outcome, since the command
                // cancels either way; the callback only starts trial activation with the handle
                // and license string it receives.
                if (PELRIMEXMainApplication.IsFree())
                {
                    bool ok = WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(),
                        "CMDBOMCOMPARE", (h, sLicense) =>
                        {
                            PELRIMEX.PlugIn.Revit.Utils.PELRIMEXActivatorSetting.ActivateTrial(h, sLicense);
                        });
                    return Result.Cancelled;
                }
                var objPELRIMEXProject = PELRIMEXCommonController.GetUserSelection(revit);

                // The comparison runs in its own window, and once it returns the command reports
                // success whatever the user did there.
                WindowController.RunListsComparison(PELRIMEXRevitInterfaceController.RevitHandle, objPELRIMEXProject);

                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                // Catching here gives Revit Result.Failed instead of an unhandled error; the
                // dialog shows only ex.Message, while the full exception goes to the log.
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The List Comparison command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(ex);

                MessageBox.Show(String.Format("The current command has encountered an unexpected error. Please try again or contact the product support team at support@vendor.example if this error persists.\n\nDetails: {0}", ex.Message),
                                "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
