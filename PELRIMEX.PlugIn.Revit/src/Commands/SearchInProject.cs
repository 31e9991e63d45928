/*
 * Runs the project item finder. Free editions get only the upgrade prompt and a cancelled result.
 * Otherwise the controller handles the search with the command data and element set, and its
 * result is returned. Exceptions are logged, shown to the user, and reported to Revit as failure.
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
    public class SearchInProject : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                if (PELRIMEXMainApplication.IsFree())
                {
                    // The prompt's return value is ignored, and the callback only starts trial
                    // activation with the handle and license string it receives.
                    bool ok = WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(),
                        "CMDSEARCHINPROJECT", (h, sLicense) =>
                        {
                            PELRIMEX.PlugIn.Revit.Utils.PELRIMEXActivatorSetting.ActivateTrial(h, sLicense);
                        });
                    return Result.Cancelled;
                }
                // The controller's Result goes straight back to Revit, so cancelling or failing
                // inside the search shows up as the command's outcome.
                return PELRIMEXSearchProjectController.ManageSearchInProject(revit, elements);
            }
            catch (Exception ex)
            {
                // Logs the full exception but shows only its message, then returns Result.Failed
                // to Revit.
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The Project Item Finder command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(ex);

                MessageBox.Show(string.Format("The current command has encountered an unexpected error. Please try again or contact the product support team at support@vendor.example if this error persists.\n\nDetails: {0}", ex.Message),
                                "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
