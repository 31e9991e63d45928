/*
 * Replaces the selected Revit family instances or typical groups with typicals the user picks in a
 * window. A first pass turns each selected element into a PELRIMEXProduct keyed by its element id
 * string (its handle). Family instances are converted directly. For a group, the code reads its
 * member products and splits the stored typical name, or the group name, into two or four fields
 * to find the group's main product. Only elements that are not members of a group are offered to
 * the window. A second pass, inside one transaction group, deletes each chosen element, imports
 * the chosen project at the same point, tags and renames the new group, and then rotates and
 * mirrors it to match the replaced element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI.Selection;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core;
using PELRIMEX.Interface.UI;
using PELRIMEX.IO.File;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Properties;
using PELRIMEX.PlugIn.Revit.Utils;
using System.Text.RegularExpressions;
using System.Windows;
using Group = Autodesk.Revit.DB.Group;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    /// <summary>
    /// Command used to replace the selected products or typical groups with the chosen typicals
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class SelectTypical : Autodesk.Revit.UI.IExternalCommand
    {
        /// <summary>
        /// Revit entry point. It returns Cancelled for the free edition, a cancelled pick, a
        /// cancelled window or an empty choice, and Failed after any exception has been logged and
        /// shown. Otherwise it returns the result of the last import attempt.
        /// </summary>
        public Autodesk.Revit.UI.Result Execute(Autodesk.Revit.UI.ExternalCommandData revit, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            try
            {
                #region Free Version
                // The free edition only shows the upgrade prompt and stops before the selection is
                // read.
                if (PELRIMEXMainApplication.IsFree())
                {
                    WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDMATCHTYPICAL", PELRIMEXActivatorSetting.ActivateTrial);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
                #endregion

                var selection = revit.Application.ActiveUIDocument.Selection;

                // With nothing preselected, the user draws a rectangle and the picks are added to
                // the selection, so both passes below walk the same set.
                if (selection.Elements.Size == 0)
                {
                    try
                    {
                        var pickList = selection.PickElementsByRectangle(Resources.Revit_ExplodeTypical_SelectProducts);
                        foreach (var pickResult in pickList)
                        {
                            selection.Elements.Add(pickResult);
                        }
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException ex)
                    {
                        // Pressing Esc during the rectangle pick raises
                        // OperationCanceledException, which ends the command as cancelled rather
                        // than failed.
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }
                }

                // Filled by the typical window, keyed by handle; a key may map to null when
                // nothing was chosen for that element.
                var dictTypicalToShow = new Dictionary<string, ATypicalMainInfo>();
                // allElements also keeps products that sit inside a group, because the second pass
                // looks up every handle here, while filteredElements is only what the window
                // shows.
                var allElements = new List<PELRIMEXProduct>(); 
                var filteredElements = new List<PELRIMEXProduct>();
                // A rectangle pick that caught nothing ends here with Succeeded and no changes.
                if (selection.Elements.Size <= 0) return Autodesk.Revit.UI.Result.Succeeded;
                // Keys are group handles and values are the group's main family instance, whose
                // location the second pass uses in place of the group's own.
                var mapNewProducts = new Dictionary<string, FamilyInstance>(); //Tracks any new products
                var mainTypListElements = new List<ModelFinishedProduct>();
                var existingTypElements = new ElementSet();
                var typicalName = string.Empty;

                // Receives the regex captures of a group's typical name; it is cleared for each
                // element so counts don't carry over.
                var groups = new List<string>();
                // Overwritten by every import, so the final return reflects the last element
                // processed.
                var revitResult = Autodesk.Revit.UI.Result.Succeeded;
                foreach (Element objElem in selection.Elements)
                {
                    groups.Clear();
                    
                    // reset the set to 0 size.
                    existingTypElements.Clear();
              
                    PELRIMEXProduct prodItem = null;

                    var famElement = objElem as FamilyInstance;
                    if (famElement != null)
                    {
                        // A family instance that cannot be mapped to a product comes back null and
                        // is left out of both lists.
                        prodItem = PELRIMEXFamilyController.FamilyInstanceToProduct(famElement);
                        if (prodItem == null) continue;
                    }
                    else
                    {
                        var selGroup = objElem as Group;
                        // Elements that are neither family instances nor groups are ignored.
                        if (selGroup == null) continue;

                        // The handle is the integer element id as text; the second pass builds the
                        // same string to look up the window's choice.
                        var groupHandle = objElem.Id.IntegerValue.ToString();
                        var sPartNumber = string.Empty;
                        var authorNumber = string.Empty;
                        var libNumber = string.Empty;

                        mainTypListElements = new List<ModelFinishedProduct>();
                        existingTypElements = new ElementSet();

                        // Grab the exisitng product list from the group memebers.
                        PELRIMEXFinishesController.LoadExistingProductList(revit.Application.ActiveUIDocument.Document, selGroup.GetMemberIds(), mainTypListElements, existingTypElements);

                        // Empty group with no products. Do Nothing for this one.
                        if (existingTypElements.Size == 0) continue;

                        groupHandle = ((Element)selGroup).Id.IntegerValue.ToString();
                        // Captures each run of text that follows the splitter and contains no copy
                        // of the splitter's first character. With a splitter "|",
                        // "|Kitchen|K01|A7|L3" yields four matches, and any text before the first
                        // splitter is not captured.
                        var regex = new Regex("(?<=" + PELRIMEXUtilities.GetGroupNameSplitter() + ")[^" + PELRIMEXUtilities.GetGroupNameSplitter()[0] + "]+");

                        // regex matching for the headers.groups[0] is matched between the typical name field and headers.
                        MatchCollection headers = null;

                        Element familyinstanceMember = null;


                        // The first family-instance member of the group is taken as the carrier of
                        // the stored typical name.
                        foreach (var memberElementId in selGroup.GetMemberIds())
                        {
                            var memberElement = revit.Application.ActiveUIDocument.Document.GetElement(memberElementId);
                            if (!(memberElement is FamilyInstance)) continue;
                            familyinstanceMember = memberElement;
                            break;
                        }

                        PELRIMEXExtensibleStorageController.GetField(familyinstanceMember, StorageFields.OFCD_TypicalName, ref typicalName);

                        // Falls back to the group's own name when no typical name was stored on
                        // the member.
                        if (string.IsNullOrEmpty(typicalName))
                        {
                            headers = regex.Matches(((Element)selGroup).Name);
                        }
                        else
                        {
                            headers = regex.Matches(typicalName);
                        }


                        foreach (Match match in headers)
                        {
                            if (match.Success)
                            {
                                groups.Add(match.Value);
                            }
                        }
                        // Two fields are name and number, and the number finds a local typical
                        // whose project gives the main part, author and library numbers. Four
                        // fields carry name, number, author and library. Any other count skips the
                        // group.
                        if (groups.Count == 2)
                        { 

                            var localTypicalModel = ServiceTypical.GetLocalTypical(groups[1]);
                            var eProject = ServiceTypical.GetProject(localTypicalModel);
                            authorNumber = eProject.MainPartNumberAuthor;
                            libNumber = eProject.MainPartNumberLibrary;
                            sPartNumber = eProject.MainPartNumber;
                        }
                        else if (groups.Count == 4)
                        {
                            // For four fields, a project is built by exporting the group's current
                            // products, labelled from the parsed fields and wrapped in a
                            // ModelProjectTypical keyed by the group handle to obtain its main
                            // part numbers.
                            var libInfo = new LibraryTypicalMainInfo();
                            libInfo.Project = new PELRIMEXImportExportController().ExportToProject(revit, existingTypElements);
                            libInfo.Project.Name = groups[0];
                            libInfo.Project.Number = groups[1];
                            libInfo.AuthorNumber = groups[2];
                            libInfo.LibraryNumber = groups[3];

                            var eProject = new ModelProjectTypical(groupHandle, libInfo);
                            authorNumber = eProject.Project.MainPartNumberAuthor;
                            libNumber = eProject.Project.MainPartNumberLibrary;
                            sPartNumber = eProject.Project.MainPartNumber;
                        } else continue;

                        // Part numbers are compared case-insensitively to find the group's main
                        // product among its members.
                        var refLibProdItem = mainTypListElements.FirstOrDefault((objProductItem) =>
                        {
                            return objProductItem.Product.PartNumber.Equals(sPartNumber, StringComparison.InvariantCultureIgnoreCase);
                        });

                        var groupTypItem = existingTypElements.Cast<FamilyInstance>().ToArray()[mainTypListElements.IndexOf(refLibProdItem)];

                        mapNewProducts.Add(groupHandle, groupTypItem);

                        // A single product stands for the whole group, carrying the main part
                        // number under the group's handle.
                        prodItem = new PELRIMEXProduct(sPartNumber, groupHandle, libNumber, authorNumber);
                    }

                    // Make sure we only capture one object per typical if its a family or a typical
                    // Because of the way that revit actually records the data for the group, we need
                    // to extract this information either direct or as a member of a group
                    var mainGroup = objElem as Group;
                    // A family instance whose GroupId points to a group is a group member; it goes
                    // only into allElements, so each typical appears once in the window.
                    if (mainGroup == null)
                    {
                        Group parentGroup = null;
                        if (objElem.GroupId != ElementId.InvalidElementId)
                        {
                            parentGroup = revit.Application.ActiveUIDocument.Document.GetElement(objElem.GroupId) as Group;
                        }
                        if(parentGroup == null)
                        {
                            filteredElements.Add(prodItem);
                        }
                    }
                    else
                    {
                        filteredElements.Add(prodItem);
                    }
                    // Every converted element is kept here for the handle lookup in the second
                    // pass.
                    allElements.Add(prodItem);
                }
            
                #region Select Typical

                // Show the window
                if (!WindowController.RunTypicalStructure(PELRIMEXRevitInterfaceController.RevitHandle, filteredElements, ref dictTypicalToShow)) return Autodesk.Revit.UI.Result.Cancelled;
                // A window closed with OK but no choices is still treated as a cancel.
                if (dictTypicalToShow.Count == 0) return Autodesk.Revit.UI.Result.Cancelled;

                // Apply the selected Typicals.
                using (var transGroup = new TransactionGroup(revit.Application.ActiveUIDocument.Document))
                {
                    try
                    {
                        // Each step below commits its own transaction; Assimilate at the end
                        // merges them into one undo entry, and any exception rolls the whole group
                        // back.
                        transGroup.Start(@"Match typicals");
                            
                        foreach (Element objElem in selection.Elements)
                        {
                            var elemGroup = objElem as Group;

                            // Group members are skipped here, matching the first-pass filter, so
                            // only top-level elements are replaced.
                            if (elemGroup == null)
                            {
                                var rootGroup = revit.Application.ActiveUIDocument.Document.GetElement(objElem.GroupId) as Group;
                                if(rootGroup != null) continue;
                            }

                        
                            var sHandle = objElem.Id.IntegerValue.ToString();
                            // Only elements that the window returned a non-null typical for are
                            // replaced.
                            if(!dictTypicalToShow.ContainsKey(sHandle)) continue;
                            if (dictTypicalToShow[sHandle] == null) continue;

                        
                            Group importedGroup = null;
                            ATypicalMainInfo typInfo = dictTypicalToShow[sHandle];

                            #region Figure out where, angle and mirror states

                            var app = revit.Application.Application;
                            var doc = revit.Application.ActiveUIDocument.Document;
                            // Factor used to bring the project's stored rotation into the same
                            // units as the Revit rotation below.
                            var fUnitFactor = PELRIMEXRevitDocumentUtils.GetAngleImportFactor(typInfo.Project.AngleUnit);

                            // get the location of the existing element being replaced, we will use this to place the remplate
                            var elemLocation = objElem.Location as LocationPoint;
                            var elemFam = objElem as FamilyInstance;
                            // A group has no usable point of its own here, so its main family
                            // instance from the first pass supplies the location.
                            if (elemFam == null)
                            {
                                elemLocation = mapNewProducts[sHandle].Location as LocationPoint;
                            }

                            // The point is copied before the element is deleted below, because the
                            // element is gone once the delete commits.
                            var placeXYZ = new XYZ(elemLocation.Point.X, elemLocation.Point.Y, elemLocation.Point.Z);

                            // depending on the mirror state, we need to grab a mirrored image of this instance structure
                            var transformAngle = elemLocation.Rotation;

                            // Get mirrored level
                            var isMirrored = false;
                            // Only family instances report Mirrored; replaced groups are always
                            // treated as unmirrored.
                            if (elemFam != null)
                            {
                                isMirrored = elemFam.Mirrored;
                            }

                            var filteredList = allElements.Where(objItem => objItem.Handle.Equals(sHandle, StringComparison.InvariantCultureIgnoreCase)).ToList();
                            var typItem = filteredList.First();

                            // The matching product in the chosen project supplies the transform
                            // for the import and the stored rotation.
                            var productItem = typInfo.Project.FindProduct(typItem.Id);

                            // Apply a new project and move it to the transaction start location.
                            var stepTransaction = new Transaction(revit.Application.ActiveUIDocument.Document);

                            try
                            {
                                // The old element is deleted and committed before the import runs.
                                stepTransaction.Start(@"Step 1 - Delete element");
                                doc.Delete(objElem.Id);
                                stepTransaction.Commit();
                            }
                            finally
                            {
                                if (stepTransaction != null)
                                {
                                    stepTransaction.Dispose();
                                }
                            }

                            var importObj = new PELRIMEXImportExportController();
                            // Imports the chosen project at the old point using the product's
                            // transform, returning the new group through importedGroup.
                            revitResult = importObj.DoImportProject(revit.Application, typInfo.Project, ref importedGroup, placeXYZ, productItem.Transform);

                            #endregion

                            // A failed import is logged and the loop moves on; revitResult keeps
                            // the failure unless a later import succeeds.
                            if (revitResult != Autodesk.Revit.UI.Result.Succeeded)
                            {
                                ServiceLogger.LogMessage(
                                    string.Format(
                                        @"*** ERROR trying to import the item {0} from the PELRIMEX Project {1} ({2}). The system will ignore this item and try to insert the next one.",
                                        productItem.ProductPartNumber, typInfo.Project.Name, typInfo.Project.Filename));
                                continue;
                            }

                            if (string.IsNullOrEmpty(productItem.AuthorNumber))
                            {
                                typicalName = PELRIMEXUtilities.GetGroupNameSplitter() + typInfo.Project.Name;
                                // Apply the typical number
                                typicalName = typicalName + PELRIMEXUtilities.GetGroupNameSplitter() + typInfo.Project.Number;
                                PELRIMEXExtensibleStorageController.SetExtensibleStorageByType(revit.Application.ActiveUIDocument.Document, importedGroup.GetMemberIds(), typicalName, StorageFields.OFCD_TypicalName);
                            }
                            else
                            {
                                typicalName = PELRIMEXUtilities.GetGroupNameSplitter() + typInfo.Project.Name +
                                           PELRIMEXUtilities.GetGroupNameSplitter() + typInfo.Project.Number +
                                           PELRIMEXUtilities.GetGroupNameSplitter() + productItem.AuthorNumber + 
                                           PELRIMEXUtilities.GetGroupNameSplitter() + productItem.LibraryNumber;
                                PELRIMEXExtensibleStorageController.SetExtensibleStorageByType(revit.Application.ActiveUIDocument.Document, importedGroup.GetMemberIds(), typicalName, StorageFields.OFCD_TypicalName);
                            }
                    
                            var transaction = new Transaction(revit.Application.ActiveUIDocument.Document);

                            try
                            {
                                // Renaming and orienting share one transaction so they commit
                                // together.
                                transaction.Start(@"Step 1 - Select Typical");

                                if (importedGroup != null)
                                {
                                    // rename the group to match the typical name
                                    var groupType = importedGroup.GroupType;
                                    // The group type takes the project name so the group is listed
                                    // under the typical's name.
                                    groupType.Name = typInfo.Project.Name;
                                }

                                #region Orientate

                                // Vertical axis through the insertion point, used as the rotation
                                // axis.
                                var line = Line.CreateBound(placeXYZ, placeXYZ + new XYZ(0, 0, 1));


                                // Get the rotation state where the typ exists from the old model
                                
                                PELRIMEXProductProperty rotationProp = productItem.GetProperty("Rotation");

                                double dCurrentRotation = 0;
                                double dNewRotation = 0;

                                // The target angle is the replaced element's rotation (radians);
                                // the current angle is the stored project rotation scaled by the
                                // unit factor.
                                dNewRotation = transformAngle;

                                if (rotationProp != null)
                                {
                                    dCurrentRotation = Convert.ToDouble(rotationProp.Value, CultureInfo.InvariantCulture.NumberFormat);

                                    // For mirrored elements, 180 is added in project units before
                                    // scaling and the target is negated. For example, with stored
                                    // 90, factor f and element rotation 0.5, the rotation is 0.5 −
                                    // 90f, or −0.5 − 270f when mirrored.
                                    if (isMirrored)
                                    {
                                        dCurrentRotation += 180;
                                        dNewRotation = -dNewRotation;
                                    }

                                    dCurrentRotation *= fUnitFactor;
                                }

                                // Turns the group by the difference, so with no stored rotation it
                                // simply takes the old element's angle.
                                ElementTransformUtils.RotateElement(doc, importedGroup.Id, line, (dNewRotation - dCurrentRotation));

                                if (isMirrored)
                                {
                                    var insert = new ElementSet();
                                    insert.Insert(importedGroup);

                                    // work out angle of orientation for the mirrored insertion
                                    var mirLine = Line.CreateBound(placeXYZ, placeXYZ + (XYZ.BasisY * 10));
                                    // Mirror plane through the insertion point with its normal
                                    // along X, which flips the group left to right.
                                    var mirPlane = new Plane(XYZ.BasisX, placeXYZ);

                                    ElementTransformUtils.MirrorElement(doc, importedGroup.Id, mirPlane);

                                    // After mirroring, the element with the original group id is
                                    // deleted.
                                    doc.Delete(importedGroup.Id);
                                }

                                #endregion

                                if (revitResult != Autodesk.Revit.UI.Result.Succeeded)
                                {
                                    return revitResult;
                                }
                                // Commits the rename and orientation for this element before the
                                // next one is processed.
                                transaction.Commit();
                            }
                            finally
                            {
                                if (transaction != null)
                                {
                                    transaction.Dispose();
                                }
                            }
                        }
                        // Merges every committed step into a single undo entry.
                        transGroup.Assimilate();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back every step committed so far, then rethrows so the outer
                        // handler reports the error.
                        transGroup.RollBack();
                        throw ex;
                    }
                }
                    
                #endregion
                // After a run with one or more imports, this is the outcome of the final import
                // attempt.
                return revitResult;
            }
            catch(Exception ex)
            {
                // Any unexpected exception is logged in full, its message is shown to the user,
                // and Failed is returned to Revit.
                ServiceLogger.LogMessage(string.Format(@" *** CRITICAL ERROR: The MATCH TYPICAL command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(ex);
                System.Windows.Forms.MessageBox.Show(string.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@helpdesk.example if this error persists.\n\nDetails: {0}", ex.Message), "Unexpected Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return Autodesk.Revit.UI.Result.Failed;
            }
        }
    }
}
