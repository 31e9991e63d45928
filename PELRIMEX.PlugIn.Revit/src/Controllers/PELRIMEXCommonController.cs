/*
 * Builds a PELRIMEXProject from a Revit document in two ways. Execute takes the current selection,
 * or a rectangle pick if nothing is selected. It lets
 * PELRIMEXFinishesController.LoadExistingProductList pick out the usable elements and their
 * finished products, and asks again until that set is non-empty. It then exports the set through
 * PELRIMEXImportExportController and hands the project and products to the caller's callback.
 * GetUserSelection instead asks for floor-plan views and phases, scans every family instance in
 * the document, keeps those matching the choices, turns them into products and group-based
 * typicals, and names the project from project information or the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Interface.UI;
using PELRIMEX.PlugIn.Revit.Utils;
using System.IO;
using System.Text.RegularExpressions;
using PELRIMEX.Common.Interface.Services;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    /// <summary>
    /// Entry points that turn the Revit selection, or the floor plans and phases the user picks,
    /// into a PELRIMEXProject.
    /// </summary>
    public static class PELRIMEXCommonController
    {
        /// <summary>
        /// Called by Execute once a project is built; the Result it returns becomes Execute's own
        /// result.
        /// </summary>
        public delegate Result GetProjectCompleted(PELRIMEXProject objProject, List<PELRIMEX.Common.Interface.Models.ModelFinishedProduct> lstProducts);
        
        /// <summary>
        /// Returns Cancelled when the user aborts a pick or picks nothing, and Failed when the
        /// export gives no products or an exception is raised. Otherwise it returns whatever the
        /// callback returns.
        /// </summary>
        public static Result Execute(ExternalCommandData objRevit, GetProjectCompleted OnGetProjectCompleted)
        {
            var objCurSelection = objRevit.Application.ActiveUIDocument.Selection;
            IList<Autodesk.Revit.DB.Element> lstSelection = new List<Autodesk.Revit.DB.Element>();
            // An existing selection is used as it stands; only an empty one leads to a rectangle
            // pick.
            if (objCurSelection.Elements.Size == 0)
            {
                // prompt for selection set
                try
                {
                    // Pressing Escape during the pick raises OperationCanceledException, which is
                    // turned into Cancelled instead of being shown as an error.
                    lstSelection = objCurSelection.PickElementsByRectangle(Properties.Resources.Revit_SelectProducts);
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    return Result.Cancelled;
                }
                
            }
            else
            {
                // use existing selection set
                foreach (var item in objCurSelection.Elements)
                {
                    lstSelection.Add(item as Autodesk.Revit.DB.Element);
                }
            }

            // Covers a rectangle drawn around no elements.
            if (lstSelection.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.Revit_EmptySelectionSet, Properties.Resources.Revit_MessageBox_InfoTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return Result.Cancelled;
            }

            List<PELRIMEX.Common.Interface.Models.ModelFinishedProduct> lstFinishedProduct = new List<PELRIMEX.Common.Interface.Models.ModelFinishedProduct>();
            Autodesk.Revit.DB.ElementSet objSelectedElementSet = new Autodesk.Revit.DB.ElementSet();
            try
            {
                var objArray = PELRIMEXRevitDocumentUtils.SelElementSetAsElementArray(lstSelection);
                // Fills lstFinishedProduct and objSelectedElementSet from the picked array; an
                // empty element set means no picked element was usable.
                PELRIMEXFinishesController.LoadExistingProductList(objRevit.Application.ActiveUIDocument.Document, objArray, lstFinishedProduct, objSelectedElementSet);
                // Repeats until a pick holds at least one usable element. Each round starts with a
                // message, and cancelling or an empty pick leaves with Cancelled.
                while (objSelectedElementSet.Size == 0)
                {
                    System.Windows.Forms.MessageBox.Show(Properties.Resources.Revit_InvalidSelectionSet, Properties.Resources.Revit_MessageBox_InfoTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    try
                    {
                        lstSelection = objCurSelection.PickElementsByRectangle(Properties.Resources.Revit_SelectProducts);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        return Result.Cancelled;
                    }
                    if (lstSelection == null || lstSelection.Count == 0)
                    {
                        return Result.Cancelled;
                    }
                    // Both collections are cleared before reloading, so that nothing from the
                    // rejected pick is carried into the new one.
                    lstFinishedProduct.Clear();
                    objSelectedElementSet.Clear();
                    objArray = PELRIMEXRevitDocumentUtils.SelElementSetAsElementArray(lstSelection);
                    PELRIMEXFinishesController.LoadExistingProductList(objRevit.Application.ActiveUIDocument.Document, objArray, lstFinishedProduct, objSelectedElementSet);
                }
                // Only the filtered element set is exported, not the raw pick.
                var objProject = (new PELRIMEXImportExportController()).ExportToProject(objRevit, objSelectedElementSet);
                if (objProject == null || objProject.GetProducts().Length == 0)
                {
                    return Result.Failed;
                }
                // The first exported product becomes the project's main part, copying its part
                // number, author, handle and library number.
                objProject.MainPartNumber = objProject.GetProducts()[0].ProductPartNumber;
                objProject.MainPartNumberAuthor = objProject.GetProducts()[0].AuthorNumber;
                objProject.MainPartNumberHandle = objProject.GetProducts()[0].Handle;
                objProject.MainPartNumberLibrary = objProject.GetProducts()[0].LibraryNumber;
                return OnGetProjectCompleted(objProject, lstFinishedProduct);
            }
            catch (Exception objError)
            {
                // Any exception inside the try, including one from the callback, is shown in an
                // error box and gives Failed.
                System.Windows.Forms.MessageBox.Show(objError.Message, Properties.Resources.Revit_MessageBox_ErrorTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return Result.Failed;
            }
        }

        /// <summary>
        /// Returns null when the views and phases dialog is closed, when no view is chosen, or when
        /// no instance yields a product; otherwise it returns a named project holding products and
        /// typicals.
        /// </summary>
        public static PELRIMEXProject GetUserSelection(ExternalCommandData objRevit)
        {
            var objApplication = objRevit.Application.Application;
            var objDocument = objRevit.Application.ActiveUIDocument.Document;

            // Only floor-plan views are offered; their levels are what filters instances further
            // down.
            var lstSelectableViews = PELRIMEXRevitDocumentUtils.GetViewByType(objApplication, objDocument, Autodesk.Revit.DB.ViewType.FloorPlan);
            IList<PELRIMEX.Common.Interface.Models.ModelPhase> lstPhases = new List<PELRIMEX.Common.Interface.Models.ModelPhase>();
            // lstPhases is filled by reference with the document's phases.
            PELRIMEXRevitDocumentUtils.GetAllPhases(objApplication, objDocument, ref lstPhases);

            #region "Filter the Family/FamilyInstance by Views and Phases"

            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            // The dialog narrows both lists in place through ref; a false return means the user
            // backed out.
            if (!WindowController.RunSelectViewsAndPhases(PELRIMEXRevitInterfaceController.RevitHandle, ref lstSelectableViews, ref lstPhases))
            {
                return null;
            }

            // Phases are not checked for emptiness here; in a project document an empty phase list
            // makes the phase test below skip every instance.
            if (lstSelectableViews.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.msgInvalidFilteredSelectionSet, Properties.Resources.msgInvalidFilteredSelectionSetTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return null;
            }

#endregion

            var lstFilteredItems = new List<Autodesk.Revit.DB.Element>();

            #region "Get All FAmily Instances"

            // Collects every FamilyInstance in the whole document, not only the current view or
            // selection.
            var objCollector = new Autodesk.Revit.DB.FilteredElementCollector(objDocument);
            lstFilteredItems.AddRange(objCollector.OfClass(typeof(Autodesk.Revit.DB.FamilyInstance)).ToElements());
            if (lstFilteredItems.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.msgInvalidFilteredSelectionSet, Properties.Resources.msgInvalidFilteredSelectionSetTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return null;
            }

#endregion

            #region "Splits list into Main or Sub (Products or Typical)"
            var lstProducts = new List<PELRIMEXProduct>();
            var lstTypicals = new List<PELRIMEXTypical>();
            
            // Progress window; the finally block closes it even if a conversion throws.
            var objProgressReport = new Common.Interface.MarqueeWindow(PELRIMEXRevitInterfaceController.RevitWindow.Handle, "Filter Items", "Preparing content...");
            try
            {
                int intCounter = 0;
                objProgressReport.Show(lstFilteredItems.Count, "Processing items...");
                foreach (var objElement in lstFilteredItems)
                {
                    // The counter also advances for skipped elements, so progress counts items
                    // examined, not products found.
                    intCounter++;
                    var objFamilyInstance = objElement as Autodesk.Revit.DB.FamilyInstance;
                    if (objFamilyInstance != null)
                    {
                        #region Views
                        // Instances with no level always pass; an instance on a level is kept only
                        // if a chosen view has that level. Example: views on levels A and B keep
                        // an instance on B and drop one on C.
                        if (objElement.LevelId != Autodesk.Revit.DB.ElementId.InvalidElementId
                            && !lstSelectableViews.Any(item => ((PELRIMEXRevitView)item).LevelID.Equals(objElement.LevelId))                            )
                        {
                            continue;
                        }
                        #endregion

                        #region Phases

                        // Keeps an instance created in, or demolished in, a chosen phase; in a
                        // family document this test never skips anything.
                        if (!lstPhases.Any(item => ((PELRIMEXRevitPhase)item).ID.Equals(objElement.CreatedPhaseId))
                            && !lstPhases.Any(item => ((PELRIMEXRevitPhase)item).ID.Equals(objElement.DemolishedPhaseId))
                            && !objDocument.IsFamilyDocument)
                        { 
                            continue;
                        }

                        #endregion

                        #region "Typical Family"
                        // Grouped elements are recorded as a typical keyed by their group id.
                        if (objElement.GroupId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                        {
                            var strTypicalName = String.Empty;
                            PELRIMEXExtensibleStorageController.GetField(objElement, StorageFields.OFCD_TypicalName, ref strTypicalName);
                            // The stored typical name is split with the group-name splitter and
                            // part 0 is not used. Five parts give base=[1], self=[2], fit=[3],
                            // grid=[4]; three or four parts leave fit and grid empty; fewer than
                            // three add no typical.
                            var arrS = Regex.Split(strTypicalName, PELRIMEXUtilities.GetGroupNameSplitter());
                            if (arrS.Length>= 3)
                            {
                                var strTypicalBase = arrS[1];
                                var strTypicalSelf = arrS[2];
                                string strTypicalFit = String.Empty;
                                string strTypicalGrid = String.Empty;
                                if (arrS.Length == 5)
                                {
                                    strTypicalFit = arrS[3];
                                    strTypicalGrid = arrS[4];
                                }

                                // One typical per group: later members of the same group id,
                                // compared case-insensitively, add nothing.
                                var objTypical = lstTypicals.FirstOrDefault(objItem => objItem.TypicalID.Equals(objElement.GroupId.ToString(), StringComparison.InvariantCultureIgnoreCase));
                                if (objTypical == null)
                                {
                                    // The base part is passed as both the second and third
                                    // constructor arguments.
                                    var objNewTypical = new PELRIMEXTypical(objElement.GroupId.ToString(), strTypicalBase, strTypicalBase, strTypicalSelf, strTypicalFit, strTypicalGrid);
                                    lstTypicals.Add(objNewTypical);
                                }
                            }
                        }
                            #endregion

                        #region "LookUp Products"
                        
                        // Instances the family controller cannot map give null and are skipped,
                        // though their group may already have added a typical above.
                        var objProduct = PELRIMEXFamilyController.FamilyInstanceToProduct(objFamilyInstance);
                        if (objProduct != null)
                        {
                            #region "Add Typical Information with LookUp Products"
                            if (objElement.GroupId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                            {
                                // A grouped product gets a TypicalID property equal to its group
                                // id, linking it to the typical recorded above.
                                var objPropTypical = new PELRIMEXProductProperty("TypicalID");
                                objPropTypical.Value = objElement.GroupId.ToString();
                                objProduct.AddProperty(objPropTypical);

                                if (objFamilyInstance != null)
                                {                                    
                                    var blnIsMain = false;
                                    // The stored main flag is copied into an isMain property as
                                    // "1" for true or "0" for false.
                                    PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_IsMain, ref blnIsMain);
                                    var objPropIsMain = new PELRIMEXProductProperty("isMain");
                                    if (blnIsMain)
                                    {
                                        objPropIsMain.Value = "1";
                                    }
                                    else
                                    {
                                        objPropIsMain.Value = "0";
                                    }
                                    objProduct.AddProperty(objPropIsMain);
                                }
                            }
                            #endregion

                            // Shows, for example, "Chair from Lib (Acme)" with the counter as the
                            // progress position.
                            objProgressReport.SetMessage(String.Format("{0} from {1} ({2})", objProduct.Id, objProduct.Library.Name, objProduct.Author.Name), intCounter);

                            lstProducts.Add(objProduct);
                        }

                        #endregion

                    }
                }
            }
            finally
            {
                objProgressReport.Close();
            }


            #endregion

            // Typicals alone do not make a project; with no products the method returns null.
            if (lstProducts.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.msgInvalidFilteredSelectionSet, Properties.Resources.msgInvalidFilteredSelectionSetTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return null;
            }

            #region "Convert to PELRIMEXProject"

            var objPELRIMEXProject = new PELRIMEXProject();

            var projectName = string.Empty;
            // The version defaults to "1.0" unless the project number is non-empty.
            string projectVersion = "1.0";
            Autodesk.Revit.DB.ProjectInfo objProjectInfo = objDocument.ProjectInformation;
            if (objProjectInfo != null)
            {
                if (!string.IsNullOrEmpty(objProjectInfo.Name))
                {
                    projectName = objProjectInfo.Name;
                }

                if (!string.IsNullOrEmpty(objProjectInfo.Number))
                {
                    projectVersion = objProjectInfo.Number;
                }
            }

            // The name falls back in order. First comes the project-information name, unless it is
            // empty or literally "Project Name" in any case. Then come the file name of the
            // document path, then the document title, and finally "Project1". Example: an unsaved
            // document with the default name has an empty path, so the title is used.
            if (string.IsNullOrEmpty(projectName) || projectName.Equals(@"Project Name", StringComparison.InvariantCultureIgnoreCase))
            {
                projectName = Path.GetFileName(objDocument.PathName);
            }

            if (string.IsNullOrEmpty(projectName))
            {
                projectName = objDocument.Title;
            }

            if (string.IsNullOrEmpty(projectName))
            {
                projectName = "Project1";
            }
        

            objPELRIMEXProject.Name = projectName;
            objPELRIMEXProject.Version = projectVersion;
            // Products and typicals are added only after the name and version are set.
            objPELRIMEXProject.AddProducts(lstProducts);
            objPELRIMEXProject.AddTypicals(lstTypicals);
            #endregion
            return objPELRIMEXProject;
        }
    }
}
