/*
 * Reads and writes finish data kept in extensible storage on Revit family instances. The load
 * overloads walk an element array or id list, recursing into groups, and build one
 * ModelFinishedProduct for each family instance that has both a part number and a line, skipping
 * duplicates. ManageFinishes stores the active document in a static field, then passes
 * DoSelectOptions as a callback to the common execute routine. DoSelectOptions shows the options
 * window and writes each changed product back through SaveFinishesChange inside one transaction
 * group. DoSelectOptions depends on ManageFinishes having set the document first.
 */
using System;
using System.Collections.Generic;
using PELRIMEX.Common.Interface.Models;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Interface.UI;
using PELRIMEX.Core.FinishedProduct;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public class PELRIMEXFinishesController
    {
        /// <summary>
        /// Set by ManageFinishes and read by DoSelectOptions; it stays null until ManageFinishes
        /// has run.
        /// </summary>
        static Document _objCurrentDocument;


        /// <summary>
        /// Returns null when the part number or line field is missing. The element id, as an
        /// integer string, becomes the product handle that SaveFinishesChange later parses back.
        /// </summary>
        public static ModelFinishedProduct GetFinishedProduct(FamilyInstance objFamilyInstance)
        {
            string strElementId = objFamilyInstance.Id.IntegerValue.ToString();
            string strPELRIMEXPartNumber = string.Empty;
            string strPELRIMEXLine = string.Empty;
            string strPELRIMEXFinish = string.Empty;

            if (!PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_PartNumber, ref strPELRIMEXPartNumber))
            {
                return null;
            }

            if (!PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_Line_GUID, ref strPELRIMEXLine))
            {
                return null;
            }

            // The return value is ignored, so the finish codes are optional and stay an empty
            // string when the field is absent.
            PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_FinishesCodes, ref strPELRIMEXFinish);

            return ModelFinishedProduct.GetFinishedProduct(strElementId, strPELRIMEXPartNumber, strPELRIMEXLine, strPELRIMEXFinish);
        }

        public static void LoadExistingProductList(Document curDoc, ElementArray elArr, List<ModelFinishedProduct> lstProductsToLoad, ElementSet lstElementsToLoad)
        {
            foreach (Element objElement in elArr)
            {
                LoadExistingProductList(curDoc, objElement, lstProductsToLoad, lstElementsToLoad);
            }
        }

        public static void LoadExistingProductList(Document curDoc, IList<ElementId> lstElementIds, List<ModelFinishedProduct> lstProductsToLoad, ElementSet lstElementsToLoad)
        {
            foreach (ElementId objId in lstElementIds)
            {
                LoadExistingProductList(curDoc, curDoc.GetElement(objId), lstProductsToLoad, lstElementsToLoad);
            }
        }

        /// <summary>
        /// A group is resolved through the id overload, which calls back here for each member, so
        /// nested groups are reached as well. Elements that are neither groups nor family instances
        /// are skipped.
        /// </summary>
        public static void LoadExistingProductList(Document curDoc, Element objElement, List<ModelFinishedProduct> lstProductsToLoad, ElementSet lstElementsToLoad)
        {
            if (objElement is Group)
            {
                Group objGrp = objElement as Group;
                //Need to recall for items inside groups
                LoadExistingProductList(curDoc, objGrp.GetMemberIds(), lstProductsToLoad, lstElementsToLoad);
                return;
            }

            if (objElement is FamilyInstance)
            {
                // An exception while reading storage or building the product skips only this
                // element, and the rest of the walk continues.
                try
                {
                    ModelFinishedProduct objProduct = GetFinishedProduct(objElement as FamilyInstance);

                    if (objProduct != null)
                    {
                        // The same instance can be reached twice, for example when it is selected
                        // directly and also through its group. This check adds it once and grows
                        // both collections together.
                        if (!lstElementsToLoad.Contains(objElement))
                        {
                            lstProductsToLoad.Add(objProduct);
                            lstElementsToLoad.Insert(objElement);
                        }
                    }
                }
                catch (Exception)
                {
                    //Do nothing
                }
            }
        }

        public static Autodesk.Revit.UI.Result ManageFinishes(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            //Get Current Revit Document
            PELRIMEXRevitInterfaceController.RefreshRevitWindow();
            _objCurrentDocument = revit.Application.ActiveUIDocument.Document;

            return PELRIMEXCommonController.Execute(revit, new PELRIMEXCommonController.GetProjectCompleted(DoSelectOptions));
        }

        public static void SaveFinishesChange(Document objRevitDocument, ModelFinishedProduct oProd)
        {
            // An unchanged product returns before any transaction is opened, so it leaves nothing
            // in the document's history.
            if (!oProd.Changed) { return; }

            string strElementId = oProd.Handle;
            string strFinish = oProd.ToString(false, false);
            string strLine = oProd.GenerateStringIdentifier(false);
            // The full part number is the base part number followed by the finish string, with the
            // "@*@" and "|" markers removed.
            string strFullPartNumber = oProd.Product.PartNumber + strFinish;
            strFullPartNumber = strFullPartNumber.Replace("@*@", "");
            strFullPartNumber = strFullPartNumber.Replace("|", "");

            // The handle is the integer id written by GetFinishedProduct. A non-numeric handle
            // makes Convert.ToInt32 throw, and DoSelectOptions catches that.
            ElementId elementId = new ElementId(Convert.ToInt32(strElementId));
            FamilyInstance objFamInst = objRevitDocument.GetElement(elementId) as FamilyInstance;

            using (Transaction objTrans = new Transaction(objRevitDocument))
            {
                objTrans.Start("Step 1 - Apply Finish");

                // If the id no longer resolves to a family instance, the transaction still starts
                // and commits with no change.
                if (objFamInst != null)
                {
                    Element objElement = objFamInst;
                    PELRIMEXExtensibleStorageController.SetField(ref objElement, StorageFields.OFCD_Finishes, strFinish);
                    PELRIMEXExtensibleStorageController.SetField(ref objElement, StorageFields.OFCD_FinishesCodes, strLine);
                    PELRIMEXExtensibleStorageController.SetField(ref objElement, StorageFields.OFCD_FullPartNumber, strFullPartNumber);
                    Parameter objParam = objFamInst.LookupParameter("OFCD_Full_Part_Number");
                    // Keeps the shared parameter in step with the full part number in storage.
                    if (objParam != null)
                    {
                        objParam.Set(strFullPartNumber);
                    }
                }

                objTrans.Commit();
            }
        }

        private static Autodesk.Revit.UI.Result DoSelectOptions(PELRIMEXProject objProject, List<ModelFinishedProduct> lstProd)
        {
            // When the window reports false, the document is left untouched and the command
            // returns Cancelled.
            if (!WindowController.RunSelectOptionsWindow(PELRIMEXRevitInterfaceController.RevitHandle, objProject, ref lstProd)) { return Autodesk.Revit.UI.Result.Cancelled; }

            using (TransactionGroup transGrp = new TransactionGroup(_objCurrentDocument))
            {
                try
                {
                    transGrp.Start("Applying Finishes");

                    foreach (ModelFinishedProduct oProd in lstProd)
                    {
                        SaveFinishesChange(_objCurrentDocument, oProd);
                    }

                    // Assimilate merges the per-product transactions into one undo entry named
                    // "Applying Finishes".
                    transGrp.Assimilate();

                    return Autodesk.Revit.UI.Result.Succeeded;
                }
                catch (Exception ex)
                {
                    // Rolling back the group undoes the transactions already committed for earlier
                    // products. A failure on one product therefore leaves none of the finishes
                    // applied.
                    transGrp.RollBack();
                    ServiceLogger.LogMessage("*** ERROR trying to apply finish options to the selected items. See details below");
                    ServiceLogger.LogError(ex);

                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
        }
    }
}
