/*
 * Runs the project item finder window inside Revit and carries out its button actions against the
 * active document. ManageSearchInProject stores the UI application and active document in static
 * fields, and every handler below reads those fields, so the handlers work only after it has run.
 * DoProjectItemFinder attaches five window events, runs the finder and detaches them again.
 * Replace deletes each old family instance and inserts the chosen product with the old transform,
 * phases, workset, rotation and level, then writes the new element id back into the product's
 * handle. Erase, highlight, finishes and BOM map onto deletion, selection, saving finishes and a
 * quick schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Interface.UI;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Controllers;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public static class PELRIMEXSearchProjectController
    {
        /// <summary>
        /// Shared by all handlers and overwritten on each command run, so handlers always act on
        /// the document that was active when the command started.
        /// </summary>
        private static Document _objCurrentDoc;
        private static UIApplication _objUIApplication;

        /// <summary>
        /// The static state must be set before Execute is called, because the event handlers fire
        /// while DoProjectItemFinder is running and read only these fields; the result of the
        /// common Execute is returned as is.
        /// </summary>
        public static Result ManageSearchInProject(ExternalCommandData revit, ElementSet elements)
        {
            _objUIApplication = revit.Application;
            _objCurrentDoc = revit.Application.ActiveUIDocument.Document;
            return PELRIMEXCommonController.Execute(revit, DoProjectItemFinder);
        }

        private static Result DoProjectItemFinder(PELRIMEXProject objProject, List<ModelFinishedProduct> lstProducts)
        {
            // Handlers are attached just before the window runs and detached in finally, so they
            // are removed even when RunProjectItemFinder throws; without the detach, each later
            // run would add another copy and every click would be handled more than once.
            WindowController.OnProjectItemFinderHighlightClicked += WindowController_OnProjectItemFinderHighlightClicked;
            WindowController.OnWindowProjectItemFinderEraseClicked += WindowController_OnWindowProjectItemFinderEraseClicked;
            WindowController.OnWindowProjectItemFinderBOMClicked += WindowController_OnWindowProjectItemFinderBOMClicked;
            WindowController.OnWindowProjectItemFinderFinishesChanged +=
                WindowController_OnWindowProjectItemFinderFinishesChanged;
            WindowController.OnWindowProjectItemFinderReplaceClicked +=
                WindowController_OnWindowProjectItemFinderReplaceClicked;
            try
            {
                WindowController.RunProjectItemFinder(PELRIMEXRevitInterfaceController.RevitHandle, objProject, new RevitItemFinderController());
            }
            finally
            {
                WindowController.OnProjectItemFinderHighlightClicked -= WindowController_OnProjectItemFinderHighlightClicked;
                WindowController.OnWindowProjectItemFinderEraseClicked -= WindowController_OnWindowProjectItemFinderEraseClicked;
                WindowController.OnWindowProjectItemFinderBOMClicked -= WindowController_OnWindowProjectItemFinderBOMClicked;
                WindowController.OnWindowProjectItemFinderFinishesChanged -=
                    WindowController_OnWindowProjectItemFinderFinishesChanged;
                WindowController.OnWindowProjectItemFinderReplaceClicked -=
                    WindowController_OnWindowProjectItemFinderReplaceClicked;

            }
           
            // Succeeded is returned whenever the window returns normally; an exception from the
            // window still propagates, after the handlers are detached.
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns false with a null product when the insert dialog is cancelled. Otherwise the out
        /// product is set before replacing, so it holds the chosen product even when ReplaceItems
        /// then reports failure.
        /// </summary>
        private static bool WindowController_OnWindowProjectItemFinderReplaceClicked(IntPtr iParentHwnd, out PELRIMEXProduct objReplaceWithProduct, PELRIMEXProduct[] arrProductsToReplace)
        {
            objReplaceWithProduct = null;

            AModelProductGraphic objNewItem;
            if (!PELRIMEXInsertController.ShowFullInsert(iParentHwnd, out objNewItem))
                return false;

            objReplaceWithProduct = objNewItem.ToPELRIMEXProduct();

            return ReplaceItems(arrProductsToReplace, objNewItem);
        }

        private static bool ReplaceItems(PELRIMEXProduct[] arrProductsToReplace, AModelProductGraphic objReplaceWithProduct)
        {
            // Each ReplaceItem commits its own transactions inside this group. If any item fails,
            // RollBack undoes every earlier item as well; for three items where the second fails,
            // the first item's delete and insert are undone too. On success, Assimilate merges
            // them into one undo step.
            using (TransactionGroup g = new TransactionGroup(_objCurrentDoc))
            {
                g.Start("Replace Items");
                foreach (PELRIMEXProduct objPelrimexProduct in arrProductsToReplace)
                {
                    if (!ReplaceItem(objPelrimexProduct, objReplaceWithProduct))
                    {
                        g.RollBack();
                        return false;
                    }
                }

                g.Assimilate();
            }

            return true;
        }

        /// <summary>
        /// Handles are element ids stored as text; a handle that does not parse, or that no
        /// longer points to a family instance, fails the whole batch.
        /// </summary>
        private static bool ReplaceItem(PELRIMEXProduct objProductToReplace, AModelProductGraphic objReplaceWithProduct)
        {
            int iHandle;
            if (!Int32.TryParse(objProductToReplace.Handle, out iHandle))
                return false;

            ElementId objId = new ElementId(iHandle);
            FamilyInstance objOldFamilyInstance = _objCurrentDoc.GetElement(objId) as FamilyInstance;
            if (objOldFamilyInstance == null)
                return false;

            // All placement data is read before the delete below, because the old instance cannot
            // be queried once it is gone.
            Transform objTransform = objOldFamilyInstance.GetTransform();
            ElementId objPhaseCreatedId = objOldFamilyInstance.CreatedPhaseId;
            ElementId objPhaseDemolishedId = objOldFamilyInstance.DemolishedPhaseId;

            WorksetId objWorksetId = objOldFamilyInstance.WorksetId;
            // This is the point location's rotation about the vertical axis; DoInsert applies it
            // again to the new instance.
            double dRotate = (objOldFamilyInstance.Location as LocationPoint).Rotation;

            ElementId objLevelId = objOldFamilyInstance.LevelId;

            using (Transaction tr = new Transaction(_objCurrentDoc))
            {
                tr.Start("Replace jaldefen items - delete old instance");

                // The delete is committed before the insert runs. If the insert then fails, the
                // false result makes ReplaceItems roll back the group, which restores the deleted
                // instance.
                _objCurrentDoc.Delete(objOldFamilyInstance.Id);
                tr.Commit();
            }

            ElementId objFamilyInstanceId = DoInsert(_objUIApplication, objTransform, objReplaceWithProduct, objPhaseCreatedId, objPhaseDemolishedId, objWorksetId, dRotate, objLevelId);
            if (objFamilyInstanceId == ElementId.InvalidElementId)
                return false;

            // The product now points at the new element, so later erase or highlight clicks find
            // the replacement rather than the deleted id.
            objProductToReplace.SetHandle(objFamilyInstanceId.IntegerValue.ToString());

            return true;
        }

        private static ElementId DoInsert(UIApplication objUIApplication, Transform objTransform, AModelProductGraphic objModelProductGraphic, ElementId objPhaseCreatedId, ElementId objPhaseDemolishedId, WorksetId objWorksetId, double dRotate, ElementId objLevelId)
        {
            // When the old level id does not resolve to a Level, the active view's generating
            // level is used instead.
            Level objLevel = _objCurrentDoc.GetElement(objLevelId) as Level;
            if (objLevel == null)
                objLevel = _objCurrentDoc.ActiveView.GenLevel;
            
            XYZ objBasisZ;
            // A zero-length Z basis cannot be normalised, so the world Z axis is used as the
            // measuring normal.
            if (!objTransform.BasisZ.IsZeroLength())
                objBasisZ = objTransform.BasisZ.Normalize();
            else
                objBasisZ = XYZ.BasisZ;

            // For an unmirrored frame, Y lies a quarter turn from X about Z. A mirrored one, for
            // example X (1,0,0), Y (0,-1,0), Z (0,0,1), has determinant -1 and an angle of 3π/2,
            // so both tests pass and the instance is mirrored after placement.
            double dAngleBasisY = objTransform.BasisX.AngleOnPlaneTo(objTransform.BasisY, objBasisZ);
            double dDeterminant = objTransform.Determinant;
            bool bMirrorIt = (dDeterminant < 0) && (dAngleBasisY > (Math.PI/2.0));

            // Z is made relative to the level, because the family is placed on objLevel; an origin
            // at Z 13.0 on a level at elevation 10.0 gives an insert Z of 3.0 in internal units.
            PELRIMEXFamilyController.XYZInsert objXYZInsert = new PELRIMEXFamilyController.XYZInsert(new XYZ(
                                                                                               objTransform.Origin.X,
                                                                                               objTransform.Origin.Y,
                                                                                               objTransform.Origin.Z - objLevel.ProjectElevation), 1, 1);

            // This path in the system temp folder is used only by the DWG-as-family branch.
            string strFileNameTemp = System.IO.Path.Combine(System.IO.Path.GetTempPath(), RALMETEC_Fields_Family.JALDEFEN_RALMETEC_TEMP_FAMILY + ".rfa");

            FamilyInstance objFamilyInstance = null;
            FamilySymbol objFamilySymbol = null;
            PELRIMEXFamilyController objPELRIMEXFamilyController = new PELRIMEXFamilyController();
            int iFoundSymbolCounter = 0;

            // RFA graphics are loaded as native families. Any other non-null graphic goes through
            // the DWG import as ModelProductGraphicDWG2D3D, and a null graphic yields
            // InvalidElementId.
            if (objModelProductGraphic is ModelProductGraphicRFA)
            {
                string strRFAFile = ((ModelProductGraphicRFA)objModelProductGraphic).GetFullFilename();
                objPELRIMEXFamilyController.InsertNativeFamily(objUIApplication, (ModelProductGraphicRFA)objModelProductGraphic, strRFAFile, objXYZInsert, ref objFamilyInstance, ref objFamilySymbol, ref iFoundSymbolCounter, PELRIMEXFamilyController.FamilyInsertMode.kInsertModePELRIMEXImport, objLevel);
            }
            else if (objModelProductGraphic != null)
            {
                string strFamilyTemplateFileName = PELRIMEXFamilyController.GetFamilyTemplateName(objUIApplication);

                objPELRIMEXFamilyController.InsertDWGAsFamily(strFileNameTemp, objUIApplication, (ModelProductGraphicDWG2D3D)objModelProductGraphic, objModelProductGraphic.ToPELRIMEXProduct(), strFamilyTemplateFileName, objXYZInsert, ref objFamilyInstance, ref objFamilySymbol, PELRIMEXFamilyController.FamilyInsertMode.kInsertModePELRIMEXImport, objLevel);
            }
            else
            {
                return ElementId.InvalidElementId;
            }

            // A failed load leaves no instance, and ReplaceItem treats the invalid id as a failed
            // item.
            if (objFamilyInstance == null)
                return ElementId.InvalidElementId;

            //phase
            // Begin update phase here
            using (Transaction tr = new Transaction(_objCurrentDoc))
            {
                tr.Start("Set data to jaldefen element");
                // Phases and workset are copied from the deleted instance; the workset is set only
                // when the instance exposes that parameter.
                objFamilyInstance.CreatedPhaseId = objPhaseCreatedId;
                objFamilyInstance.DemolishedPhaseId = objPhaseDemolishedId;

                Parameter parameter = objFamilyInstance.get_Parameter(BuiltInParameter.ELEM_PARTITION_PARAM);
                if (parameter != null)
                {
                    parameter.Set(objWorksetId.IntegerValue);
                }

                //transformo
                Line objAxis = Line.CreateBound(objXYZInsert._location, objXYZInsert._location + new XYZ(0d, 0d, 1d));
                // The axis is vertical through the insertion point, so only the plan orientation
                // changes and the position stays where it was inserted.
                ElementTransformUtils.RotateElement(_objCurrentDoc, objFamilyInstance.Id, objAxis, dRotate);

                // SetFlips receives bMirrorIt by reference and may change it, so the mirror step
                // below depends on its result.
                PELRIMEXImportExportController.SetFlips(_objCurrentDoc, objTransform, ref objFamilyInstance, ref bMirrorIt);

                tr.Commit();
            }

            // Product owner data is stored on the instance before any mirroring.
            PELRIMEXExtensibleStorageController.SetExtensibleStorage(objFamilyInstance,
                                                                objModelProductGraphic.ProductOwner);
            
            
            // The instance is reflected across the vertical plane with normal X through the
            // insertion point, and the original is then deleted, so one instance remains.
            if (bMirrorIt)
            {
                using (Transaction t = new Transaction(_objCurrentDoc))
                {
                    t.Start("Mirror jaldefen element");

                    ElementSet objElementSet = new ElementSet();
                    objElementSet.Insert(objFamilyInstance);

                    Line objMirrorLine =
                        Line.CreateBound(objXYZInsert._location,
                            objXYZInsert._location + XYZ.BasisY * 10.0d);
                    //Left Reflection Plane
                    Plane objReflectionPlane = new Plane(XYZ.BasisX, objXYZInsert._location);
                    ElementTransformUtils.MirrorElement(_objCurrentDoc, objFamilyInstance.Id, objReflectionPlane);
                    _objCurrentDoc.Delete(objFamilyInstance.Id);
                    // the mirrored copy is the newest instance in the document; its id is the one handed back
                    objFamilyInstance = new FilteredElementCollector(_objCurrentDoc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().OrderBy(fi => fi.Id.IntegerValue).Last();
                    t.Commit();
                }
                

            }

            // The id is that of the mirrored copy when mirroring ran, and of the inserted instance
            // otherwise.
            return objFamilyInstance.Id;

        }

        /// <summary>
        /// All finish saves form one undo step. Any exception rolls them all back and is swallowed,
        /// so the window receives no error.
        /// </summary>
        private static void WindowController_OnWindowProjectItemFinderFinishesChanged(List<ModelFinishedProduct> lstFinishedProducts)
        {
            using (TransactionGroup tr = new TransactionGroup(_objCurrentDoc))
            {
                try
                {
                    tr.Start("Apply Finishes");
                    foreach (ModelFinishedProduct objFinishedProduct in lstFinishedProducts)
                    {
                        PELRIMEXFinishesController.SaveFinishesChange(_objCurrentDoc, objFinishedProduct);
                    }
                    tr.Assimilate();
                }
                catch (Exception)
                {
                    tr.RollBack();
                }
            }

        }

        /// <summary>
        /// The final flag is true only for professional or trial editions; the handler always
        /// reports success.
        /// </summary>
        private static bool WindowController_OnWindowProjectItemFinderBOMClicked(IntPtr iParentHwnd, PELRIMEXProject objSelectionProject)
        {
            WindowController.RunQuickSchedule(iParentHwnd, objSelectionProject, _objCurrentDoc.Title,
                                                                  PELRIMEXMainApplication.IsProfessional() ||
                                                                  PELRIMEXMainApplication.IsTrial());
            return true;
        }

        /// <summary>
        /// Ids are collected first so every element is deleted in one transaction; a handle
        /// that does not convert, or a failed delete, returns false and leaves the model unchanged.
        /// </summary>
        private static bool WindowController_OnWindowProjectItemFinderEraseClicked(IntPtr iParentHwnd, PELRIMEXProduct[] arrProductsToErase)
        {
           
            try
            {
                List<ElementId> lstItemsToDelete = new List<ElementId>();

                foreach (PELRIMEXProduct p in arrProductsToErase)
                {
                    int iId = Convert.ToInt32(p.Handle);
                    lstItemsToDelete.Add(new ElementId(iId));

                }

                using (var tr = new Transaction(_objCurrentDoc, "Erase Items"))
                {
                    tr.Start();

                    _objCurrentDoc.Delete(lstItemsToDelete);

                    tr.Commit();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Every family instance in the document is collected once, and each product handle is
        /// matched against it by integer id. Handles with no matching family instance are simply
        /// left out of the selection.
        /// </summary>
        private static void WindowController_OnProjectItemFinderHighlightClicked(IntPtr iParentHwnd, PELRIMEXProduct[] arrProductsToHighlight)
        {

            List<Element> lstElements = new List<Element>();
            FilteredElementCollector collector = new FilteredElementCollector(_objCurrentDoc);
            lstElements.AddRange(collector.OfClass(typeof(FamilyInstance)).ToElements());

            SelElementSet setElements = SelElementSet.Create();
            foreach (PELRIMEXProduct p in arrProductsToHighlight)
            {
                foreach (Element e in lstElements)
                {
                    int iId = Convert.ToInt32(p.Handle);
                    if (e.Id.IntegerValue ==iId)
                    {
                        setElements.Add(e);
                        break;
                    }
                }
            }
            using (var tr = new Transaction(_objCurrentDoc, "Highlight Items"))
            {
                tr.Start();

                // The assignment replaces the current selection as a whole, so an empty product
                // array clears it.
                _objUIApplication.ActiveUIDocument.Selection.Elements = setElements;

                tr.Commit();
            }
           
        }
    }
}
