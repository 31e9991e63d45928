/*
 * Ribbon command that imports a chosen typical project as a model group, tags the group's members
 * with the typical's name and number in extensible storage, and places the group in the view. All
 * steps run inside one transaction group. On success the group is assimilated, so the steps appear
 * as a single undo entry named after the typical; on any failure it is rolled back. Failures of
 * the import or placement are turned into exceptions so they reach that single rollback path.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.Interface.UI;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.PlugIn.Revit.Classes;
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class InsertTypical : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            if (PELRIMEXMainApplication.IsFree())
            {
                WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle,
                    PELRIMEXMainApplication.GetProductSingleName(), sFeature: "CMDINSERTTYPICAL",
                    evOnTrialClick: PELRIMEXActivatorSetting.ActivateTrial);
                return Result.Cancelled;
            }

            // A null project means the user closed the typicals window without choosing one.
            var objProject = WindowController.RunTypicals(PELRIMEXRevitInterfaceController.RevitHandle);

            if (objProject == null)
            {
                return Result.Cancelled;
            }

            PELRIMEXImportExportController objController = new PELRIMEXImportExportController();
            Group objGroup = null;
            Result enumResult = Result.Failed;

            using (TransactionGroup objTransGroup = new TransactionGroup(revit.Application.ActiveUIDocument.Document))
            {
                try
                {
                    objTransGroup.Start(string.Format("Inserting typical {0}", objProject.Name));
                    using (var objTransSub = new Transaction(revit.Application.ActiveUIDocument.Document))
                    {
                        // The import runs before the sub-transaction starts and returns the new
                        // group through objGroup.
                        enumResult = objController.DoImportProject(revit.Application, objProject, true, ref objGroup);

                        objTransSub.Start(string.Format("Step 1 - Insert Typical"));

                        #region Set Name

                        if (objGroup != null)
                        {
                            var objGroupType = objGroup.GroupType;
                            objGroupType.Name = objProject.Name;

                            var sName = String.Empty;

                            // The tag is the splitter, the name, the splitter again and the
                            // number; with splitter S, name Lobby and number 12 it reads S + Lobby
                            // + S + 12.
                            sName = PELRIMEXUtilities.GetGroupNameSplitter() + objProject.Name;
                            sName = sName + PELRIMEXUtilities.GetGroupNameSplitter() + objProject.Number;

                            // The rename is committed before the storage call and the
                            // sub-transaction is restarted afterwards, so the storage write
                            // happens while no transaction of this command is open.
                            objTransSub.Commit();

                            PELRIMEXExtensibleStorageController.SetExtensibleStorageByType(revit.Application.ActiveUIDocument.Document, objGroup.GetMemberIds(), sName, StorageFields.OFCD_TypicalName);

                            objTransSub.Start(string.Format("Step 1 - Set Extensible Storage"));
                        }
                        #endregion

                        #region If we had failures inserting the typical, then no need to go further... return as it is...
                        if (enumResult != Result.Succeeded || objGroup == null)
                        {
                            // Throwing instead of returning sends control to the catch, which
                            // rolls back the whole transaction group, including the rename
                            // committed above.
                            throw new Exception("The system was unable to create a group for the typical");
                        }
                        #endregion

                        #region Finaly insert the typical in the view...

                        enumResult = PELRIMEXInsertController.InsertGroup(revit.Application, objGroup);

                        if (enumResult != Result.Succeeded)
                        {
                            throw new Exception("The system was unable to insert the group into the project");
                        }

                        #endregion

                        objTransSub.Commit();
                    }

                    // Assimilate merges the committed sub-transactions into one undo entry
                    // carrying the group's name.
                    objTransGroup.Assimilate();

                    return enumResult;
                }
                catch (Exception ex)
                {
                    // If the sub-transaction is still open when an exception is thrown, leaving
                    // its using block disposes and rolls it back before this rollback undoes the
                    // rest.
                    objTransGroup.RollBack();

                    ServiceLogger.LogMessage(
                        " *** CRITICAL ERROR: The INSERT TYPICAL command has encountered an unexpected error. See details below");
                    ServiceLogger.LogError(ex);

                    var sMessage =
                        $"The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {ex.Message}";

                    MessageBox.Show(sMessage, "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return Result.Failed;
                }
            }
        }
    }
}
