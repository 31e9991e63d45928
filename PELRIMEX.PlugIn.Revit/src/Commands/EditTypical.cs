/*
 * Edits typicals that are stored as Revit groups, in two passes. The first pass reads each
 * selected group. It exports the group's products, takes the typical name from a member's
 * extensible storage or else from the group name, and splits that name into 2 or 4 parts. From
 * these it builds a LibraryTypicalMainInfo keyed by the group's element id. The edit dialog then
 * works on these entries. If the user confirms, the second pass deletes each known group, imports
 * the edited project at the old main member's point, and writes the typical name onto the new
 * members, all within one transaction group.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Interface.UI;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Properties;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    public class EditTypical : IExternalCommand
    {
        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free editions get only the upgrade prompt and a cancelled result; nothing in the
                // document is read or changed.
                if (PELRIMEXMainApplication.IsFree())
                {
                    bool ok = WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle,
                        PELRIMEXMainApplication.GetProductSingleName(), "CMDEDITTYPICAL", (h, sLicense) =>
                        {
                            PELRIMEX.PlugIn.Revit.Utils.PELRIMEXActivatorSetting.ActivateTrial(h, sLicense);
                        });
                    return Result.Cancelled;
                }
                var app = revit.Application;
                var ui = app.ActiveUIDocument;
                var sel = ui.Selection;
                var doc = ui.Document;

                // Keys are the group's element id as a decimal string. Only groups whose name
                // splits into exactly 2 or 4 parts get an entry, and the second pass skips any
                // group that has none.
                var dicTypicals = new Dictionary<string, LibraryTypicalMainInfo>();

                var lstProducts = new List<ModelFinishedProduct>();
                // Filled by LoadExistingProductList for each selected element and then passed to
                // ExportToProject, so each group's export depends on what was loaded for that
                // element.
                var objElementSet = new ElementSet();

                // Stays Succeeded unless an import fails, so it is also the result when no group
                // is edited or the dialog is not confirmed.
                var result = Result.Succeeded;
                var typicalName = string.Empty;
                // Each group's typical name, by the same key as dicTypicals.
                var dicTypicalNames = new Dictionary<string, string>();
                var sNewGroupName = new List<string>();
                // With nothing preselected, the user drags a rectangle, and the picked elements
                // are added to the selection so both passes walk the same set.
                if (sel.Elements.Size == 0)
                {
                    try
                    {
                        var refs = sel.PickElementsByRectangle(Resources.Revit_ExplodeTypical_SelectProducts);
                        foreach (var el in refs)
                            sel.Elements.Add(el);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException oce)
                    {
                        // Pressing Escape during the pick raises OperationCanceledException, which
                        // ends the command as cancelled before anything is read.
                        return Result.Cancelled;
                    }
                }
                if (sel.Elements.Size > 0)
                {
                    foreach (Element element in sel.Elements)
                    {
                        sNewGroupName.Clear();
                        // Cleared for every element so the export below sees only what was loaded
                        // for this one.
                        objElementSet.Clear();
                        PELRIMEXFinishesController.LoadExistingProductList(revit.Application.ActiveUIDocument.Document, element, lstProducts, objElementSet);
                        var group = element as Autodesk.Revit.DB.Group;

                        if (group != null)
                        {
                            // The pattern matches each run of characters that follows the
                            // splitter, up to the next occurrence of the splitter's first
                            // character. If the splitter were "_", the name "X_A_B" would yield
                            // "A" and "B" (2 parts), because the text before the first splitter is
                            // never matched.
                            Regex regGroupName = new Regex("(?<=" + PELRIMEXUtilities.GetGroupNameSplitter() + ")[^" + PELRIMEXUtilities.GetGroupNameSplitter()[0] + "]+");

                            MatchCollection matGroupName = null;
                            Element tempElement = null;
                            // The stored typical name is read from the first FamilyInstance member
                            // only; members of other kinds are passed over.
                            foreach (ElementId mid in group.GetMemberIds())
                            {
                                var el = revit.Application.ActiveUIDocument.Document.GetElement(mid);
                                if (el is FamilyInstance)
                                {
                                    tempElement = el;
                                    break;
                                }
                            }

                            // Reset before each read so that a group without a stored name does
                            // not inherit the previous group's name.
                            typicalName = string.Empty;
                            PELRIMEXExtensibleStorageController.GetField(tempElement, StorageFields.OFCD_TypicalName, ref typicalName);
                            
                            // The stored typical name takes priority, and the group's own name is
                            // split only when nothing is stored.
                            if (String.IsNullOrEmpty(typicalName))
                            {
                                matGroupName = regGroupName.Matches(group.Name);
                            }
                            else
                            {
                                matGroupName = regGroupName.Matches(typicalName);
                            }

                            foreach (Match m in matGroupName)
                            {
                                if (m.Success)
                                    sNewGroupName.Add(m.Value);
                            }

                            var objPELRIMEXProject = new LibraryTypicalMainInfo();
                            // The exported project is what the dialog edits and what the second
                            // pass imports again in place of the group.
                            objPELRIMEXProject.Project = new PELRIMEXImportExportController().ExportToProject(revit, objElementSet);
                            string key = group.Id.IntegerValue.ToString();

                            // With two parts, the second part names a local typical, and that
                            // typical's project supplies the author, library and main part numbers
                            // and the main handle.
                            if (sNewGroupName.Count == 2)
                            {
                                var typeName = PELRIMEX.Common.Interface.Services.ServiceTypical.GetLocalTypical(sNewGroupName[1]);
                                var project = PELRIMEX.Common.Interface.Services.ServiceTypical.GetProject(typeName);

                                objPELRIMEXProject.Project.Name = sNewGroupName[0];
                                objPELRIMEXProject.Project.Number = sNewGroupName[1];
                                objPELRIMEXProject.AuthorNumber = project.MainPartNumberAuthor;
                                objPELRIMEXProject.LibraryNumber = project.MainPartNumberLibrary;
                                objPELRIMEXProject.Project.MainPartNumber = project.MainPartNumber;
                                objPELRIMEXProject.Project.MainPartNumberHandle = project.Number;
                            }
                            else if (sNewGroupName.Count == 4)
                            {
                                // With four parts, all four values come from the name itself, and
                                // the first exported product is taken as the main part.
                                objPELRIMEXProject.Project.Name = sNewGroupName[0];
                                objPELRIMEXProject.Project.Number = sNewGroupName[1];
                                objPELRIMEXProject.AuthorNumber = sNewGroupName[2];
                                objPELRIMEXProject.LibraryNumber = sNewGroupName[3];
                                objPELRIMEXProject.Project.MainPartNumberHandle = objPELRIMEXProject.Project.Products.First().Handle;
                            }
                            else
                            {
                                // Any other part count leaves the group out of both dictionaries,
                                // so the second pass skips it.
                                continue;
                            }
                            dicTypicals.Add(key, objPELRIMEXProject);
                            // Stored under the same key so that the second pass can write back the
                            // name exactly as it was read.
                            dicTypicalNames.Add(key, typicalName);
                        }
                    }

                    // The dictionary is passed by ref so the dialog's edits come back in it; if
                    // the user does not confirm, the document is left unchanged.
                    bool ok = WindowController.NewEditTypical(PELRIMEXRevitInterfaceController.RevitHandle, ref dicTypicals);

                    if (ok)
                    {
                        // The transaction group collects the delete, import and naming
                        // transactions so that all groups are handled together and can be rolled
                        // back together.
                        var trGroup = new TransactionGroup(revit.Application.ActiveUIDocument.Document);

                        try
                        {
                            trGroup.Start("Edit Typicals");
                            foreach (Element e in sel.Elements)
                            {
                                var group = e as Autodesk.Revit.DB.Group;
                                if (group != null)
                                {
                                    Element mainElement = null;
                                    // The member flagged IsMain in extensible storage sets the
                                    // insertion point of the replacement.
                                    foreach (ElementId mid in group.GetMemberIds())
                                    {
                                        var el = revit.Application.ActiveUIDocument.Document.GetElement(mid);
                                        if (el is FamilyInstance)
                                        {
                                            var isMain = false;
                                            PELRIMEXExtensibleStorageController.GetField(el, StorageFields.OFCD_IsMain, ref isMain);
                                            if (isMain)
                                            {
                                                mainElement = el;
                                                break;
                                            }
                                        }
                                    }
                                    // If no member is flagged, the first member id is used
                                    // instead, so any non-empty group still gets a point.
                                    if (mainElement == null && group.GetMemberIds().Count > 0)
                                    {
                                        mainElement = revit.Application.ActiveUIDocument.Document.GetElement(group.GetMemberIds().ElementAt(0));
                                    }

                                    if (mainElement != null)
                                    {
                                        var lp = mainElement.Location as LocationPoint;

                                        // The point is copied before the group is deleted, because
                                        // the member element goes away with it.
                                        var pickedPoint = new XYZ(lp.Point.X, lp.Point.Y, lp.Point.Z);

                                        var key = e.Id.IntegerValue.ToString();

                                        if (dicTypicals.Count == 0)
                                            return Result.Cancelled;
                                        LibraryTypicalMainInfo objPELRIMEXProject;
                                        // Groups that were skipped in the first pass have no entry
                                        // and stay as they are.
                                        if (!dicTypicals.TryGetValue(key, out objPELRIMEXProject))
                                            continue;
                                        if (objPELRIMEXProject == null)
                                            return Result.Cancelled;
                                        // The old group is deleted in its own committed
                                        // transaction before the import, so the new group is
                                        // placed where the old one stood.
                                        using (var trStepOne = new Transaction(revit.Application.ActiveUIDocument.Document))
                                        {
                                            trStepOne.Start("Step 1 - Delete old group");
                                            doc.Delete(group.Id);
                                            trStepOne.Commit();
                                        }

                                        var objImportExport = new PELRIMEXImportExportController();

                                        Autodesk.Revit.DB.Group objGroup = null;

                                        // The main product is the one whose Handle equals
                                        // MainPartNumberHandle, compared case-insensitively; its
                                        // Transform orients the imported group.
                                        var objProduct = objPELRIMEXProject.Project.Products
                                            .Where(product => product.Handle.Equals(objPELRIMEXProject.Project.MainPartNumberHandle, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

                                        // If no handle matches, the first product is used; a
                                        // project with no products is skipped.
                                        if (objProduct == null)
                                        {
                                            if (objPELRIMEXProject.Project.Products.Count == 0)
                                                continue;
                                            objProduct = objPELRIMEXProject.Project.Products.First();
                                        }

                                        // DoImportProject returns the new group through objGroup;
                                        // any result other than Succeeded ends the command with
                                        // that result.
                                        result = objImportExport.DoImportProject(revit.Application, objPELRIMEXProject.Project, ref objGroup, pickedPoint, objProduct.Transform);
                                        if (result != Result.Succeeded)
                                            return result;

                                        using (var trStepTwo = new Transaction(doc))
                                        {
                                            trStepTwo.Start("Step 2 - set typical name");
                                            trStepTwo.Commit();

                                            // The typical name is written to each new member so a
                                            // later edit finds it in extensible storage; it is the
                                            // name this group's member had in the first pass.
                                            PELRIMEXExtensibleStorageController.SetExtensibleStorageByType(doc, objGroup.GetMemberIds(), dicTypicalNames[key], StorageFields.OFCD_TypicalName);
                                        }
                                    }
                                }
                            }
                            // Assimilate merges the inner transactions into one undo step for the
                            // whole edit.
                            trGroup.Assimilate();
                        }
                        catch (Exception exc1)
                        {
                            // Any failure in the second pass rolls back every inner transaction
                            // and is rethrown to the outer handler, which logs it.
                            trGroup.RollBack();
                            throw exc1;
                        }
                        finally
                        {
                            // Disposal runs on every exit path, including the early returns inside
                            // the loop.
                            trGroup.Dispose();
                        }
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                // Logs the full exception and shows only its message, so Revit receives
                // Result.Failed and not an unhandled error.
                ServiceLogger.LogMessage(String.Format(" *** CRITICAL ERROR: The EDIT TYPICAL command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(ex);

                MessageBox.Show(string.Format("The current command has encountered an unexpected error. Please try again or contact the product support team at support@vendor.example if this error persists.\n\nDetails: {0}", ex.Message),
                                "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
