/*
 * Connects the PELRIMEX plug-in to the active Revit document. It turns user picks or a filter
 * dialog into lists of linked element ids and totals their areas or dimension values. It reads and
 * writes FSR parameter and site data in the project information element's extensible storage, and
 * lists views, levels and phases. It also converts Revit unit settings and foot- or radian-based
 * values into PELRIMEX units, and builds a product project per document. Most methods reach the
 * document through CreationHelperUtils.ObjRevit.Application, and the three linked-object methods
 * share one sequence: optional selection replaces the links, the links are totalled, ids with no
 * element are pruned, and a cancelled pick yields 0.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Core.Entities;
using PELRIMEX.Core.Utilities;
using PELRIMEX.Interface.Model;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Interface.Model.FSR.FunctionCompiler;
using PELRIMEX.Interface.UI;
using PELRIMEX.Interface.UI.ViewModel;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Util;
using PELRIMEX.PlugIn.Revit.Controllers;
using PELRIMEX.PlugIn.Revit.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    /// <summary>
    /// Holds only static members; its one piece of state is the project cache below, which lasts as
    /// long as the type is loaded and is shared by every document.
    /// </summary>
    public class PELRIMEXRevitDocumentUtils
    {
        /// <summary>
        /// Caches the project built from each document, keyed by the document's PathName with case
        /// ignored, so paths differing only in letter case share one entry. GetProjectFromDocument
        /// fills it and serves from it unless forced; no shown code removes entries.
        /// </summary>
        private static Dictionary<string, PELRIMEXProject> _mapProjectVSDocuments = new Dictionary<string, PELRIMEXProject>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Sums the areas of the Area elements linked to the parameter. If SelectObjects is true,
        /// the user picks new areas first. Linked ids whose elements no longer exist are
        /// pruned from the model as a side effect.
        /// </summary>
        public static void GetAreaByLinkedObjects(ParameterModel paramModel, bool SelectObjects, out double ret)
        {
            UIApplication objApp;
            Document objDocument;

            try
            {
                objApp = CreationHelperUtils.ObjRevit.Application;
                objDocument = objApp.ActiveUIDocument.Document;

                // When the user cancels, PickObjects throws before the Clear below runs, so a
                // cancelled pick leaves the earlier links in place and the catch returns 0.
                if (SelectObjects)
                {
                    Selection selection = objApp.ActiveUIDocument.Selection;
                    IList<Reference> selRefs = selection.PickObjects(ObjectType.Element,
                        new AreaSelectionFilter(), Resources.msgSelectAreas);

                    // A pick replaces the previous link set outright rather than adding to it.
                    paramModel.LstObjectIdLinked.Clear();
                    foreach (Reference r in selRefs)
                    {
                        paramModel.LstObjectIdLinked.Add(r.ElementId);
                    }
                }

                // Get amount from Revit Areas linked.
                double dAreaTotal = 0.0;

                // Stale ids are gathered first and removed after the loop, for the reason
                // given at the removal step.
                List<object> lstObjIdToRemove = new List<object>();
                // With SelectObjects false this loop works from links stored earlier, so a total
                // can be recomputed without user interaction. Elements that exist but are not
                // Areas add nothing and stay in the list.
                foreach (ElementId objElementId in paramModel.LstObjectIdLinked)
                {
                    Autodesk.Revit.DB.Element dbElem = objDocument.GetElement(objElementId);
                    // A missing element is only marked here; the cast to Area below yields null
                    // for it, so it adds nothing to the sum.
                    if (dbElem == null)
                    {
                        lstObjIdToRemove.Add(objElementId);
                    }
                    Area objArea = dbElem as Area;
                    if (objArea != null)
                    {
                        // Areas are summed in Revit's internal units before any conversion, so
                        // TransformUnit runs once on the total; for example, areas of 100 and 50
                        // pass 150 to it.
                        dAreaTotal += objArea.Area;
                    }
                }
                // Remove not existed ElementsId
                foreach (var od in lstObjIdToRemove)
                {
                    // Removing only after the loop keeps the list unchanged while the foreach
                    // above enumerates it.
                    paramModel.LstObjectIdLinked.Remove(od);
                }

                // ret carries only the converted sum; the stored links were already updated in
                // place.
                ret = paramModel.TransformUnit(dAreaTotal);
            }
            catch (Exception ex)
            {
                // The cancel exception is recognised by its full type name, compared with case
                // ignored, so pressing Escape during the pick returns 0 without any message box.
                Type t = ex.GetType();
                if (t.FullName.Equals("Autodesk.Revit.Exceptions.OperationCanceledException", StringComparison.CurrentCultureIgnoreCase))
                {
                    ret = 0.0;
                    return;
                }
                // Any other failure, whether from picking, reading elements or converting, is
                // shown as a warning with the exception text and also yields 0.
                System.Windows.Forms.MessageBox.Show(string.Format(Resources.msgSelectionInvalid, ex.Message), Resources.msgSelectionInvalidTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ret = 0.0;
            }
        }

        /// <summary>
        /// Repeats the pick, total and prune steps of GetAreaByLinkedObjects, but filters with
        /// DimensionSelectionFilter and sums the measured value of each linked Dimension. Cancel
        /// and error handling return 0 in the same way.
        /// </summary>
        public static void GetDimensionByLinkedObjects(ParameterModel paramModel, bool SelectObjects, out double ret)
        {
            UIApplication objApp;
            Document objDocument;

            try
            {
                objApp = CreationHelperUtils.ObjRevit.Application;
                objDocument = objApp.ActiveUIDocument.Document;

                // As with areas, a cancelled pick throws before the Clear, so the previous
                // dimension links survive.
                if (SelectObjects)
                {
                    Selection selection = objApp.ActiveUIDocument.Selection;
                    IList<Reference> selRefs = selection.PickObjects(ObjectType.Element,
                        new DimensionSelectionFilter(), Resources.msgSelectDimensions);

                    paramModel.LstObjectIdLinked.Clear();
                    foreach (Reference r in selRefs)
                    {
                        paramModel.LstObjectIdLinked.Add(r.ElementId);
                    }
                }

                // Get amount from Revit Dimensions linked.
                double dDimensionTotal = 0.0;

                List<object> lstObjIdToRemove = new List<object>();
                foreach (ElementId objElementId in paramModel.LstObjectIdLinked)
                {
                    Autodesk.Revit.DB.Element dbElem = objDocument.GetElement(objElementId);
                    if (dbElem == null)
                    {
                        lstObjIdToRemove.Add(objElementId);
                    }
                    Autodesk.Revit.DB.Dimension objDimension = dbElem as Autodesk.Revit.DB.Dimension;
                    if (objDimension != null)
                    {
                        // Elements that are not Dimension are skipped; the values are summed in
                        // Revit's internal length units.
                        dDimensionTotal += objDimension.Value.Value;
                    }
                }
                // Remove not existed ElementsId
                foreach (var od in lstObjIdToRemove)
                {
                    paramModel.LstObjectIdLinked.Remove(od);
                }

                // For example, linked dimensions measuring 2.0 and 3.5 sum to 5.5 before
                // TransformUnit converts it.
                ret = paramModel.TransformUnit(dDimensionTotal);
            }
            catch (Exception ex)
            {
                Type t = ex.GetType();
                if (t.FullName.Equals("Autodesk.Revit.Exceptions.OperationCanceledException", StringComparison.CurrentCultureIgnoreCase))
                {
                    ret = 0.0;
                    return;
                }
                System.Windows.Forms.MessageBox.Show(string.Format(Resources.msgSelectionInvalid, ex.Message), Resources.msgSelectionInvalidTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ret = 0.0;
            }
        }

        /// <summary>
        /// Uses a filter dialog instead of a direct pick. When SelectObjects is true, every Area in
        /// the document is listed in WindowBimFilter with its zone, site, level and name, and the
        /// areas left in the dialog's filtered list become the new links. Totalling, pruning and
        /// cancel handling then match GetAreaByLinkedObjects.
        /// </summary>
        public static void GetBimFilterByLinkedObjects(ParameterModel paramModel, bool SelectObjects, out double ret)
        {
            try
            {
                Document doc = CreationHelperUtils.ObjRevit.Application.ActiveUIDocument.Document;
                if (SelectObjects)
                {
                    WindowBimFilter objSelector = new WindowBimFilter();
                    // Creates viewmodel for the form, use dialog mode as the rule form it's okay to show empty lists
                    MainWinBimFilVM dialogVM = new MainWinBimFilVM(DialogMode.Get_Area)
                    {
                        IsProfessionalOrTrial = PELRIMEXMainApplication.IsProfessional() || PELRIMEXMainApplication.IsTrial()
                    };

                    // Source Items ********************************
                    List<Autodesk.Revit.DB.Element> lstElements = new List<Element>();
                    FilteredElementCollector collector = new FilteredElementCollector(doc);
                    // The SpatialElement class filter returns areas together with other spatial
                    // elements; the checks below keep only Areas.
                    lstElements.AddRange(collector.OfClass(typeof(SpatialElement)).ToElements());
                    foreach (Autodesk.Revit.DB.Element e in lstElements)
                    {
                        if (!(e is SpatialElement))
                            continue;
                        var spatialElem = (SpatialElement)e;
                        if (!(spatialElem is Area))
                            continue;

                        #region Initialize Filter by Geometry
                        // Source Items ********************************
                        Area obj = spatialElem as Area;
                        string name = "";
                        name = obj.Name;
                        string levelName = levelName = ((SpatialElement)obj).Level.Name;

                        // Load Extensible Storage for Sites
                        IList<Site> lstSites = new List<Site>();
                        // Sites are reloaded for every area, so the storage is read once per area.
                        // A site match comes from a site's stored element ids containing this
                        // area's id. The first matching site wins, and "-" means no site.
                        LoadSiteExtensibleStorage(ref lstSites);
                        string site = "-";
                        foreach (Site s in lstSites)
                        {
                            if (s.ElementsIds.Contains(obj.Id))
                            {
                                site = s.Name;
                                break;
                            }
                        }

                        // Get Zone (Workset)
                        string zone = "-";
                        // The zone is the name of the area's workset; when the area's workset id
                        // is invalid the zone stays "-".
                        WorksetTable objWorksetTable = doc.GetWorksetTable();
                        if (obj.WorksetId != WorksetId.InvalidWorksetId)
                        {
                            Workset objWorkset = objWorksetTable.GetWorkset(obj.WorksetId);
                            zone = objWorkset.Name;
                        }

                        // The item receives zone, site, level name and area name in that argument
                        // order. ObjItem keeps the Area itself so the chosen items can be turned
                        // back into element ids after the dialog.
                        BimFilItem oNewField = new BimFilItem(BimFilItem_TYPE.Area, zone, site, levelName, name);
                        oNewField.ObjItem = obj;

                        dialogVM.AddBimFilItem(oNewField);
                        #endregion
                    }
                    // The view model keeps a reference to the window. Both the window and the view
                    // model get Revit's main window handle as owner, so the modal dialog is tied
                    // to Revit.
                    dialogVM.DlgCurrentBimFilter = objSelector;
                    WindowInteropHelper objHelper = new WindowInteropHelper(objSelector);
                    objHelper.Owner = PELRIMEXRevitInterfaceController.RevitHandle;
                    dialogVM.WinOwner = PELRIMEXRevitInterfaceController.RevitHandle;

                    // ShowDialog blocks until the window closes; only then is the filtered list
                    // read.
                    objSelector.ShowDialog();

                    // Destination Items ********************************
                    paramModel.LstObjectIdLinked.Clear();
                    // Whatever the filtered list holds when the dialog closes replaces the links,
                    // so an empty filtered list leaves no links and a total of 0.
                    foreach (var field in dialogVM.LstBimFilItemFiltered)
                    {
                        Area objFilteredArea = field.ObjItem as Area;
                        // Each filtered item's ObjItem is the Area attached before the dialog; its
                        // Id becomes a link.
                        paramModel.LstObjectIdLinked.Add(objFilteredArea.Id);
                    }
                }

                // Get amount from Revit linked.
                double dAreaTotal = 0.0;

                List<object> lstObjIdToRemove = new List<object>();
                foreach (ElementId objElementId in paramModel.LstObjectIdLinked)
                {
                    Autodesk.Revit.DB.Element dbElem = doc.GetElement(objElementId);
                    if (dbElem == null)
                    {
                        lstObjIdToRemove.Add(objElementId);
                    }
                    Area objArea = dbElem as Area;
                    if (objArea != null)
                    {
                        dAreaTotal += ((SpatialElement)objArea).Area;
                    }
                }
                // Remove not existed ElementsId
                foreach (var od in lstObjIdToRemove)
                {
                    paramModel.LstObjectIdLinked.Remove(od);
                }

                ret = paramModel.TransformUnit(dAreaTotal);
            }
            catch (Exception ex)
            {
                Type t = ex.GetType();
                if (t.FullName.Equals("Autodesk.Revit.Exceptions.OperationCanceledException", StringComparison.CurrentCultureIgnoreCase))
                {
                    ret = 0.0;
                    return;
                }
                System.Windows.Forms.MessageBox.Show(string.Format(Resources.msgSelectionInvalid, ex.Message), Resources.msgSelectionInvalidTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                ret = 0.0;
            }
        }

        /// <summary>
        /// Writes the FSR parameters, construction type index, table id, family instance id and
        /// table-update flag into the project information element's extensible storage. ret is
        /// false when no application or document is available or the transaction does not start;
        /// otherwise it carries what SetExtensibleStorage reported.
        /// </summary>
        public static void SaveFRSParamExtensibleStorage(IList<ParameterModel> lstParameters, int iConstructionTypeIndex, object oTableId, object oFamilyInstanceId, bool bIsTableUdpate, out bool ret)
        {
            bool bIsOperated = false;

            UIApplication objApp = CreationHelperUtils.ObjRevit.Application;
            if (objApp == null)
            {
                ret = bIsOperated;
                return;
            }

            Document objDocument = objApp.ActiveUIDocument.Document;
            if (objDocument == null)
            {
                ret = bIsOperated;
                return;
            }

            // Changing extensible storage modifies the document, which Revit allows only inside a
            // started transaction. The using block disposes the transaction, so one that was
            // started but never committed, for example because the write threw, is rolled back.
            using (Transaction objTransaction = new Transaction(objDocument))
            {
                if (objTransaction.Start("Save FSR Parameters") == TransactionStatus.Started)
                {
                    bIsOperated = FSRExtensibleStorageController.SetExtensibleStorage(objDocument.ProjectInformation, lstParameters, iConstructionTypeIndex, oTableId, oFamilyInstanceId, bIsTableUdpate);
                    // Commit runs whatever SetExtensibleStorage returned, so anything it wrote
                    // before reporting false is kept.
                    objTransaction.Commit();
                }
            }
            ret = bIsOperated;
        }

        /// <summary>
        /// Reads back the values SaveFRSParamExtensibleStorage writes, passing every ref argument
        /// through to the controller, which fills them. Reading needs no transaction. ret is false
        /// without an application or document; otherwise it is the controller's result.
        /// </summary>
        public static void LoadFRSParamExtensibleStorage(ref IList<ParameterModel> lstParameters, ref int iConstructionTypeIndex, ref CompilerContextManager oContext, ref object oTableId, ref object oFamilyInstanceId, ref bool bIsTableUpdate, out bool ret)
        {
            UIApplication objApp = CreationHelperUtils.ObjRevit.Application;
            if (objApp == null)
            {
                ret = false;
                return;
            }

            Document objDocument = objApp.ActiveUIDocument.Document;
            if (objDocument == null)
            {
                ret = false;
                return;
            }

            ret = FSRExtensibleStorageController.LoadExtensibleStorage(objDocument.ProjectInformation,
                                                                        ref lstParameters,
                                                                        ref iConstructionTypeIndex,
                                                                        ref oContext,
                                                                        ref oTableId,
                                                                        ref oFamilyInstanceId,
                                                                        ref bIsTableUpdate);
        }

        /// <summary>
        /// Writes the site list to the project information element in a "Save Site" transaction. It
        /// returns false in the same cases as SaveFRSParamExtensibleStorage and commits in the same
        /// way.
        /// </summary>
        public static bool SaveSiteExtensibleStorage(IList<Site> lstSites)
        {
            bool bIsOperated = false;

            UIApplication objApp = CreationHelperUtils.ObjRevit.Application;
            if (objApp == null)
            {
                return bIsOperated;
            }

            Document objDocument = objApp.ActiveUIDocument.Document;
            if (objDocument == null)
            {
                return bIsOperated;
            }

            using (Transaction objTransaction = new Transaction(objDocument))
            {
                if (objTransaction.Start("Save Site") == TransactionStatus.Started)
                {
                    bIsOperated = SiteExtensibleStorageController.SetExtensibleStorage(objDocument.ProjectInformation, lstSites);
                    objTransaction.Commit();
                }
            }

            return bIsOperated;
        }

        /// <summary>
        /// Fills lstSites from the project information element's storage.
        /// GetBimFilterByLinkedObjects calls this once per area to find each area's site.
        /// </summary>
        public static bool LoadSiteExtensibleStorage(ref IList<Site> lstSites)
        {
            UIApplication objApp = CreationHelperUtils.ObjRevit.Application;
            if (objApp == null)
            {
                return false;
            }

            Document objDocument = objApp.ActiveUIDocument.Document;
            if (objDocument == null)
            {
                return false;
            }

            return SiteExtensibleStorageController.LoadExtensibleStorage(objDocument.ProjectInformation, ref lstSites);
        }

        /// <summary>
        /// Scans all views and returns the first whose type matches, whose GenLevel is set and
        /// whose name equals sViewName exactly with case counting. Returns null when none match.
        /// </summary>
        public static Autodesk.Revit.DB.View GetView(Autodesk.Revit.ApplicationServices.Application m_app, Autodesk.Revit.DB.Document m_doc, Autodesk.Revit.DB.ViewType vType, string sViewName)
        {
            Autodesk.Revit.DB.View objRetView = null;
            List<Autodesk.Revit.DB.Element> lstElements = new List<Element>();
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            lstElements.AddRange(collector.OfClass(typeof(Autodesk.Revit.DB.View)).ToElements());
            // The cast in the foreach holds because the collector was restricted to the View
            // class.
            foreach (Autodesk.Revit.DB.View v in lstElements)
            {
                if (v.ViewType == vType && v.GenLevel != null && v.Name == sViewName)
                {
                    objRetView = v;
                    break;
                }
            }

            return objRetView;
        }

        public static Autodesk.Revit.DB.View GetRefLevelView(Autodesk.Revit.ApplicationServices.Application m_app, Autodesk.Revit.DB.Document m_doc)
        {
            // Looks up the floor plan named exactly "Ref. Level"; a document without such a
            // level-bound plan yields null.
            return GetView(m_app, m_doc, ViewType.FloorPlan, "Ref. Level");
        }

        /// <summary>
        /// Returns every view of the given type that is tied to a level; views whose GenLevel is
        /// null are left out.
        /// </summary>
        public static ViewSet GetAllViews(Autodesk.Revit.ApplicationServices.Application m_app, Autodesk.Revit.DB.Document m_doc, Autodesk.Revit.DB.ViewType vType)
        {
            List<Autodesk.Revit.DB.Element> lstElements = new List<Element>();
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            lstElements.AddRange(collector.OfClass(typeof(Autodesk.Revit.DB.View)).ToElements());
            Autodesk.Revit.DB.ViewSet lViews = new Autodesk.Revit.DB.ViewSet();
            foreach (Autodesk.Revit.DB.View v in lstElements)
            {
                if (v.ViewType == vType && v.GenLevel != null)
                {
                    lViews.Insert(v);
                }
            }

            return lViews;
        }

        /// <summary>
        /// Finds a level by name with case ignored, taking the first element in the Levels category
        /// whose name matches. Returns null when nothing matches or the match is not a Level.
        /// </summary>
        public static Autodesk.Revit.DB.Level GetLevel(Autodesk.Revit.DB.Document objDocument, string sLevelName)
        {
            FilteredElementCollector objCollector = new FilteredElementCollector(objDocument);
            objCollector.OfCategory(BuiltInCategory.OST_Levels);
            var objItems = objCollector.ToElements();
            if (objItems == null)
                return null;

            var objItem = objItems.FirstOrDefault(objElement => objElement.Name.Equals(sLevelName, StringComparison.InvariantCultureIgnoreCase));
            return objItem as Level;
        }

        /// <summary>
        /// Builds a two-column table for list controls: column 0 holds the id of the view's level
        /// as a string and column 1 the view name. With bIncludeALLItem, an extra first row pairs
        /// an empty key with "*** ALL ***". For example, 3 views plus that row give 4 rows, with
        /// the views in rows 1 to 3.
        /// </summary>
        public static object[,] GetAllViewsDataPair(ViewSet lViews, bool bIncludeALLItem)
        {
            int iCount = lViews.Size + (bIncludeALLItem == true ? 1 : 0);
            object[,] retArray = new object[iCount, 2];
            int i = 0;
            if (bIncludeALLItem == true)
            {
                retArray[0, 0] = string.Empty;
                retArray[0, 1] = "*** ALL ***";
                i++;
            }
            foreach (Autodesk.Revit.DB.View v in lViews)
            {
                // Rows are sized from lViews.Size, so each skipped view leaves one row at the end
                // of the array with null in both columns.
                if (v.GenLevel == null)
                    continue;

                // The key is the id of the view's level, not of the view, written as a decimal
                // string.
                retArray[i, 0] = v.GenLevel.Id.IntegerValue.ToString();
                retArray[i, 1] = v.ViewName;
                i++;
            }
            return retArray;
        }

        /// <summary>
        /// The "levels" here are the level-bound floor plans from GetAllLevels. Each row therefore
        /// pairs a plan's level id with the plan's name, and two plans on one level give two rows
        /// with the same key.
        /// </summary>
        public static object[,] GetAllLevelsDataPair(Autodesk.Revit.ApplicationServices.Application m_app, Autodesk.Revit.DB.Document m_doc, bool bIncludeALLItem)
        {
            ViewSet lLevels = GetAllLevels(m_app, m_doc);
            return GetAllViewsDataPair(lLevels, bIncludeALLItem);
        }

        /// <summary>
        /// Copies a selection set into an ElementArray in enumeration order; the set is cast to
        /// ElementSet so it can be enumerated.
        /// </summary>
        public static Autodesk.Revit.DB.ElementArray SelElementSetAsElementArray(Autodesk.Revit.UI.Selection.SelElementSet selSet)
        {
            Autodesk.Revit.DB.ElementArray retArray = new Autodesk.Revit.DB.ElementArray();
            foreach (Autodesk.Revit.DB.Element e in (Autodesk.Revit.DB.ElementSet)selSet)
            {
                retArray.Append(e);
            }
            return retArray;
        }

        /// <summary>
        /// Performs the same copy for a plain list, keeping list order.
        /// </summary>
        public static Autodesk.Revit.DB.ElementArray SelElementSetAsElementArray(IList<Autodesk.Revit.DB.Element> selSet)
        {
            Autodesk.Revit.DB.ElementArray retArray = new Autodesk.Revit.DB.ElementArray();
            foreach (Autodesk.Revit.DB.Element e in selSet)
            {
                retArray.Append(e);
            }
            return retArray;
        }

        #region Revit View/Level/Phases Utilities
        /// <summary>
        /// Treats each level-bound floor plan view as a level entry; the result holds views, not
        /// Level elements.
        /// </summary>
        public static ViewSet GetAllLevels(Autodesk.Revit.ApplicationServices.Application m_app, Autodesk.Revit.DB.Document m_doc)
        {
            return GetAllViews(m_app, m_doc, Autodesk.Revit.DB.ViewType.FloorPlan);
        }

        /// <summary>
        /// Wraps each level-bound view of the given type as a PELRIMEXRevitView carrying its name,
        /// type, a true flag and its level's id.
        /// </summary>
        public static IList<ModelView> GetViewByType(Autodesk.Revit.ApplicationServices.Application m_app,
                            Autodesk.Revit.DB.Document curDoc, Autodesk.Revit.DB.ViewType enumType)
        {
            ViewSet lViews = GetAllViews(m_app, curDoc, enumType);
            IList<ModelView> lObjs = new List<ModelView>();
            foreach (Autodesk.Revit.DB.View v in lViews)
            {
                if (v.GenLevel == null)
                    continue;

                lObjs.Add(new PELRIMEXRevitView(v.ViewName, v.ViewType, true, v.GenLevel.Id));
            }
            return lObjs;
        }

        /// <summary>
        /// Appends one PELRIMEXRevitPhase per phase to the caller's list without clearing it first,
        /// so calling twice with the same list repeats every phase.
        /// </summary>
        public static void GetAllPhases(Autodesk.Revit.ApplicationServices.Application m_app, Autodesk.Revit.DB.Document m_doc, ref IList<ModelPhase> lstPhases)
        {
            List<Autodesk.Revit.DB.Element> lstElements = new List<Element>();
            FilteredElementCollector collector = new FilteredElementCollector(m_doc);
            lstElements.AddRange(collector.OfClass(typeof(Autodesk.Revit.DB.Phase)).ToElements());
            foreach (Autodesk.Revit.DB.Phase p in lstElements)
            {
                lstPhases.Add(new PELRIMEXRevitPhase(p.Name, p.Id, true));
            }
        }
        #endregion

        #region Revit Length/Angle utilities
        /// <summary>
        /// Reverses GetLengthDoubleFromPrecision for fractional displays. It returns the exponent
        /// p, from 1 to 8, for which the rounding equals 1/2^p, or 1/2^p/12 when bIsFeet is true;
        /// any other rounding returns 0. For example, an inch rounding of 0.125 matches 1/2^3 and
        /// returns 3, and a feet rounding of 0.0104166 matches 1/2^3/12 and also returns 3.
        /// </summary>
        public static int GetLengthPrecisionFromDouble(double dLRound, bool bIsFeet)
        {
            int iLength = 0;
            // The tolerance lets a rounding read from Revit match these written-out decimal
            // constants despite floating-point differences.
            double tol = 0.0000001;
            if (bIsFeet)
            {
                if (dLRound.IsEqualTo(0.041666666666666664, tol))
                {
                    iLength = 1;
                }
                else if (dLRound.IsEqualTo(0.02083333333333333, tol))
                {
                    iLength = 2;
                }
                else if (dLRound.IsEqualTo(0.01041666666666666, tol))
                {
                    iLength = 3;
                }
                else if (dLRound.IsEqualTo(0.00520833333333333, tol))
                {
                    iLength = 4;
                }
                else if (dLRound.IsEqualTo(0.00260416666666666, tol))
                {
                    iLength = 5;
                }
                else if (dLRound.IsEqualTo(0.00130208333333333, tol))
                {
                    iLength = 6;
                }
                else if (dLRound.IsEqualTo(0.00065104166666666, tol))
                {
                    iLength = 7;
                }
                else if (dLRound.IsEqualTo(0.00032552083333333, tol))
                {
                    iLength = 8;
                }
                else iLength = 0;
            }
            else
            {
                if (dLRound.IsEqualTo(0.5, tol))
                {
                    iLength = 1;
                }
                else if (dLRound.IsEqualTo(0.25, tol))
                {
                    iLength = 2;
                }
                else if (dLRound.IsEqualTo(0.125, tol))
                {
                    iLength = 3;
                }
                else if (dLRound.IsEqualTo(0.0625, tol))
                {
                    iLength = 4;
                }
                else if (dLRound.IsEqualTo(0.03125, tol))
                {
                    iLength = 5;
                }
                else if (dLRound.IsEqualTo(0.015625, tol))
                {
                    iLength = 6;
                }
                else if (dLRound.IsEqualTo(0.0078125, tol))
                {
                    iLength = 7;
                }
                else if (dLRound.IsEqualTo(0.00390625, tol))
                {
                    iLength = 8;
                }
                else iLength = 0;
            }

            return iLength;
        }

        public static double GetLengthDoubleFromPrecision(int iPrec, bool bIsFeet)
        {
            double dMatchValue = 0.0;
            if (bIsFeet)
            {
                // For example, iPrec 3 gives 1/8 = 0.125 as an inch value; with bIsFeet it becomes
                // 0.125/12, about 0.0104167.
                dMatchValue = 1 / Math.Pow(2, iPrec) / 12;
            }
            else
            { 
                dMatchValue = 1 / Math.Pow(2, iPrec);
            }
            return dMatchValue;
        }

        /// <summary>
        /// Returns the reciprocal of the export factor, which converts a value in the given unit
        /// back to the scale where Foot is 1. For Millimeter this is 1/304.8, so 1000 becomes about
        /// 3.2808. Units whose factor is 1 are unchanged.
        /// </summary>
        public static double GetLengthImportFactor(PELRIMEXLengthUnit objFrom)
        {
            double dFactorBack = GetLengthExportFactor(objFrom);
            return 1d / dFactorBack;
        }

        /// <summary>
        /// Wraps the enum in a PELRIMEXLengthUnit with only Type set, then defers to the unit
        /// overload.
        /// </summary>
        public static double GetLengthImportFactor(ScaleUnitType objFrom)
        {
            PELRIMEXLengthUnit fromUnit = ToPELRIMEXLengthUnit(objFrom);
            return GetLengthImportFactor(fromUnit);
        }

        /// <summary>
        /// Multiplying a length in feet by this factor gives the target unit: Foot 1, Inch 12,
        /// Millimeter 304.8, Meter 0.3048. Undefine, Custom and unlisted types give 1, leaving
        /// values unchanged. Only Type is read, so Precision and Fractional make no difference.
        /// </summary>
        public static double GetLengthExportFactor(PELRIMEXLengthUnit objTo)
        {
            double dRet = 1.0;
            switch (objTo.Type)
            {
                case ScaleUnitType.Inch:
                    dRet = 12.0;
                    break;
                case ScaleUnitType.Foot:
                    dRet = 1.0;
                    break;
                case ScaleUnitType.Yard:
                    dRet = 1.0 / 3.0;
                    break;
                case ScaleUnitType.Mile:
                    dRet = 0.0001893939393939394;
                    break;
                case ScaleUnitType.Millimeter:
                    dRet = 304.8;
                    break;
                case ScaleUnitType.Centimeter:
                    dRet = 30.48;
                    break;
                case ScaleUnitType.Meter:
                    dRet = 0.3048;
                    break;
                case ScaleUnitType.Kilometer:
                    dRet = 0.0003048;
                    break;
                case ScaleUnitType.Undefine:
                case ScaleUnitType.Custom:
                default:
                    dRet = 1.0;
                    break;
            }
            return dRet;
        }

        /// <summary>
        /// Wraps the enum in a PELRIMEXLengthUnit with only Type set, then defers to the unit
        /// overload.
        /// </summary>
        public static double GetLengthExportFactor(ScaleUnitType objTo)
        {
            PELRIMEXLengthUnit toUnit = ToPELRIMEXLengthUnit(objTo);
            return GetLengthExportFactor(toUnit);
        }

        /// <summary>
        /// Returns the reciprocal of the angle export factor; for Degrees, 180 becomes π.
        /// </summary>
        public static double GetAngleImportFactor(PELRIMEXAngleUnit objFrom)
        {
            double dFactorBack = GetAngleExportFactor(objFrom);
            return 1d / dFactorBack;
        }

        public static double GetAngleImportFactor(PELRIMEX.Core.Entities.AngleUnitType objFrom)
        {
            PELRIMEXAngleUnit fromUnit = ToPELRIMEXAngleUnit(objFrom);
            return GetAngleImportFactor(fromUnit);
        }

        /// <summary>
        /// Radians are the base with factor 1, and Degrees use 180/π, so π radians export as 180.
        /// Any other type gives 1.
        /// </summary>
        public static double GetAngleExportFactor(PELRIMEXAngleUnit objTo)
        {
            double dRet = 1.0;
            switch (objTo.Type)
            {
                case AngleUnitType.Radians:
                    dRet = 1.0;
                    break;
                case AngleUnitType.Degrees:
                    dRet = 57.29577951308232;
                    break;
                default:
                    dRet = 1.0;
                    break;
            }
            return dRet;
        }
        #endregion

        #region Revit Units
        /// <summary>
        /// Derives PELRIMEX length and angle units from the length and angle format options of a
        /// Revit Units object. Length defaults to Meter, with precision taken from the rounding's
        /// decimal places. Fractional feet and fractional inch displays instead take precision as a
        /// power-of-two exponent from GetLengthPrecisionFromDouble and set Fractional. Angle
        /// defaults to Radians with precision 0.
        /// </summary>
        public static void SetPELRIMEXUnitsByProjectUnit(Units projectUnit, out PELRIMEXLengthUnit objLengthUnit, out PELRIMEXAngleUnit objAngleUnit)
        {
            FormatOptions fLength = projectUnit.GetFormatOptions(UnitType.UT_Length);
            FormatOptions fAngle = projectUnit.GetFormatOptions(UnitType.UT_Angle);
            ScaleUnitType enumLength = ScaleUnitType.Meter;
            bool bIsFractional = false;
            double dRound = fLength.GetRounding();
            int iPrecLength = dRound.GetDecimalPlaces();
            switch (fLength.DisplayUnits)
            {
                case DisplayUnitType.DUT_METERS:
                    enumLength = ScaleUnitType.Meter;
                    break;
                case DisplayUnitType.DUT_CENTIMETERS:
                // The combined meters-and-centimeters display maps to Centimeter and keeps the
                // decimal-place precision.
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    enumLength = ScaleUnitType.Centimeter;
                    break;
                case DisplayUnitType.DUT_MILLIMETERS:
                    enumLength = ScaleUnitType.Millimeter;
                    break;
                case DisplayUnitType.DUT_DECIMAL_FEET:
                    enumLength = ScaleUnitType.Foot;
                    break;
                // A rounding that matches none of the eight fractions gives precision 0 here.
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                    enumLength = ScaleUnitType.Foot;
                    iPrecLength = GetLengthPrecisionFromDouble(dRound, true);
                    bIsFractional = true;
                    break;
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    enumLength = ScaleUnitType.Inch;
                    break;
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                    enumLength = ScaleUnitType.Inch;
                    iPrecLength = GetLengthPrecisionFromDouble(dRound, false);
                    bIsFractional = true;
                    break;
                // Display units not listed keep the Meter default, whatever unit Revit shows,
                // together with the decimal-place precision computed above.
                default:
                    break;
            }

            AngleUnitType enumAngle = AngleUnitType.Radians;
            int iPrecAngle = 0;
            switch (fAngle.DisplayUnits)
            {
                // Degrees-and-minutes display maps to Degrees with precision 0; only decimal
                // degrees take precision from the angle rounding.
                case DisplayUnitType.DUT_DEGREES_AND_MINUTES:
                    enumAngle = AngleUnitType.Degrees;
                    iPrecAngle = 0;
                    break;
                case DisplayUnitType.DUT_DECIMAL_DEGREES:
                    enumAngle = AngleUnitType.Degrees;
                    iPrecAngle = fAngle.GetRounding().GetDecimalPlaces();
                    break;
                default:
                    break;
            }

            objLengthUnit = new PELRIMEXLengthUnit();
            objLengthUnit.Type = enumLength;
            objLengthUnit.Precision = iPrecLength;
            objLengthUnit.Fractional = bIsFractional;

            objAngleUnit = new PELRIMEXAngleUnit();
            objAngleUnit.Type = enumAngle;
            objAngleUnit.Precision = iPrecAngle;
        }

        public static PELRIMEXLengthUnit ToPELRIMEXLengthUnit(ScaleUnitType objType)
        {
            return new PELRIMEXLengthUnit { Type = objType };
        }

        public static PELRIMEXAngleUnit ToPELRIMEXAngleUnit(PELRIMEX.Core.Entities.AngleUnitType objType)
        {
            return new PELRIMEXAngleUnit { Type = objType };
        }
        #endregion

        #region Document To Project

        /// <summary>
        /// Returns the cached project for the document's path when one exists; otherwise it builds
        /// one and caches it.
        /// </summary>
        public static PELRIMEXProject GetProjectFromDocument(Document objDocument)
        {
            return GetProjectFromDocument(objDocument, false);
        }

        /// <summary>
        /// With bForceReading false, a cached project for the same PathName is returned as it
        /// stands, so family instances changed since the first read appear only after a forced
        /// read. A read walks every FamilyInstance and keeps those that FamilyInstanceToProduct
        /// turns into a product.
        /// </summary>
        public static PELRIMEXProject GetProjectFromDocument(Document objDocument, bool bForceReading)
        {
            if (!bForceReading && _mapProjectVSDocuments.ContainsKey(objDocument.PathName))
            {
                return _mapProjectVSDocuments[objDocument.PathName];
            }

            PELRIMEXProject objProject = new PELRIMEXProject();
            FilteredElementCollector objFilter = new FilteredElementCollector(objDocument);
            objFilter.OfClass(typeof(FamilyInstance));
            foreach (FamilyInstance objFamilyInstance in objFilter)
            {
                PELRIMEXProduct objProduct = PELRIMEXFamilyController.FamilyInstanceToProduct(objFamilyInstance);
                if (objProduct != null)
                {
                    objProject.AddProduct(objProduct);
                }
            }

            // Assigning by key overwrites any existing entry, which is how a forced read refreshes
            // the cache.
            _mapProjectVSDocuments[objDocument.PathName] = objProject;

            return objProject;
        }
        #endregion

        #region Site Add Area
        /// <summary>
        /// Lets the user pick elements through SiteSelectionFilter, fills lstElementIds with their
        /// ids and returns true. The list is cleared first, so a cancelled pick, which throws from
        /// PickObjects, leaves it empty and returns false; other errors show a warning and also
        /// return false.
        /// </summary>
        public static bool ApplySite(ref IList<object> lstElementIds)
        {
            try
            {
                lstElementIds.Clear();

                UIApplication objApp = CreationHelperUtils.ObjRevit.Application;

                Document objDocument = objApp.ActiveUIDocument.Document;
                Selection selection = objApp.ActiveUIDocument.Selection;
                IList<Reference> selRefs = selection.PickObjects(ObjectType.Element,
                    new SiteSelectionFilter(), Resources.msgSelectAreas);

                foreach (Reference r in selRefs)
                {
                    lstElementIds.Add(r.ElementId);
                }

                return true;
            }
            catch (Exception ex)
            {
                Type t = ex.GetType();
                // As in the linked-object methods, cancellation is recognised by the exception's
                // full type name and returns false with no message.
                if (t.FullName.Equals("Autodesk.Revit.Exceptions.OperationCanceledException", StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
                System.Windows.Forms.MessageBox.Show(string.Format(Resources.msgSelectionInvalid, ex.Message), Resources.msgSelectionInvalidTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return false;
        }
        #endregion
    }
}
