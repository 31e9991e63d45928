/*
 * Builds a schedule in the active Revit document from a list of ParameterModel values. It first
 * places a family loaded from a file in the plugin's own folder, then passes the parameters to
 * ScheduleCreationUtility. CreateSchedule and UpdateSchedule rely on the static
 * ExternalCommandData set through InitializeValues or ObjRevit, and report false without touching
 * the model while it is null. InsertFamily and EditFamily wrap FSRFamilyController calls in a
 * TransactionGroup, so the family work either becomes one undo step or is rolled back.
 * UpdateSchedule edits the family, deletes the caller's schedule and writes the replacement's id
 * back into the same reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Properties;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB.Architecture;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    /// <summary>
    /// Holds no instance data; every member works on the shared static command data, so all callers
    /// in the process see the same Revit handle.
    /// </summary>
    public class CreationHelperUtils
    {
        /// <summary>
        /// Command data of the running external command; its Application supplies the active UI
        /// document for every schedule operation, and null means schedules can be neither created
        /// nor updated.
        /// </summary>
        private static ExternalCommandData _objRevit;

        #region Constructor

        /// <summary>
        /// Creating an instance resets the shared handle to null, so InitializeValues or ObjRevit
        /// must be set again afterwards before CreateSchedule or UpdateSchedule can do anything.
        /// </summary>
        public CreationHelperUtils()
        {
            InitializeValues(null);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads and writes the same static field as InitializeValues, so either can be used to
        /// supply the command data.
        /// </summary>
        public static ExternalCommandData ObjRevit
        {
            get { return _objRevit; }
            set { _objRevit = value; }
        }

        /// <summary>
        /// Initializes the values.
        /// </summary>
        /// <param name="objRevit">The revit.</param>
        public static void InitializeValues(ExternalCommandData objRevit)
        {
            _objRevit = objRevit;
        }

        /// <summary>
        /// Creates a new schedule.
        /// </summary>
        /// <param name="lstParameters">A list of parameters.</param>
        /// <param name="oTableId">The revit ID of the table that was created.</param>
        /// <param name="oFamilyInstanceId">The revit ID of the FSR Creator family that was created.</param>
        /// <param name="ret">If the schedule was created or not.</param>
        public static void CreateSchedule(List<ParameterModel> lstParameters, ref object oTableId, ref object oFamilyInstanceId, out bool ret)
        {
            // if we don't have access to revit, we can't create the schedule
            if (_objRevit == null)
            {
                // With no command data, ret is false and both ref ids are left exactly as the
                // caller passed them.
                ret = false;
                return;
            }

            // node to create a new schedule
            IList<ElementId> lstParameterIds = new List<ElementId>();
            // The family file is expected in the folder of the running plugin assembly; the
            // resource holds only its file name, which is joined on with a backslash.
            string runFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string insertScheduleFamilyFileName = runFolder + @"\" + Properties.Resources.InsertScheduleFamilyFileName;
            // Insert one generic annotation family to hold the prompt window with the parameters.
            if (InsertFamily(_objRevit.Application, insertScheduleFamilyFileName, Properties.Resources.InsertScheduleTypeName,
                lstParameters, ref lstParameterIds, ref oFamilyInstanceId) != Result.Succeeded)
            {
                // A failed insert has already been logged and shown to the user inside
                // InsertFamily, so only the false result is reported here and no schedule is
                // attempted.
                ret = false;
                return;
            }

            ScheduleCreationUtility objCreationScheduleUtility = new ScheduleCreationUtility();
            // The schedule is built only after the family step succeeded; CreateAndAddSchedule
            // writes the new schedule id into oTableId and its result becomes ret.
            ret = objCreationScheduleUtility.CreateAndAddSchedule(_objRevit.Application.ActiveUIDocument, lstParameters, ref oTableId);

        }

        /// <summary>
        /// Loads the family at sNativeFamilyPath through FSRFamilyController, places it at the
        /// origin and returns the placed instance id through oFamilyInstanceId, while
        /// lstParameterIds receives the ids the controller fills in. Returns Failed, after logging
        /// and a message box, when loading fails or the placement prompt throws, otherwise
        /// Succeeded. When the controller yields only a symbol, the user places it interactively
        /// and oFamilyInstanceId keeps its previous value.
        /// </summary>
        public static Result InsertFamily(UIApplication objRevit, string sNativeFamilyPath, string sFamilyType,
                                      IList<ParameterModel> lstParameters, ref IList<ElementId> lstParameterIds,
                                      ref object oFamilyInstanceId)
        {
            // The group gathers every transaction committed while it is open, so the whole insert
            // can be merged into one step or undone together.
            using (TransactionGroup objTransGroup = new TransactionGroup(objRevit.ActiveUIDocument.Document))
            {
                try
                {
                    objTransGroup.Start(String.Format("Inserting Family"));

                    using (Transaction tr = new Transaction(objRevit.ActiveUIDocument.Document))
                    {
                        FSRFamilyController objFSRFamilyController = new FSRFamilyController();
                        FamilySymbol objInitialSymbol = null;
                        FamilyInstance objInitialInstance = null;
                        XYZ objInsertLocation = new XYZ(0, 0, 0);
                        // The controller is given the origin (0,0,0) as the insert point.
                        FSRFamilyController.XYZInsert objXyzInsert = new FSRFamilyController.XYZInsert(objInsertLocation, 1, 1);
                        int iSchedulableCategory = 0;

                        //Load the family
                        Result objResultRevit = objFSRFamilyController.InsertNativeFamily(objRevit,
                                                                                          lstParameters,
                                                                                          sNativeFamilyPath,
                                                                                          sFamilyType,
                                                                                          objXyzInsert,
                                                                                          ref objInitialInstance,
                                                                                          ref objInitialSymbol,
                                                                                          ref iSchedulableCategory, ref lstParameterIds);

                        // A non-success result is turned into an exception so that the outer catch
                        // rolls back the group, logs the result and shows it to the user.
                        if (objResultRevit != Result.Succeeded)
                        {
                            throw new Exception(String.Format(Resources.msgErrorInsertNativeRFA, sNativeFamilyPath, sNativeFamilyPath, objResultRevit));
                        }

                        // if fails, it will return a family symbol that is not placed in the model.
                        // use the UI to place the family.
                        if (objInitialInstance == null && objInitialSymbol != null)
                        {
                            // Reached only when the controller loaded a symbol but placed no
                            // instance; the Revit placement prompt then lets the user put it in
                            // the model.
                            try
                            {
                                // Brings the Revit main window to the front before the interactive
                                // placement prompt, so the user works in the window that receives
                                // the prompt.
                                PELRIMEXRevitInterfaceController.ActivateRevitWindow();

                                objRevit.ActiveUIDocument.PromptForFamilyInstancePlacement(objInitialSymbol);
                            }
                            catch (Exception ex)
                            {
                                ServiceLogger.LogMessage(String.Format("*** ERROR trying to prompt for family ({0}) instance ({1}) placement. See details below", objInitialSymbol.Family.Name, objInitialSymbol.Name));
                                ServiceLogger.LogError(ex);
                                MessageBox.Show(String.Format(Resources.msgErrorPromptingForPlacement, objInitialSymbol.Name, objInitialSymbol.Family.Name, ex.Message),
                                Resources.msgErrorPromptingForPlacementCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                // Rolling back and returning here skips the outer catch, so this
                                // error is logged and shown only once.
                                objTransGroup.RollBack();
                                return Result.Failed;
                            }
                        }

                        if (objInitialInstance != null)
                        {
                            // Set only when the controller placed an instance; after an
                            // interactive placement the caller's id is not changed.
                            oFamilyInstanceId = objInitialInstance.Id;
                        }
                    }

                    // Assimilate merges the committed transactions of the group into one, so the
                    // whole insert appears as a single undo step.
                    objTransGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    // Any exception, including the one raised for a failed controller result,
                    // undoes everything done inside the group before the error is logged and
                    // reported.
                    objTransGroup.RollBack();
                    ServiceLogger.LogMessage(String.Format("*** UNEXPECTED ERROR trying do insert a family. The insert command will abort and return Failed. See details below"));
                    ServiceLogger.LogError(ex);
                    MessageBox.Show(String.Format(Resources.msgErrorInsertFamily, ex.ToString()), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return Result.Failed;

                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Same transaction and error handling as InsertFamily, but calls EditNativeFamily. When
        /// the controller returns a symbol without an instance, the active view is refreshed
        /// instead of prompting for placement. No instance id is written back to the caller.
        /// </summary>
        public static Result EditFamily(UIApplication objRevit, string sNativeFamilyPath, string sFamilyType,
                                      IList<ParameterModel> lstParameters, object oFamilyInstanceId, ref IList<ElementId> lstParameterIds)
        {
            using (TransactionGroup objTransGroup = new TransactionGroup(objRevit.ActiveUIDocument.Document))
            {
                try
                {
                    objTransGroup.Start(String.Format("Editing Family"));

                    using (Transaction tr = new Transaction(objRevit.ActiveUIDocument.Document))
                    {
                        FSRFamilyController objFSRFamilyController = new FSRFamilyController();
                        FamilySymbol objInitialSymbol = null;
                        FamilyInstance objInitialInstance = null;
                        XYZ objInsertLocation = new XYZ(0, 0, 0);
                        FSRFamilyController.XYZInsert objXyzInsert = new FSRFamilyController.XYZInsert(objInsertLocation, 1, 1);
                        int iSchedulableCategory = 0;

                        //Load the family
                        Result objResultRevit = objFSRFamilyController.EditNativeFamily(objRevit,
                                                                                          lstParameters,
                                                                                          sNativeFamilyPath,
                                                                                          sFamilyType,
                                                                                          objXyzInsert,
                                                                                          ref objInitialInstance,
                                                                                          ref objInitialSymbol,
                                                                                          ref iSchedulableCategory, ref lstParameterIds);

                        // As in InsertFamily, a failed controller result is raised so that the
                        // outer catch rolls back the group and reports it.
                        if (objResultRevit != Result.Succeeded)
                        {
                            throw new Exception(String.Format(Resources.msgErrorEditNativeRFA, sNativeFamilyPath, sNativeFamilyPath, objResultRevit));
                        }

                        // if fails, it will return a family symbol that is not placed in the model.
                        // use the UI to place the family.
                        if (objInitialInstance == null && objInitialSymbol != null)
                        {
                            try
                            {
                                PELRIMEXRevitInterfaceController.ActivateRevitWindow();

                                // no need to prompt for the old schedule
                                // instead, refresh the family
                                objRevit.ActiveUIDocument.RefreshActiveView();
                            }
                            catch (Exception ex)
                            {
                                // The catch reuses the placement messages from InsertFamily, so a
                                // failed refresh is reported with the same text as a failed
                                // placement prompt.
                                ServiceLogger.LogMessage(String.Format("*** ERROR trying to prompt for family ({0}) instance ({1}) placement. See details below", objInitialSymbol.Family.Name, objInitialSymbol.Name));
                                ServiceLogger.LogError(ex);
                                MessageBox.Show(String.Format(Resources.msgErrorPromptingForPlacement, objInitialSymbol.Name, objInitialSymbol.Family.Name, ex.Message),
                                Resources.msgErrorPromptingForPlacementCaption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                                // Returning here skips the outer catch, so the error is reported
                                // once.
                                objTransGroup.RollBack();
                                return Result.Failed;
                            }
                        }
                    }

                    // Merges the edit into a single undo step once every step has succeeded.
                    objTransGroup.Assimilate();
                }
                catch (Exception ex)
                {
                    // Undoes all work inside the group before logging, so a failed edit leaves the
                    // document as it was before the call.
                    objTransGroup.RollBack();
                    ServiceLogger.LogMessage(String.Format("*** UNEXPECTED ERROR trying do edit a family. The update table command will abort and return Failed. See details below"));
                    ServiceLogger.LogError(ex);
                    MessageBox.Show(String.Format(Resources.msgErrorEditFamily, ex.ToString()), Resources.msgErrorEditFamilyTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return Result.Failed;

                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Updates the schedule.
        /// </summary>
        /// <param name="lstParameters">The list of parameters</param>
        /// <param name="oTableId">The old table ID.</param>
        /// <param name="oFamilyInstanceId">The old family instance ID.</param>
        /// <param name="ret">If the table was updated or not.</param>
        public static void UpdateSchedule(List<ParameterModel> lstParameters, ref object oTableId, ref object oFamilyInstanceId, out bool ret)
        {
            // if we don't have access to revit, we can't create the schedule
            if (_objRevit == null)
            {
                ret = false;
                return;
            }


            // node to create a new schedule
            IList<ElementId> lstParameterIds = new List<ElementId>();
            // Uses the same family file and type as CreateSchedule, found in the plugin assembly
            // folder.
            string runFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string insertScheduleFamilyFileName = runFolder + @"\" + Properties.Resources.InsertScheduleFamilyFileName;
            // Edit one generic annotation family to hold the prompt window with the parameters.
            if (EditFamily(_objRevit.Application, insertScheduleFamilyFileName, Properties.Resources.InsertScheduleTypeName,
                lstParameters, oFamilyInstanceId, ref lstParameterIds) != Result.Succeeded)
            {
                // When the family edit fails, the old schedule and both ids are left untouched.
                ret = false;
                return;
            }

            // remove the old schedule
            ScheduleCreationUtility objCreationScheduleUtility = new ScheduleCreationUtility();
            // Removal must come before creation: CreateAndAddSchedule overwrites oTableId with the
            // new schedule's id, and after that the old schedule could no longer be found.
            objCreationScheduleUtility.RemoveSchedule(_objRevit.Application.ActiveUIDocument, oTableId);

            // add the new schedule
            ret = objCreationScheduleUtility.CreateAndAddSchedule(_objRevit.Application.ActiveUIDocument, lstParameters, ref oTableId);
        }


        #endregion
    }
}
