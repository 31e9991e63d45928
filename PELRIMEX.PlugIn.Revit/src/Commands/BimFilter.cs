/*
 * Builds a filter list from the active Revit document and shows it in a modal window. Execute
 * checks the license tier, creates the view model, and fills it through InitializeItems. It then
 * sets the Revit main window as owner of both the window and the view model before showing it.
 * InitializeItems gathers family instances and spatial elements. It turns each room, area and
 * family instance into one row tagged with a kind, workset, site, level and name. Any exception is
 * logged and shown in a message box, and the command returns Failed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.UI;
using PELRIMEX.Interface.UI.ViewModel;
using PELRIMEX.IO.File.Data;
using PELRIMEX.Interface.Model;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.MEP.Calculation;
using PELRIMEX.PlugIn.Revit.MEP.Calculation.Validators.Validation;
using PELRIMEX.PlugIn.Revit.Utils;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELRIMEX.PlugIn.Revit.Commands
{
    [Transaction(TransactionMode.Manual)]
    public class BimFilter : IExternalCommand
    {
        /// <summary>
        /// Adds rows to the passed view model in place; the ref parameter is never reassigned.
        /// Family instances are collected before spatial elements, so their rows come first, and
        /// each element yields at most one row.
        /// </summary>
        private void InitializeItems(ExternalCommandData revit, Autodesk.Revit.DB.Document currentDocument, ref MainWinBimFilVM viewModelBimFilter)
        {
            List<Element> allElements = new List<Element>();
            allElements.AddRange(new FilteredElementCollector(currentDocument).OfClass(typeof(FamilyInstance)).ToElements());
            allElements.AddRange(new FilteredElementCollector(currentDocument).OfClass(typeof(SpatialElement)).ToElements());

            foreach (var element in allElements)
            {
                // Spatial elements that are neither Area nor Room, such as MEP spaces, are skipped
                // here, while every family instance passes.
                if (element is Area || element is Room || element is FamilyInstance)
                {
                    // The element's own name fills the last constructor argument, whatever kind of
                    // element it is.
                    string roomName = element.Name;
                    // "-" stands for "none" in the level, site and workset columns whenever no
                    // value is found.
                    string levelName = "-";
                    if (element.LevelId != Autodesk.Revit.DB.ElementId.InvalidElementId)
                    {
                        var level = currentDocument.GetElement(element.LevelId) as Autodesk.Revit.DB.Level;
                        if (level != null)
                        {
                            levelName = level.Name;
                        }
                    }

                    // Categories not matched below stay Other; for example, a furniture instance
                    // becomes Other while a door instance becomes Door.
                    var bimFilItemType = BimFilItem_TYPE.Other;
                    // Built-in categories have ids equal to their BuiltInCategory values, so
                    // casting the integer id gives the enum to switch on.
                    var category = (Autodesk.Revit.DB.BuiltInCategory)element.Category.Id.IntegerValue;
                    switch (category)
                    {
                        case Autodesk.Revit.DB.BuiltInCategory.OST_Doors:
                            bimFilItemType = BimFilItem_TYPE.Door;
                            break;
                        case Autodesk.Revit.DB.BuiltInCategory.OST_Windows:
                            bimFilItemType = BimFilItem_TYPE.Window;
                            break;
                        case Autodesk.Revit.DB.BuiltInCategory.OST_Walls:
                            bimFilItemType = BimFilItem_TYPE.Wall;
                            break;
                        case Autodesk.Revit.DB.BuiltInCategory.OST_Areas:
                            bimFilItemType = BimFilItem_TYPE.Area;
                            break;
                        case Autodesk.Revit.DB.BuiltInCategory.OST_Rooms:
                            bimFilItemType = BimFilItem_TYPE.Room;
                            break;
                        case Autodesk.Revit.DB.BuiltInCategory.OST_StructuralColumns:
                            bimFilItemType = BimFilItem_TYPE.Column;
                            break;
                        case Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming:
                            bimFilItemType = BimFilItem_TYPE.Beam;
                            break;
                    }

                    IList<PELRIMEX.Interface.Model.Site> sites = new List<PELRIMEX.Interface.Model.Site>();
                    CreationHelperUtils.InitializeValues(revit);
                    // Helper values are initialized and the site list is reloaded from extensible
                    // storage once for each element, before its site is looked up.
                    PELRIMEXRevitDocumentUtils.LoadSiteExtensibleStorage(ref sites);

                    string siteName = "-";
                    // The first site whose ElementsIds holds this element's id wins, so an element
                    // listed in two sites shows only the earlier one.
                    foreach (PELRIMEX.Interface.Model.Site item in sites)
                    {
                        if (item.ElementsIds.Contains(element.Id))
                        {
                            siteName = item.Name;
                            break;
                        }
                    }

                    String worksetName = "-";
                    Autodesk.Revit.DB.WorksetTable worksetTable = currentDocument.GetWorksetTable();
                    // The name is kept only for user worksets; elements with no workset id, or in
                    // family, view or standard worksets, keep "-".
                    if (element.WorksetId != Autodesk.Revit.DB.WorksetId.InvalidWorksetId)
                    {
                        var workset = worksetTable.GetWorkset(element.WorksetId);
                        if (workset.Kind == WorksetKind.UserWorkset)
                        {
                            worksetName = workset.Name;
                        }
                    }

                    var bimFilterItem = new Interface.Model.BimFilItem(bimFilItemType, worksetName, siteName, levelName, roomName);

                    // Only family instances carry a product object; if the conversion returns
                    // null, ObjItem is left unset and the row stays without a product.
                    if (element is FamilyInstance)
                    {
                        var familyInstance = element as FamilyInstance;
                        PELRIMEXProduct selectedProduct = PELRIMEXFamilyController.FamilyInstanceToProduct(familyInstance);

                        if (selectedProduct != null)
                        {
                            bimFilterItem.ObjItem = selectedProduct;
                        }
                    }

                    viewModelBimFilter.AddBimFilItem(bimFilterItem);
                }
            }
        }

        public Result Execute(ExternalCommandData revit, ref string message, ElementSet elements)
        {
            try
            {
                // Free-tier users get the upgrade prompt, and the command ends without reading the
                // document.
                if (PELRIMEXMainApplication.IsFree())
                {
                    PELRIMEX.Interface.UI.WindowController.ShowUpgradeToPROMessage(PELRIMEXRevitInterfaceController.RevitHandle, PELRIMEXMainApplication.GetProductSingleName(), "CMDBIMFILTER", PELRIMEXActivatorSetting.ActivateTrial);
                    return Result.Cancelled;
                }

                var view = new WindowBimFilter();
                var viewModelBimFilter = new MainWinBimFilVM(DialogMode.Normal);
                // Professional and trial users both get the flag set; other non-free tiers get
                // false.
                viewModelBimFilter.IsProfessionalOrTrial = (PELRIMEXMainApplication.IsProfessional() || PELRIMEXMainApplication.IsTrial());
                Autodesk.Revit.DB.Document currentDocument = revit.Application.ActiveUIDocument.Document;
                // Rows are loaded before the window is wired and shown, so the list is already
                // full when the dialog opens.
                this.InitializeItems(revit, currentDocument, ref viewModelBimFilter);

                viewModelBimFilter.DlgCurrentBimFilter = view;
                // The interop helper makes Revit's main window the owner of the WPF window, so the
                // dialog stays tied to it; the view model keeps the same handle.
                var helper = new System.Windows.Interop.WindowInteropHelper(view);
                helper.Owner = PELRIMEXRevitInterfaceController.RevitHandle;
                viewModelBimFilter.WinOwner = PELRIMEXRevitInterfaceController.RevitHandle;

                // ShowDialog blocks until the window closes, and its result is ignored; the
                // command always reports Cancelled afterwards.
                view.ShowDialog();
                return Result.Cancelled;
            }
            catch (Exception error)
            {
                // Any exception from collecting elements or from the dialog ends up here: it is
                // logged with details, and the user sees only its message.
                ServiceLogger.LogMessage(string.Format(" *** CRITICAL ERROR: The BIM FILTER command has encountered an unexpected error. See details below"));
                ServiceLogger.LogError(error);

                MessageBox.Show(String.Format("The current command has encountered an unexpected error. Please try again or contact the jaldefen support team at support@vendor.example if this error persists.{0}{0}Details: {1}", "\n", error.Message), "Unexpected Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return Result.Failed;
            }
        }
    }
}
