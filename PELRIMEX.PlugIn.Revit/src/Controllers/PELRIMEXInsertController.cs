/*
 * Inserts catalog product graphics into the active Revit document and opens the plug-in's palette
 * and full-insert windows. ShowFullInsert either takes a graphic or asks WindowController for one,
 * then hands it to DoInsert. DoInsert wraps all its work in one transaction group and picks a path
 * by the graphic's runtime type: DWG and RFA graphics become a family symbol that the user places
 * through Revit's prompt, while a typical is imported as a group and placed through InsertGroup.
 * InsertGroup selects the group and starts a background worker that sends cut and paste keystrokes
 * to the Revit window. The entry points store the UIApplication and its document in static fields,
 * which the worker and the typical path read later, so those fields hold whatever the latest entry
 * point stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Utils;
using PELRIMEX.Interface.UI;
using PELRIMEX.IO.File.Data;
using Utls = PELRIMEX.Common.Interface.Services.PELRIMEXUtilities;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    /// <summary>
    /// All members are static, so the stored application, document and added-id list are shared by
    /// every call.
    /// </summary>
    public static class PELRIMEXInsertController
    {
        #region Public Methods

        /// <summary>
        /// A null group gives Cancelled with no side effects. Otherwise Succeeded is returned as
        /// soon as the worker is started, before the cut and paste run, so the result only reports
        /// that the group was selected and the worker queued.
        /// </summary>
        public static Autodesk.Revit.UI.Result InsertGroup(UIApplication objRevit, Autodesk.Revit.DB.Group objGroup)
        {
            if (objGroup == null)
                return Autodesk.Revit.UI.Result.Cancelled;

            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            _objCurrentData = objRevit;
            _objCurrentDoc = objRevit.ActiveUIDocument.Document;

            // Try to clear clipboard
            System.Windows.Forms.Clipboard.Clear();

            // Add group to clipboard
            Autodesk.Revit.UI.Selection.SelElementSet colSelSet = Autodesk.Revit.UI.Selection.SelElementSet.Create();
            colSelSet.Add(objGroup);
            // Replacing the whole selection with this one-element set is what the worker checks
            // for: it sends keystrokes only when exactly one element is selected.
            objRevit.ActiveUIDocument.Selection.Elements = colSelSet;

            // Use worker bee to Copy and Paste because the API does not allows to place groups on the drawing
            BackgroundWorker objInsertByCopyingWorker = new BackgroundWorker();
            objInsertByCopyingWorker.DoWork += new DoWorkEventHandler(_objInsertByCopyingWorker_DoWork);
            objInsertByCopyingWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(objInsertByCopyingWorker_RunWorkerCompleted);
            // RunWorkerAsync runs DoWork on a thread-pool thread and this method does not wait for
            // it.
            objInsertByCopyingWorker.RunWorkerAsync();

            return Autodesk.Revit.UI.Result.Succeeded; ;
        }

        /// <summary>
        /// Stores the application and document, then starts the palette window. When
        /// bActivateAndOpen is true, the palette is also brought forward and opened.
        /// </summary>
        public static Autodesk.Revit.UI.Result ShowContentPalete(UIApplication objRevit, bool bActivateAndOpen)
        {
            // Refresh the main Revit window handle
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();

            _objCurrentData = objRevit;
            _objCurrentDoc = objRevit.ActiveUIDocument.Document;

            // Run window in async mode (the interface must not be blocking the Revit main UI)
            WindowController.RunContentPaletteAsync(PELRIMEXRevitInterfaceController.RevitHandle);

            if (bActivateAndOpen)
            {
                // Activate & open if necessary
                WindowController.ActivateAndOpenPalette();
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        public static Autodesk.Revit.UI.Result ShowFullInsert(UIApplication objRevit)
        {
            // Passing null makes the overload below ask the user for a graphic.
            return ShowFullInsert(objRevit, null);
        }

        /// <summary>
        /// A supplied graphic skips the dialog and goes straight to DoInsert. Otherwise the
        /// dialog's out value is used, and a false return or a null graphic both give Cancelled
        /// without touching the document.
        /// </summary>
        public static Autodesk.Revit.UI.Result ShowFullInsert(UIApplication objRevit, AModelProductGraphic objModelProductGraphic)
        {
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();

            _objCurrentData = objRevit;
            _objCurrentDoc = objRevit.ActiveUIDocument.Document;

            // Invoke show method
            bool bGraphicSelected = false;
            if (objModelProductGraphic == null)
            {
                bGraphicSelected = ShowFullInsert(PELRIMEXRevitInterfaceController.RevitHandle, out objModelProductGraphic);
            }
            else
            {
                bGraphicSelected = true;
            }

            if (bGraphicSelected == false || objModelProductGraphic == null)
                return Autodesk.Revit.UI.Result.Cancelled;

            // Invoke insert method
            return DoInsert(objRevit, objModelProductGraphic);
        }

        /// <summary>
        /// Shows the full-insert window as a child of iParentHandle; the return value and the out
        /// graphic come straight from WindowController.RunFullInsertProduct.
        /// </summary>
        public static bool ShowFullInsert(IntPtr iParentHandle, out AModelProductGraphic objModelProductGraphic)
        {
            return WindowController.RunFullInsertProduct(iParentHandle, out objModelProductGraphic);
        }

        /// <summary>
        /// All changes happen inside one transaction group named after the part number. It is
        /// assimilated on success and rolled back on any exception, which is logged and shown in a
        /// message box before Failed is returned. Unsupported graphic types and failed sub-steps
        /// are turned into exceptions so that they share this single rollback path.
        /// </summary>
        public static Autodesk.Revit.UI.Result DoInsert(UIApplication objRevit, AModelProductGraphic objModelProductGraphic)
        {
            using (TransactionGroup objTransGroup = new TransactionGroup(objRevit.ActiveUIDocument.Document))
            {
                try
                {
                    objTransGroup.Start(string.Format("Inserting Item {0}", objModelProductGraphic.PartNumber));
                    using (Transaction objTransaction = new Transaction(objRevit.ActiveUIDocument.Document))
                    {
                        // Instantiate local variables
                        PELRIMEXFamilyController objPELRIMEXFamilyController = new PELRIMEXFamilyController();
                        FamilySymbol objFamilySymbol = null;
                        FamilyInstance objFamilyInstance = null;
                        XYZ xyzPoint = new XYZ(0.0, 0.0, 0.0);    // Used to place the insert in the world center
                        // The same XYZInsert, built on the origin with two factors of 1.0, is
                        // passed to both the DWG and RFA paths.
                        PELRIMEXFamilyController.XYZInsert objXYZInsert = new PELRIMEXFamilyController.XYZInsert(xyzPoint, 1.0, 1.0);

                        // Check if the item is a valid insertable
                        if (objModelProductGraphic is ModelProductGraphicDWG2D3D)
                        {
                            string sFamilyTemplateName = PELRIMEXFamilyController.GetFamilyTemplateName(objRevit);
                            // The DWG is built into a family document at a fixed file name in the
                            // user's temp folder, so every DWG insert reuses the same path.
                            string sFamilyDocumentPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), RALMETEC_Fields_Family.JALDEFEN_RALMETEC_TEMP_FAMILY + ".rfa");

                            // This function also performs the import to the project.
                            Autodesk.Revit.UI.Result objInsertResult = objPELRIMEXFamilyController.InsertDWGAsFamily(
                                sFamilyDocumentPath, 
                                objRevit, 
                                objModelProductGraphic as ModelProductGraphicDWG2D3D, 
                                null, 
                                sFamilyTemplateName, 
                                objXYZInsert, 
                                ref objFamilyInstance, 
                                ref objFamilySymbol, 
                                PELRIMEXFamilyController.FamilyInsertMode.kInsertModeSimple);

                            // Any result other than Succeeded, including Cancelled, is thrown so
                            // that the outer catch rolls back the group.
                            if (objInsertResult != Autodesk.Revit.UI.Result.Succeeded)
                            {
                                throw new Exception(string.Format("*** ERROR trying to insert the DWG {0} as a family for the product {1}. The template name is [{2}] and the doc path is [{3}]. The insert command will abort and return {4}.", objModelProductGraphic.FilenameDisplay, objModelProductGraphic.PartNumber, sFamilyTemplateName, sFamilyDocumentPath, objInsertResult.ToString()));
                            }
                        }
                        else if (objModelProductGraphic is ModelProductGraphicRFA)
                        {
                            // Notice that we are inserting a graphic RFA file
                            // so in this case we are including the necessary parameters to build a RFA.
                            string sNativeFamilyPath = (objModelProductGraphic as ModelProductGraphicRFA).GetFullFilename();
                            int iInsertCount = 0;
                            Autodesk.Revit.UI.Result objInsertRFAResult = objPELRIMEXFamilyController.InsertNativeFamily(objRevit, objModelProductGraphic as ModelProductGraphicRFA, sNativeFamilyPath, objXYZInsert, ref objFamilyInstance, ref objFamilySymbol, ref iInsertCount, PELRIMEXFamilyController.FamilyInsertMode.kInsertModeSimple);
                            if (objInsertRFAResult != Autodesk.Revit.UI.Result.Succeeded)
                            {
                                throw new Exception(string.Format("*** ERROR trying to insert the native RFA {0} as a family for the product {1}. The family file is [{2}]. The insert command will abort and return {3}.", objModelProductGraphic.FilenameDisplay, objModelProductGraphic.PartNumber, sNativeFamilyPath, objInsertRFAResult.ToString()));
                            }
                        }
                        else if (objModelProductGraphic is ModelProductGraphicTypical)
                        {
                            ModelProductGraphicTypical objModelGrapicTypicalImport = objModelProductGraphic as ModelProductGraphicTypical;

                            #region Import the Typical as Group
                            // The typical's project is loaded and imported as a group before
                            // objTransaction is started, so DoImportProject runs with only the
                            // transaction group open.
                            PELRIMEXProject objTypical = objModelGrapicTypicalImport.ModelLibraryTypical.GetPELRIMEXProject();

                            PELRIMEXImportExportController objPELRIMEXImportExportController = new PELRIMEXImportExportController();
                            Group objGroup = null;

                            // First we import the Project as Group -- we must make sure to open all required families
                            Autodesk.Revit.UI.Result objResult = objPELRIMEXImportExportController.DoImportProject(objRevit, objTypical, true, ref objGroup);  // Preload Families
                            if (objResult != Autodesk.Revit.UI.Result.Succeeded)
                            {
                                throw new Exception(string.Format("*** ERROR trying to import the PELRIMEX project [{0}] as a group for the typical {1}. The insert command will abort and return {2}.", objTypical.Filename, objTypical.Name, objResult.ToString()));
                            }

                            // Renaming the group type changes the document and needs an open
                            // transaction, which is why this step starts only after the import.
                            objTransaction.Start("Step 1 - Insert command");

                            if (objGroup != null)
                            {
                                // Necessary to Temporarily Bypass Revit Bug, the GroupType must match the name of the Typical
                                string sTypicalNameDesc = string.Empty;
                                GroupType objGroupType = objGroup.GroupType;
                                objGroupType.Name = objTypical.Name;

                                // Extensible Storage information to be added to the group
                                sTypicalNameDesc = PELRIMEXUtilities.GetGroupNameSplitter() + objTypical.Name + PELRIMEXUtilities.GetGroupNameSplitter() + objTypical.Number + PELRIMEXUtilities.GetGroupNameSplitter() + objModelGrapicTypicalImport.ModelLibraryTypical.Library.Author.Number + PELRIMEXUtilities.GetGroupNameSplitter() + objModelGrapicTypicalImport.ModelLibraryTypical.Library.Number;

                                // The description is built as splitter, typical name, splitter,
                                // typical number, splitter, author number, splitter, library
                                // number. For example, with splitter S, name A, number 7, author 3
                                // and library 9 it reads SAS7S3S9. The transaction is committed
                                // here and a new one started after the storage call, so
                                // SetExtensibleStorageByType runs with no objTransaction open,
                                // using the document stored by the latest entry point.
                                objTransaction.Commit();

                                // Assign to each id on this group the extensible storage
                                PELRIMEXExtensibleStorageController.SetExtensibleStorageByType(_objCurrentDoc, objGroup.GetMemberIds(), sTypicalNameDesc, StorageFields.OFCD_TypicalName);

                                // This transaction stays open across InsertGroup and is committed
                                // at the end of the typical branch.
                                objTransaction.Start("Step 1 - Set Extensible Storage");
                            }
                            else
                            {
                                throw new Exception(string.Format("*** ERROR trying to import the PELRIMEX project [{0}] as a group for the typical {1} -- the group is NULL. The insert command will abort.", objTypical.Filename, objTypical.Name));
                            }
                            #endregion

                            #region Insert the imported Group on Revit
                            // Then we Insert the Imported Project (Typical) as Group
                            objResult = InsertGroup(objRevit, objGroup);
                            // InsertGroup returns Cancelled only for a null group, which is
                            // already excluded here, so this check passes once the worker starts;
                            // the cut and paste themselves happen later on the worker thread.
                            if (objResult != Autodesk.Revit.UI.Result.Succeeded)
                            {
                                throw new Exception(string.Format("*** ERROR trying to insert the group for the typical {0}. The insert command will abort and return {2}.", objTypical.Name, objModelProductGraphic.PartNumber, objResult.ToString()));
                            }
                            #endregion

                            // Finish the Transaction
                            objTransaction.Commit();

                            // Finish the Group transaction
                            objTransGroup.Assimilate();

                            // This branch returns from inside the using blocks, so the placement
                            // prompt and ProductOwner storage below apply only to DWG and RFA
                            // graphics.
                            return Autodesk.Revit.UI.Result.Succeeded;
                        }
                        else
                        {
                            // Any other graphic type throws and ends in the outer catch with
                            // Failed.
                            throw new Exception(string.Format("An invalid item was passed to be inserted. The item must be either a ModelProductGraphicRFA, ModelProductGrahic2D3D or ModelProductGraphicTypical.\nInsertion failed.\n\nCurrent item type: {0}", objModelProductGraphic.GetType().Name));
                        }

                        // When the family controller already placed an instance, nothing more is
                        // done and the group is assimilated. Otherwise the loaded symbol is handed
                        // to Revit's placement prompt.
                        if (objFamilyInstance == null)
                        {
                            // If no instance was placed yet, prompt the user to place the symbol
                            if (objFamilySymbol != null)
                            {
                                _lstElementIdsAdded.Clear();
                                // The list is cleared and the handler attached just before the
                                // prompt. It then collects the ids of every element added while
                                // the prompt runs, including each instance the user places.
                                objRevit.Application.DocumentChanged += OnDocumentChanged;

                                try
                                {
                                    PELRIMEXRevitInterfaceController.ActivateRevitWindow();
                                    objRevit.ActiveUIDocument.PromptForFamilyInstancePlacement(objFamilySymbol);
                                }
                                catch (Exception ex)
                                {
                                    // We need to show the user a meaningful error message instead of crashing the insert
                                    ServiceLogger.LogMessage(string.Format("*** ERROR trying to prompt for family ({0}) instance ({1}) placement. See details below", objFamilySymbol.Family.Name, objFamilySymbol.Name));
                                    ServiceLogger.LogError(ex);

                                    System.Windows.Forms.MessageBox.Show(string.Format(CONST_S_ERROR_PROMPTING_FOR_PLACEMENT, objFamilySymbol.Name, objFamilySymbol.Family.Name, ex.Message), CONST_S_ERROR_PROMPTING_FOR_PLACEMENT_CAPTION, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                                    // A failure in the prompt is handled here rather than in the
                                    // outer catch: it is logged, shown using the constants below,
                                    // and the whole group is rolled back before returning Failed.
                                    objTransGroup.RollBack();
                                    return Autodesk.Revit.UI.Result.Failed;
                                }
                                finally
                                {
                                    // Detaching in finally keeps later document changes out of the
                                    // shared list on both success and failure.
                                    objRevit.Application.DocumentChanged -= OnDocumentChanged;
                                }

                                // The graphic's ProductOwner is written to every id collected
                                // during the prompt.
                                PELRIMEXExtensibleStorageController.SetExtensibleStorage(objRevit, _lstElementIdsAdded, objModelProductGraphic.ProductOwner);
                            }
                            else
                            {
                                throw new Exception("The objFamilySymbol was NULL. Cannot continue.");
                            }
                        }
                    }

                    // Assimilate merges the group's transactions into a single undo entry carrying
                    // the group's name.
                    objTransGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    objTransGroup.RollBack();

                    // We need to show the user a meaningful error message instead of crashing the insert
                    ServiceLogger.LogMessage(string.Format("*** UNEXPECTED ERROR trying do insert a family for the product {0}. The insert command will abort and return Failed. See details below", objModelProductGraphic.PartNumber));
                    ServiceLogger.LogError(ex);
                    // The dialog shows ex.ToString(), so the user sees the full exception text,
                    // while the log receives the exception through LogError.
                    System.Windows.Forms.MessageBox.Show(string.Format("*** UNEXPECTED ERROR trying do insert a family for the product {0}. The insert command will abort and return Failed.\n\nError message: {1}", objModelProductGraphic.PartNumber, ex.ToString()), "Unexpected Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }

            // Reached only after Assimilate in the DWG and RFA paths; the typical path returns
            // earlier.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
        #endregion Public Methods

        /// <summary>
        /// Appends every added element id from each DocumentChanged event; it is attached only
        /// around the placement prompt in DoInsert.
        /// </summary>
        private static void OnDocumentChanged(object sender, Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            _lstElementIdsAdded.AddRange(e.GetAddedElementIds());
        }

        #region Private Methods

        /// <summary>
        /// Runs on a background thread. If a document and application are stored and the selection
        /// holds exactly one element, it brings Revit forward, processes pending window messages,
        /// waits 200 ms and sends Ctrl+X. It then repeats those steps before sending Ctrl+V, so the
        /// cut and paste go through Revit's own keyboard shortcuts.
        /// </summary>
        static void _objInsertByCopyingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            if (_objCurrentDoc != null && _objCurrentData != null)
            {
                Autodesk.Revit.UI.Selection.Selection objRevitSelection = _objCurrentData.ActiveUIDocument.Selection;
                if (objRevitSelection != null)
                {
                    // The count must be exactly 1, matching the one-group set InsertGroup
                    // assigned; if the selection changed in the meantime, no keys are sent.
                    if (objRevitSelection.Elements.Size == 1)
                    {
                        PELRIMEXRevitInterfaceController.ActivateRevitWindow(); System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(200);
                        System.Windows.Forms.SendKeys.SendWait("^x");
                        PELRIMEXRevitInterfaceController.ActivateRevitWindow(); System.Windows.Forms.Application.DoEvents(); System.Threading.Thread.Sleep(200);
                        System.Windows.Forms.SendKeys.SendWait("^v");

                    }
                }
            }
        }

        /// <summary>
        /// Detaches both handlers from the finished worker that raised the event; each InsertGroup
        /// call creates and wires a new worker.
        /// </summary>
        static void objInsertByCopyingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker objBackgroundWorker = sender as BackgroundWorker;
            objBackgroundWorker.DoWork -= new DoWorkEventHandler(_objInsertByCopyingWorker_DoWork);
            objBackgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(objInsertByCopyingWorker_RunWorkerCompleted);
        }

        #endregion Private Methods

        #region Private Members

        /// <summary>
        /// The placeholders are {0} the symbol name, {1} the family name and {2} the exception
        /// message, in the order DoInsert passes them.
        /// </summary>
        private const string CONST_S_ERROR_PROMPTING_FOR_PLACEMENT = "The system was not able to insert the type {0} from the family {1}.\n\nMessage: {2}";
        private const string CONST_S_ERROR_PROMPTING_FOR_PLACEMENT_CAPTION = "Cannot Place Symbol";

        /// <summary>
        /// Set by InsertGroup, ShowContentPalete and ShowFullInsert, and read later by the worker
        /// thread and by the typical branch of DoInsert.
        /// </summary>
        private static Document _objCurrentDoc = null;
        private static UIApplication _objCurrentData = null;
        /// <summary>
        /// Filled by OnDocumentChanged and cleared before each placement prompt; shared across all
        /// calls.
        /// </summary>
        private static List<ElementId> _lstElementIdsAdded = new List<ElementId>();

        #endregion Private Members


    }
}
