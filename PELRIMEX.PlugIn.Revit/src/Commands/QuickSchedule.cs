/*
 * Builds a quick schedule from the current selection. The shared controller turns the selection
 * into a project, and if that project has at least one product, the schedule dialog opens over the
 * Revit window with the project and its name. The dialog's result is not checked, so any run that
 * reaches it reports Succeeded; errors are logged, shown and reported as Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Interface.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.PlugIn.Revit.Classes;
using System;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// ReadOnly mode means neither the command nor its dialog can change the model through a
    /// transaction.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class QuickSchedule : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                
                // An empty or missing selection ends quietly as Cancelled, with no message.
                var objProject = PELRIMEXCommonController.GetUserSelection(revit);

                // The null test must stay first, because the || operator short-circuits and
                // Products is then never read on a null project.
                if (objProject == null || objProject.Products.Count == 0)
                {
                    return Result.Cancelled;
                }
                
                // The last argument is true only for professional or trial editions, which unlocks
                // the extra schedule features.
                WindowController.RunQuickSchedule(PELRIMEXRevitInterfaceController.RevitHandle, objProject, objProject.Name,
                    (PELRIMEXMainApplication.IsProfessional() || PELRIMEXMainApplication.IsTrial()));
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(
                    " *** CRITICAL ERROR: The QUICK SCHEDULE command has encountered an unexpected error. See details below");
                ServiceLogger.LogError(ex);

                var sMessage =
                    $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
