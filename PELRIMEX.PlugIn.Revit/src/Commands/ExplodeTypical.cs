/*
 * Ungroups every group in the current selection. When nothing is preselected, the user drags a
 * rectangle to select elements, and Escape ends the command as Cancelled. Free editions stop at an
 * upgrade prompt before any selection happens. All ungroups run inside a single transaction that
 * is committed once, after the loop. Errors raised inside that block are shown in an error box and
 * end as Failed. Any other exception reaches the outer handler, which logs it and shows a generic
 * warning.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Interface.UI;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Properties;

using System;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// Manual mode is needed because the command starts its own transaction to ungroup.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class ExplodeTypical : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free editions see the upgrade prompt and the command always ends as Cancelled.
                if (PELRIMEXMainApplication.IsFree())
                {
                    // The callback given to the prompt passes the window handle and license text
                    // it receives on to trial activation.
                    bool ok = WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), 
                        "CMDEXPLODETYPICAL", (h, sLicense) =>
                        {
                            PELRIMEX.PlugIn.Revit.Utils.PELRIMEXActivatorSetting.ActivateTrial(h, sLicense);
                        });
                    return Result.Cancelled;
                }
                var app = revit.Application;
                var ui = app.ActiveUIDocument;
                var sel = ui.Selection;

                // Without a preselection the user picks by rectangle; Escape ends the command as
                // Cancelled.
                if (sel.Elements.Size == 0)
                {
                    try
                    {
                        // The picked elements are added to the live selection, so the check below
                        // treats them the same as a preselection.
                        var refs = sel.PickElementsByRectangle(Resources.Revit_ExplodeTypical_SelectProducts);
                        foreach (var el in refs)
                            sel.Elements.Add(el);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException oce)
                    {
                        return Result.Cancelled;
                    }
                }
                if (sel.Elements.Size > 0)
                {
                    try
                    {
                        // One transaction covers every ungroup, so all selected groups are
                        // exploded or none are.
                        var transaction = new Transaction(revit.Application.ActiveUIDocument.Document);
                        transaction.Start("Explode Typicals");
                        // Ungrouping keeps the members in the document and removes only the group
                        // that held them.
                        foreach (var element in sel.Elements)
                        {
                            // Non-group elements in the selection are ignored.
                            if (element is Group)
                            {
                                (element as Group).UngroupMembers();
                            }
                        }
                        transaction.Commit();

                        return Result.Succeeded;
                    }
                    catch (Exception e)
                    {
                        // Failures inside the transaction block are shown with the resource title
                        // and returned as Failed without being logged. Only exceptions raised
                        // outside this block reach the logging handler.
                        System.Windows.Forms.MessageBox.Show(e.Message,
                            Resources.Revit_ExplodeTypical_MessageBox_ErrorTitle,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                        return Result.Failed;
                    }
                }

                // Reached only when the selection is still empty after picking.
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                // The log gets a fixed header line first, then the exception details, before the
                // user sees the shorter message.
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The EXPLODE TYPICAL command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(ex);

                MessageBox.Show(string.Format("The current command has encountered an unexpected error. Please try again or contact the product support team at support@vendor.example if this error persists.\n\nDetails: {0}", ex.Message),
                                "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
