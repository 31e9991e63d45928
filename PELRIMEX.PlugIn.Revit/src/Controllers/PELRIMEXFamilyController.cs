/*
 * Places catalog products into the active Revit document as families, along two routes. Native RFA
 * files go through InsertNativeFamily: it either loads only the wanted type (QuickInsert), or it
 * loads the whole family, edits it to import lookup-table CSVs and write product parameters
 * through its FamilyManager, loads it back, and writes per-type values for every product sharing
 * the file before placing an instance. DWG and drawn products go through InsertDWGAsFamily: it
 * builds a new family document from an RFT template, imports DWG files or creates extrusions,
 * places sub-products recursively, saves the family to a path and loads it. Both routes first
 * reuse a symbol already loaded, found by FindFamilySymbol, and both place instances only in
 * kInsertModePELRIMEXImport mode. Transactions are committed and reopened around EditFamily and
 * LoadFamily calls, and sub-product DWG lookups are cached in
 * PELRIMEXImportExportController.m_mapProxiesDWGs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;

using PELRIMEX.Common.Interface;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Core.Entities;
using PELRIMEX.IO.File.Data.Drawing.Operation;
using PELRIMEX.IO.File.Data.Drawing.Util;
using PELRIMEX.IO.File.Data.Drawing.Shape;
using PELRIMEX.IO.File.Data;
using PELRIMEX.PlugIn.Revit.Utils;
using PELRIMEX.PlugIn.Revit;
using PELRIMEX.PlugIn.Revit.CreationHelper;
using ParameterType = Autodesk.Revit.DB.ParameterType;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    /// <summary>
    /// Holds no instance fields, only constants and nested types, so every call gets its documents,
    /// application and product data as arguments. Instances can be shared or recreated freely.
    /// </summary>
    public class PELRIMEXFamilyController
    {
        #region Constants
        /// <summary>
        /// Format placeholders: {0} is the requested family type name, {1} is the RFA file name
        /// without its folder, and {2} is the product part number. Both the native and the quick
        /// insert paths use it when the type is missing.
        /// </summary>
        private const string CONST_S_TYPE_NOT_FOUND = "WARNING!\n\nThe system was unable to find the type \"{0}\" in the family \"{1}\" - item \"{2}\".\n\nPlease contact the library administrator in order to change the type name.";
        private const string CONST_S_TYPE_NOT_FOUND_TITLE = "Type not found";
        /// <summary>
        /// {0} receives the RFA path given to InsertNativeFamily. It is shown both when LoadFamily
        /// returns false and when it returns true but yields no Family object.
        /// </summary>
        private const string CONST_S_LOAD_FAMILY_ERROR = "The system was not able load the family [{0}] into the current project. Please check the family file and/or your project and try again.";
        private const string CONST_S_LOAD_FAMILY_ERROR_CAPTION = "Load Family Error";
        /// <summary>
        /// {0} is the RFA path and {1} is the exception message raised while loading the edited
        /// family back into the project.
        /// </summary>
        private const string CONST_S_LOAD_EDITED_FAMILY_ERROR = "The system was not able to load the family [{0}] into the current project. The error message was: \n\n: {1}";
        private const string CONST_S_LOAD_EDITED_FAMILY_ERROR_CAPTION = "Load Family Error";
        /// <summary>
        /// Shown when EditFamily returns null for a family that LoadFamily has just added to the
        /// project; {0} is the RFA path.
        /// </summary>
        private const string CONST_S_EDIT_FAMILY_ERROR = "The system was not able edit the family [{0}], even though it has already been loaded into the current project. Please check the family file and/or your project and try again.";
        private const string CONST_S_EDIT_FAMILY_ERROR_CAPTION = "Edit Family Error";
        /// <summary>
        /// {0} is the message of an exception thrown while per-type values are written and the
        /// selected type is placed, in the last stage of InsertNativeFamily.
        /// </summary>
        private const string CONST_S_INSERT_TYPE_ERROR = "The system was not able to insert the selected type and will return a fail status. The error message was:\n\n {0}";
        private const string CONST_S_INSERT_TYPE_ERROR_CAPTION = "Insert Type Error";
        /// <summary>
        /// {0} is the message of an exception that escapes AddProductParameterToFamily while it
        /// edits the opened family document.
        /// </summary>
        private const string CONST_S_SET_PARAMETER_ERROR = "The system was not able to set the parameters for the selected type and will return a fail status. The error message was:\n\n {0}";
        private const string CONST_S_SET_PARAMETER_ERROR_CAPTION = "Family Parameters Set Error";
        // PARAMETRIC TABLE
        private const string CONST_S_LOOKUPTABLE_TYPENAME = "Standard"; // this is the Type name in Revit loaded into the family lookup table
        /// <summary>
        /// GetLookupTableNameParameter tries these three names in order (English, then Portuguese,
        /// then Spanish), and only after the built-in SYMBOL_LOOKUP_TABLE parameter was not found
        /// on the symbol.
        /// </summary>
        private const string CONST_S_LOOKUPTABLE_PARAMNAME = "Lookup Table Name"; // EN
        private const string CONST_S_LOOKUPTABLE_PARAMNAME_PTBR = "Nome da tabela de pesquisa"; // PT
        private const string CONST_S_LOOKUPTABLE_PARAMNAME_ESES = "Nombre de tabla de búsqueda"; //ES
        #endregion

        #region Nested Types
        /// <summary>
        /// Bundles an insertion point with two scale factors that are passed down the insert
        /// methods. Because it is a struct, each assignment copies it, so changing a copy's
        /// _location for a sub-product leaves the caller's point untouched.
        /// </summary>
        public struct XYZInsert
        {
            /// <summary>
            /// Insertion point in Revit internal coordinates. It is the family instance location
            /// and, for drawn products, the origin of extrusions and the rotation axis.
            /// </summary>
            public XYZ _location;
            /// <summary>
            /// Multiplier that turns catalog length values (property values and sub-product
            /// transforms) into Revit length units. A Width of 2 with a factor of 0.5 becomes 1.
            /// </summary>
            public double _dRevLScale;
            /// <summary>
            /// Multiplier applied to the catalog "Rotation" value before
            /// ElementTransformUtils.RotateElement. That API takes radians, so the factor must also
            /// turn the catalog unit into radians.
            /// </summary>
            public double _dRevAScale;

            public XYZInsert(XYZ loc, double dL, double dA)
            {
                _location = loc;
                _dRevLScale = dL;
                _dRevAScale = dA;
            }
        }

        // enum used to set the insert to project mode
        public enum FamilyInsertMode
        {
            kInsertModeDefault = 0,
            /// <summary>
            /// Only this mode is ever compared in the code below: it makes the insert methods
            /// create a FamilyInstance. Every other mode loads or finds the symbol, returns it
            /// through the ref parameter and sets the instance to null.
            /// </summary>
            kInsertModePELRIMEXImport = 1,
            kInsertModeSimple = 2,
            kInsertModeSearch = 3
        }
        #endregion

        #region Public Static Methods

        /// <summary>
        /// Reads the display unit of length from the active document's units. The four metric units
        /// give false, the four listed imperial units give true, and any unit not listed keeps the
        /// default of true. For example, millimeters give false, and an unlisted length unit counts
        /// as imperial.
        /// </summary>
        public static bool IsCurDocImperial(UIApplication objRevit)
        {
            Units vUnits = objRevit.ActiveUIDocument.Document.GetUnits();
            FormatOptions vFormatUnits = vUnits.GetFormatOptions(UnitType.UT_Length);
            // Starts as true, so any display unit outside both case lists is treated as imperial.
            bool bIsImperial = true;

            switch (vFormatUnits.DisplayUnits)
            {
                case DisplayUnitType.DUT_METERS:
                case DisplayUnitType.DUT_CENTIMETERS:
                case DisplayUnitType.DUT_MILLIMETERS:
                case DisplayUnitType.DUT_METERS_CENTIMETERS:
                    bIsImperial = false;
                    break;
                case DisplayUnitType.DUT_DECIMAL_FEET:
                case DisplayUnitType.DUT_FEET_FRACTIONAL_INCHES:
                case DisplayUnitType.DUT_FRACTIONAL_INCHES:
                case DisplayUnitType.DUT_DECIMAL_INCHES:
                    bIsImperial = true;
                    break;
                default:
                    break;

            }
            return bIsImperial;
        }

        /// <summary>
        /// Picks the RFT template file name from the document's length units: "Furniture.rft" for
        /// imperial units, "Metric Furniture.rft" otherwise. Callers hand the name to
        /// GetFamilyDocumentFullPath, which searches for it on disk.
        /// </summary>
        public static string GetFamilyTemplateName(UIApplication objRevit)
        {
            if( IsCurDocImperial( objRevit ) ) 
            {
                return "Furniture.rft";
            }
            return "Metric Furniture.rft";
        }

        /// <summary>
        /// Rebuilds a PELRIMEXProduct from the extensible storage on a placed instance. Five fields
        /// are required (part number, author, author GUID, line and line GUID): if any GetField
        /// call returns false, the method returns null. Description, finishes, finish codes and
        /// group are optional and stay empty when absent. Any exception is logged and also gives
        /// null, so callers only need to check for null.
        /// </summary>
        public static PELRIMEXProduct FamilyInstanceToProduct(FamilyInstance objFamilyInstance)
        {
            if (objFamilyInstance == null)
                return null;

            try
            {
                // The element id serves as the product handle, so an instance with id 4711 gets
                // the handle "4711".
                string sHandle = objFamilyInstance.Id.IntegerValue.ToString();

                string sProductPartNumber = string.Empty;
                string sDescription = string.Empty;
                string sAuthorGUID = string.Empty;
                string sLineName = string.Empty;
                string sLineLib = string.Empty;
                string sAuthorHierarchy = string.Empty;
                string sOptionDescription = string.Empty;
                string sOptions = string.Empty;
                string sParentCategory = string.Empty;

                // Each required field ends the conversion at the first missing one, so a partly
                // tagged instance never yields a half-filled product.
                if (!PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_PartNumber, ref sProductPartNumber))
                    return null;
                if (!PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_Author, ref sAuthorHierarchy))
                    return null;
                if (!PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_Author_GUID, ref sAuthorGUID))
                    return null;
                if (!PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_Line, ref sLineName))
                    return null;
                if (!PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_Line_GUID, ref sLineLib))
                    return null;

                // The return values of these reads are ignored, so a missing optional field leaves
                // its string as string.Empty.
                PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_Description, ref sDescription);
                PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_Finishes, ref sOptionDescription);
                PELRIMEXExtensibleStorageController.GetField(objFamilyInstance, StorageFields.OFCD_FinishesCodes, ref sOptions);
                PELRIMEXExtensibleStorageController.GetGroup(objFamilyInstance, ref sParentCategory);

                // Constructor argument order is part number, handle, the value read from
                // OFCD_Line_GUID, then author GUID. The author and line names that were read are
                // only checked for presence and are not passed on.
                return new PELRIMEXProduct(sProductPartNumber, sHandle, sLineLib, sAuthorGUID) 
                                    { Description = sDescription, OptionsDescription = sOptionDescription, OptionsNumber = sOptions, GroupName = sParentCategory };

            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to converte a FamilyInstance into an PELRIMEXProduct. See details below."));
                ServiceLogger.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Creates one instance of the symbol in curDoc; the caller must already have a transaction
        /// open there. Doors and windows need a host wall: the first wall whose bounding box
        /// contains the insert point is used. If no wall contains the point, iLstFamilyWrong is
        /// incremented and objFamilyInstance is left as the caller passed it. Every other category
        /// is placed on curLevel. Family documents use FamilyCreate, and projects use Create.
        /// </summary>
        private static void InsertInstance(ref XYZInsert ins, ref FamilyInstance objFamilyInstance, ref int iLstFamilyWrong, Document curDoc, Autodesk.Revit.DB.Level curLevel, FamilySymbol objFamilySymbol)
        {
            // Casts the category's integer id to BuiltInCategory, so only the built-in door and
            // window categories reach the hosted branch. Custom categories fall to the default
            // case.
            var categ = (BuiltInCategory)objFamilySymbol.Category.Id.IntegerValue;

            switch (categ)
            {
                case BuiltInCategory.OST_Doors:
                case BuiltInCategory.OST_Windows:

                    var loc = ins._location;
                    // Matches elements whose bounding box contains the point, so the wall is
                    // chosen by box overlap rather than by the wall's centerline. A point near a
                    // corner can fall inside the boxes of more than one wall.
                    var boundingBoxContainsPointFilter = new BoundingBoxContainsPointFilter(loc);


                    var col = new FilteredElementCollector(curDoc);
                    var fi = col.OfClass(typeof(Wall)).WherePasses(boundingBoxContainsPointFilter);
                    IList<Element> wallList = fi.ToElements();

                    // Every hosted door or window is created with the same reference direction,
                    // negative X, whatever the orientation of the host wall.
                    var family_orient = new XYZ(-1, 0, 0);

                    var iTotalWalls = wallList.Count();
                    // No wall contains the point, so no instance is made. The caller learns of
                    // this only through the incremented counter, because the result is still
                    // reported as success.
                    if (iTotalWalls == 0)
                    {
                        // NOT FOUND A SUITABLE WALL, RETURNS
                        iLstFamilyWrong++;
                        return;
                    }
                    // The collector order decides which wall hosts when several boxes contain the
                    // point: both creation calls take the first element of the list.
                    var objWall = wallList.First();

                    if (curDoc.IsFamilyDocument)
                    {
                        objFamilyInstance = curDoc.FamilyCreate.NewFamilyInstance(ins._location, objFamilySymbol, family_orient, wallList.First(), StructuralType.NonStructural);
                    }
                    else
                    {
                        objFamilyInstance = curDoc.Create.NewFamilyInstance(ins._location, objFamilySymbol, family_orient, wallList.First(), StructuralType.NonStructural);
                    }

                    break;

                default:
                    // Unhosted placement on the given level. If the level is null, what happens
                    // depends on Revit's handling of that argument.
                    if (curDoc.IsFamilyDocument)
                    {
                        objFamilyInstance = curDoc.FamilyCreate.NewFamilyInstance(ins._location, objFamilySymbol, curLevel, StructuralType.NonStructural);
                    }
                    else
                    {
                        objFamilyInstance = curDoc.Create.NewFamilyInstance(ins._location, objFamilySymbol, curLevel, StructuralType.NonStructural);
                    }
                    break;
            }


        }


        #endregion
        #region Product to Family Revit
        /// <summary>
        /// Builds "&lt;author name&gt;_&lt;part number&gt;", so author "Maker" and part "X-100"
        /// give "Maker_X-100". This name is what FindFamilySymbol later matches against. sPropClass
        /// receives the product's "PELRIMEXClass" property, or empty, and InsertDWGAsFamily uses it
        /// to choose DWG import or drawn geometry. A "GrSyOfficeRFPanel" product that carries a
        /// drawing gets a new GUID suffix, so each such insert builds its own family instead of
        /// reusing one.
        /// </summary>
        public string BuildFamilyName(ModelProduct objModelProduct, PELRIMEXProduct objPELRIMEXProduct, ref string sPropClass, FamilyInsertMode nMode)
        {
            string sAuthorName = objModelProduct.Author.Name;
            string sName = objModelProduct.PartNumber;
            string sFamilyName = sAuthorName + "_" + sName;

            PELRIMEXProductProperty objProp = null;
            if (objPELRIMEXProduct != null)
                objProp = objPELRIMEXProduct.GetProperty("PELRIMEXClass");

            // Reset before any lookup, so the caller reads an empty class when there is no product
            // or no "PELRIMEXClass" property.
            sPropClass = string.Empty;
            if (objProp != null)
            {
                sPropClass = objProp.Value;
                if (objProp.Value.CompareTo("GrSyOfficeRFPanel") == 0)
                {
                    if (objPELRIMEXProduct.Drawing != null)
                    {
                        // The random suffix differs on every call, so FindFamilySymbol never finds
                        // an earlier family for a drawn panel and the geometry is rebuilt each
                        // time.
                        sFamilyName = sAuthorName + "_" + sName + "_" + System.Guid.NewGuid().ToString();
                    }
                }
            }
            return sFamilyName;
        }

        /// <summary>
        /// Finds the template by a recursive search of Revit's family template folder first, then
        /// of the folder holding this add-in's assembly. When both searches fail it shows a message
        /// box and returns null, which InsertDWGAsFamily treats as failure.
        /// </summary>
        public string GetFamilyDocumentFullPath(UIApplication commandData, string sTemplateName)
        {
            string sFilePath = string.Empty;
            // Search for the template in the family template folder first.
            sFilePath = SearchFile(commandData.Application.FamilyTemplatePath, sTemplateName);
            if (sFilePath == null || sFilePath.Length == 0)
            {
                // Search for the template in the add-in folder.
                string sPluginPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                sFilePath = SearchFile(sPluginPath, sTemplateName);
                if (sFilePath == null || sFilePath.Length == 0)
                {
                    // Cannot locate the template's installation location.
                    MessageBox.Show("Cannot find RFT template file [" + sTemplateName + "] inside: " + sPluginPath, "RFT Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return null;
                }
            }
            return sFilePath;
        }

        /// <summary>
        /// Imports a DWG file centered in the given view, oriented to the view and with inverted
        /// colors, then sets per-detail-level visibility on the imported element. The caller must
        /// have a transaction open on doc. Returns what doc.Import returned. Any exception is
        /// logged and gives false. InsertDWGAsFamily shows 2D files only in coarse and 3D files
        /// only in fine and medium views.
        /// </summary>
        public bool InsertDWGProduct(Document doc, View view, string sDWGFullPath, bool bShowFine, bool bShowMedium, bool bShowCoarse)
        {
            bool bResult = false;
            try
            {
                DWGImportOptions objDWGOptions = new DWGImportOptions();
                objDWGOptions.Placement = ImportPlacement.Centered;
                objDWGOptions.OrientToView = true;
                objDWGOptions.ColorMode = ImportColorMode.Inverted;
                ElementId idElement = null;
                // Import reports success as a bool and gives the new element id through the out
                // parameter.
                bResult = doc.Import(sDWGFullPath, objDWGOptions, view, out idElement);
                Element objElem = doc.GetElement(idElement);
                // Visibility is applied only when the imported element is an ImportInstance;
                // otherwise the import result is returned unchanged.
                ImportInstance curImport = objElem as ImportInstance;
                if (curImport != null)
                {
                    // Model-type visibility with the three detail-level flags set from the
                    // arguments; it is applied to the import as one object.
                    FamilyElementVisibility objVis = new FamilyElementVisibility(FamilyElementVisibilityType.Model);
                    objVis.IsShownInCoarse = bShowCoarse;
                    objVis.IsShownInFine = bShowFine;
                    objVis.IsShownInMedium = bShowMedium;

                    curImport.SetVisibility(objVis);
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(string.Format("***ERROR inserting DWG file {0}. See details below.", sDWGFullPath));
                ServiceLogger.LogError(ex);
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// Writes the catalog parameter definitions and values of one product into a family
        /// document. The caller must have a transaction open on that document. With bCreateNewType,
        /// a type named after the part number is created and the manufacturer is set to the author
        /// name. Then, for each product parameter: OFCD_ names are skipped, flagged ones are
        /// removed, missing ones are added, read-only ones are skipped, and non-PreDefined ones get
        /// instance/type, formula and lock settings. Last, the value stored for this part number is
        /// converted by Revit parameter type. Each parameter sits in its own try, so one failure
        /// only logs and moves on.
        /// </summary>
        public void AddProductParameterToFamily(FamilyManager objFamilyManager, AModelProductGraphic objModelProductGraphic, FamilyInsertMode nMode, bool bCreateNewType)
        {
            string sAuthorName = objModelProductGraphic.Author.Name;
            string sAuthorID = objModelProductGraphic.Author.Number;
            string sLibName = objModelProductGraphic.Library.Name;
            string sLibID = objModelProductGraphic.Library.Number;
            string sName = objModelProductGraphic.PartNumber;
            string sDescription = objModelProductGraphic.Description;
            // The new type, and so every value written below, is keyed by the part number, for
            // example "X-100".
            string sFamilyType = sName;

            if (bCreateNewType)
            {
                // NewType makes the created type the family manager's current type, so the Set
                // calls below write into it rather than into a template type.
                objFamilyManager.NewType( sFamilyType );
            }

            // Reused first for the manufacturer parameter and then for each product parameter in
            // the loop.
            FamilyParameter objFamilyParam = null;
            if (bCreateNewType)
            {
                try
                {
                    // Manufacturer is written only for a brand-new type, and only when it is
                    // neither read-only nor driven by a formula. A failure is logged and does not
                    // stop the parameter loop.
                    objFamilyParam = objFamilyManager.get_Parameter(BuiltInParameter.ALL_MODEL_MANUFACTURER);
                    if (objFamilyParam != null)
                    {
                        if (!objFamilyParam.IsReadOnly && !objFamilyParam.IsDeterminedByFormula)
                            objFamilyManager.Set(objFamilyParam, sAuthorName);
                    }
                }
                catch (Exception ex)
                {
                    ServiceLogger.LogMessage(string.Format("*** ERROR trying to set the parameter {0} with the value {1}. See details below.", BuiltInParameter.ALL_MODEL_MANUFACTURER, sAuthorName));
                    ServiceLogger.LogError(ex);
                }
            }

            try
            {
                // A product with no product family gets no parameters added, and the method
                // returns quietly.
                IPRODUCT_FAMILY prodFamily = objModelProductGraphic.GetProductFamily();
                if (prodFamily != null)
                {
                    bool bIsInstance;
                    BuiltInParameterGroup nGroup;
                    ParameterType nType;
                    bool bPreDefined;
                    foreach (IPRODUCT_PARAMETER objProductParam in prodFamily.GetParameters())
                    {
                        try
                        {
                            if (objProductParam == null)
                                continue;
                            // Instance-or-type is decided by comparing the catalog's integer Type
                            // with the ParameterType.Instance value of the Core entities, not with
                            // Revit's own enum.
                            bIsInstance = objProductParam.Type == (int)PELRIMEX.Core.Entities.ParameterType.Instance;
                            // The catalog stores Revit group and data type as integers, and they
                            // are cast straight to Revit's enums. They must therefore hold the
                            // same numeric values as this Revit version's BuiltInParameterGroup
                            // and ParameterType.
                            nGroup = (BuiltInParameterGroup)objProductParam.RevitGroup;
                            nType = (ParameterType)objProductParam.RevitType;
                            // Parameters with this prefix are never created, removed or valued
                            // here, whatever their other flags say.
                            if (objProductParam.Name.StartsWith("OFCD_")) // REVIT DON'T ACCEPT PARAM NAME STARTING WITH _
                                continue;
                            objFamilyParam = objFamilyManager.get_Parameter(objProductParam.Name);
                            // Remove wins over every other setting: an existing parameter is
                            // deleted, a missing one is ignored, and no value is written in either
                            // case.
                            if (objProductParam.Remove == true)
                            {
                                // SHOULD REMOVE THIS PARAMETER AND CONTINUE TO THE NEXT
                                if (objFamilyParam != null)
                                    objFamilyManager.RemoveParameter(objFamilyParam);
                                continue;
                            }

                            // New parameters take the catalog's group, type and instance flag. An
                            // existing writable parameter keeps its group and data type but still
                            // gets the instance/type switch, formula, lock and value below.
                            if (objFamilyParam == null)
                            {
                                objFamilyParam = objFamilyManager.AddParameter(objProductParam.Name, nGroup, nType, bIsInstance);
                            }
                            else if (objFamilyParam.IsReadOnly)
                                continue;

                            if (objFamilyParam != null) // CONTINUE A SHORT ANALISYS TO KNOW IF THE CREATION FLAG WAS SET TO "CornerPreDefined"
                            {
                                // PreDefined parameters skip the instance/type switch, the formula
                                // and the lock, so only their value is applied from the catalog.
                                bPreDefined = objProductParam.Creation == (int)PELRIMEX.Core.Entities.ParameterCreation.PreDefined;
                                if (!bPreDefined)
                                {
                                    if (bIsInstance)
                                        objFamilyManager.MakeInstance(objFamilyParam);
                                    else
                                        objFamilyManager.MakeType(objFamilyParam);

                                    // SETS THE FORMULA IF EXISTS ONE
                                    try
                                    {
                                        // A formula is set only when Revit allows one on this
                                        // parameter and the catalog has a non-empty text. A
                                        // rejected formula is logged, and the lock step still
                                        // runs.
                                        if (objFamilyParam.CanAssignFormula)
                                        {
                                            if (!string.IsNullOrEmpty(objProductParam.Formula))
                                                objFamilyManager.SetFormula(objFamilyParam, objProductParam.Formula);
                                        }
                                    }
                                    catch (Exception exceptionFormula)
                                    {
                                        ServiceLogger.LogMessage(string.Format("*** ERROR trying to set the formula {4} to the family instance related to the product {0}, family {1}. type {2}, parameter {3}. The system will try to go to the next parameter. See details below.", objModelProductGraphic.PartNumber, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FilenameDisplay : null, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FamilyType : null, objProductParam.Name, objProductParam.Formula));
                                        ServiceLogger.LogError(exceptionFormula);
                                    }

                                    try
                                    {
                                        // ADD THE FIX FOR LOCK PARAMETERS
                                        if (objFamilyManager.IsParameterLockable(objFamilyParam))
                                        {
                                            objFamilyManager.SetParameterLocked(objFamilyParam, objProductParam.Locked);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ServiceLogger.LogMessage(string.Format("*** ERROR trying to set the lock state {4} to the family instance related to the product {0}, family {1}. type {2}, parameter {3}. The system will try to go to the next parameter. See details below.", objModelProductGraphic.PartNumber, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FilenameDisplay : null, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FamilyType : null, objProductParam.Name, objProductParam.Locked));
                                        ServiceLogger.LogError(ex);
                                    }
                                }


                                // SETS THE VALUE
                                if (objProductParam.ContainsValue(objModelProductGraphic.PartNumber))
                                {
                                    string sValue = objProductParam.GetValue(objModelProductGraphic.PartNumber);
                                    if (!string.IsNullOrEmpty(sValue))
                                    {
                                        // ToString of the integer gives digits such as "5", and
                                        // Enum.Parse turns them into the member with value 5. This
                                        // matches the cast made to nType above and is used to
                                        // choose the setter.
                                        ParameterType revitType = (ParameterType)Enum.Parse(typeof(ParameterType), objProductParam.RevitType.ToString());


                                        // A formula-driven parameter cannot take a value. The
                                        // continue moves straight to the next catalog parameter
                                        // after a warning is logged.
                                        if(objFamilyParam.IsDeterminedByFormula)
                                        {
                                            // CANNOT SET THE VALUE, THEN JUST LOG THE INFO AND CONTINUE THE PROCESS!
                                            ServiceLogger.LogMessage(string.Format("*** WARNING: the system cannot set the value {0} into the parameter {1} (revit type: {2}), for the product {3} because it is determined by the formula [{4}].", sValue, objProductParam.Name, revitType, objModelProductGraphic.PartNumber, objFamilyParam.Formula));
                                            continue;
                                        }
                                        
                                        try
                                        {
                                            switch (revitType)
                                            {
                                                // Text-like types are written as the raw string.
                                                case ParameterType.Text:
                                                case ParameterType.URL:
                                                case ParameterType.FamilyType:
                                                    objFamilyManager.Set(objFamilyParam, sValue);
                                                    break;
                                                // int.Parse throws on text such as "2.5"; the catch
                                                // below logs it and the loop moves on.
                                                case ParameterType.Integer:
                                                    objFamilyManager.Set(objFamilyParam, int.Parse(sValue));
                                                    break;
                                                // These are parsed with the current culture and
                                                // written as is, without the length or angle factors
                                                // that Length and Angle use.
                                                case ParameterType.Number:
                                                case ParameterType.Area:
                                                case ParameterType.Volume:
                                                    objFamilyManager.Set(objFamilyParam, double.Parse(sValue));
                                                    break;
                                                // A trailing degree sign is removed, so "90°" is
                                                // parsed as 90 and then multiplied by the library's
                                                // angle import factor. Unparseable text is skipped
                                                // without a log entry.
                                                case ParameterType.Angle:
                                                    if (sValue.EndsWith("°", StringComparison.InvariantCultureIgnoreCase))
                                                    {
                                                        sValue = sValue.Replace("°", string.Empty);
                                                    }
                                                    double dAngleDeg = 0;
                                                    if (double.TryParse(sValue, out dAngleDeg))
                                                    {
                                                        dAngleDeg = dAngleDeg * PELRIMEX.PlugIn.Revit.Utils.PELRIMEXRevitDocumentUtils.GetAngleImportFactor(objModelProductGraphic.Library.AngleUnit);
                                                        objFamilyManager.Set(objFamilyParam, dAngleDeg);
                                                    }
                                                    break;
                                                // The number is scaled by the import factor of the
                                                // library's ScaleUnit before it is stored. Text that
                                                // does not parse, such as "12 in", is skipped
                                                // silently.
                                                case ParameterType.Length:
                                                    double dLen = 0;
                                                    if (double.TryParse(sValue, out dLen))
                                                    {
                                                        // CORRECT THE LENGTH
                                                        dLen = dLen * PELRIMEX.PlugIn.Revit.Utils.PELRIMEXRevitDocumentUtils.GetLengthImportFactor(objModelProductGraphic.Library.ScaleUnit);
                                                        objFamilyManager.Set(objFamilyParam, dLen);
                                                    }
                                                    break;
                                                // Unit-bearing types are passed as text to
                                                // SetValueString, so Revit parses them, units
                                                // included, with the document's formatting.
                                                case ParameterType.Force:
                                                case ParameterType.LinearForce:
                                                case ParameterType.AreaForce:
                                                case ParameterType.Moment:
                                                case ParameterType.HVACAirflow:
                                                case ParameterType.HVACFriction:
                                                case ParameterType.HVACCrossSection:
                                                case ParameterType.HVACVelocity:
                                                case ParameterType.HVACPower:
                                                case ParameterType.HVACPowerDensity:
                                                case ParameterType.HVACPressure:
                                                case ParameterType.HVACRoughness:
                                                case ParameterType.HVACTemperature:
                                                case ParameterType.HVACViscosity:
                                                case ParameterType.HVACCoolingLoad:
                                                case ParameterType.HVACCoolingLoadDividedByArea:
                                                case ParameterType.HVACCoolingLoadDividedByVolume:
                                                case ParameterType.HVACHeatingLoad:
                                                case ParameterType.HVACHeatingLoadDividedByArea:
                                                case ParameterType.HVACHeatingLoadDividedByVolume:
                                                case ParameterType.ElectricalPotential:
                                                case ParameterType.ElectricalCurrent:
                                                case ParameterType.PipingFlow:
                                                case ParameterType.PipingVelocity:
                                                    objFamilyManager.SetValueString(objFamilyParam, sValue);
                                                    break;
                                                // Only "YES" in any letter case or "1" give 1.
                                                // Everything else, including "true" or "Y", stores
                                                // 0.
                                                case ParameterType.YesNo:
                                                    if (sValue.Equals("YES", StringComparison.CurrentCultureIgnoreCase) || sValue.Equals("1"))
                                                    {
                                                        objFamilyManager.Set(objFamilyParam, 1);
                                                    }
                                                    else
                                                    {
                                                        objFamilyManager.Set(objFamilyParam, 0);
                                                    }
                                                    break;

                                                // Types not listed, Material among them here, are
                                                // left unset even though the parameter was created
                                                // or configured above.
                                                default:
                                                    break;

                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            ServiceLogger.LogMessage(string.Format("*** ERROR trying to set the value {0} into the parameter {1} (revit type: {2}), for the product {3}. See details below.", sValue, objProductParam.Name, revitType, objModelProductGraphic.PartNumber));
                                            ServiceLogger.LogError(ex);

                                        }
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            ServiceLogger.LogMessage(string.Format("*** ERROR trying to add parameters to the family instance related to the product {0}, family {1}. type {2}, parameter {3}. The system will try to go to the next parameter. See details below.", objModelProductGraphic.PartNumber, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FilenameDisplay : null, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FamilyType : null, objProductParam != null ? objProductParam.Name : null));
                            ServiceLogger.LogError(ex);

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached only when GetProductFamily or GetParameters itself throws, and then no
                // further parameters are processed for this product.
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to add parameters to the family instance related to the product {0}, family {1}. type {2}. The system will stop adding parameters. See details below.", objModelProductGraphic.PartNumber, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FilenameDisplay : null, objModelProductGraphic is ModelProductGraphicRFA ? (object)(objModelProductGraphic as ModelProductGraphicRFA).FamilyType : null));
                ServiceLogger.LogError(ex);
            }
        }

        /// <summary>
        /// Writes one product's storage fields and catalog values onto one family type in a
        /// project. It opens its own transaction on the symbol's document, so the caller must have
        /// none open there; InsertNativeFamily commits its own first. Unlike
        /// AddProductParameterToFamily it never adds, removes or reconfigures parameters. It only
        /// sets values on type parameters that already exist and are writable, and each failure is
        /// logged per parameter.
        /// </summary>
        public void AddProductParameterToSymbol(FamilySymbol objFamilySymbol, IPRODUCT objProduct, FamilyInsertMode nMode)
        {
            PELRIMEXExtensibleStorageController.SetExtensibleStorage(objFamilySymbol, objProduct);


            try
            {
                // The product family is looked up through the services of the manager registered
                // for the library's location, keyed by the library and the product.
                IPRODUCT_FAMILY prodFamily = PELRIMEX.Core.Services.ServiceManager.Current.GetManager(objProduct.Library.Location).ProductServices.GetFamilyByProdPartNumber(objProduct.Library, objProduct);
                if (prodFamily != null)
                {
                    // All values go into one transaction that is committed after the loop, so
                    // values that were set before a failing parameter are still kept.
                    using (Transaction objParameterTransaction = new Transaction(objFamilySymbol.Document, "objParameterTransaction"))
                    {
                        objParameterTransaction.Start();
                        foreach (IPRODUCT_PARAMETER objProductParam in prodFamily.GetParameters())
                        {
                            try
                            {
                                if (objProductParam == null)
                                    continue;
                                // Parameters flagged for removal are neither removed nor valued at
                                // the symbol level.
                                if (objProductParam.Remove)
                                    continue; // WILL NOT ADD A FIELD THAT IS SUPPOSED TO BE REMOVED
                                if (objProductParam.Name.StartsWith("OFCD_")) //REVIT DON'T ACCEPT PARAM NAME STARTING WITH _ FOR SOME DATA TYPES
                                    continue;

                                // Looks the parameter up by name on the symbol. A name that does
                                // not exist there is ignored without a log entry.
                                Parameter objParameter = objFamilySymbol.get_Parameter(objProductParam.Name);
                                if (objParameter != null)
                                {
                                    if (objParameter.IsReadOnly)
                                        continue;

                                    if (objProductParam.ContainsValue(objProduct.PartNumber))
                                    {
                                        string sValue = objProductParam.GetValue(objProduct.PartNumber);
                                        if (!string.IsNullOrEmpty(sValue))
                                        {
                                            ParameterType revitType = (ParameterType)Enum.Parse(typeof(ParameterType), objProductParam.RevitType.ToString());
                                            try
                                            {
                                                switch (revitType)
                                                {
                                                    case ParameterType.Text:
                                                    case ParameterType.URL:
                                                    case ParameterType.FamilyType:
                                                        objParameter.Set(sValue);
                                                        break;
                                                    // Material values must be an integer element id:
                                                    // "345" becomes ElementId(345), while text such as a
                                                    // material name triggers continue, which moves on to
                                                    // the next catalog parameter.
                                                    case ParameterType.Material:
                                                        int iValue = 0;
                                                        if (!int.TryParse(sValue, out iValue))
                                                            continue; // MATERIAL IS BEING PASSED NOT AS AN ID, THEN JUST CONTINUES
                                                        ElementId objElem = new ElementId(iValue);
                                                        objParameter.Set(objElem);
                                                        break;
                                                    case ParameterType.Integer:
                                                        objParameter.Set(int.Parse(sValue));
                                                        break;
                                                    case ParameterType.Number:
                                                    case ParameterType.Area:
                                                    case ParameterType.Volume:
                                                        // Culture-dependent parse with no unit factor. On a
                                                        // comma-decimal system "1.5" does not parse as 1.5,
                                                        // so the catch below logs it.
                                                        objParameter.Set(double.Parse(sValue));
                                                        break;
                                                    case ParameterType.Angle:
                                                        if (sValue.EndsWith("°", StringComparison.InvariantCultureIgnoreCase))
                                                        {
                                                            sValue = sValue.Replace("°", string.Empty);
                                                        }

                                                        double dAngleDeg = 0;
                                                        if (double.TryParse(sValue, out dAngleDeg))
                                                        {
                                                            // The stripped text is scaled by the library's angle
                                                            // import factor. Text that does not parse is dropped
                                                            // without logging.
                                                            dAngleDeg = dAngleDeg * PELRIMEX.PlugIn.Revit.Utils.PELRIMEXRevitDocumentUtils.GetAngleImportFactor(objProduct.Library.AngleUnit);
                                                            objParameter.Set(dAngleDeg);
                                                        }
                                                        break;
                                                    case ParameterType.Length:
                                                        double dLen = 0;
                                                        if (double.TryParse(sValue, out dLen))
                                                        {
                                                            // CORRECT THE LENGTH
                                                            dLen = dLen * PELRIMEX.PlugIn.Revit.Utils.PELRIMEXRevitDocumentUtils.GetLengthImportFactor(objProduct.Library.ScaleUnit);
                                                            objParameter.Set(dLen);
                                                        }
                                                        break;

                                                    case ParameterType.Force:
                                                    case ParameterType.LinearForce:
                                                    case ParameterType.AreaForce:
                                                    case ParameterType.Moment:
                                                    case ParameterType.HVACAirflow:
                                                    case ParameterType.HVACFriction:
                                                    case ParameterType.HVACCrossSection:
                                                    case ParameterType.HVACVelocity:
                                                    case ParameterType.HVACPower:
                                                    case ParameterType.HVACPowerDensity:
                                                    case ParameterType.HVACPressure:
                                                    case ParameterType.HVACRoughness:
                                                    case ParameterType.HVACTemperature:
                                                    case ParameterType.HVACViscosity:
                                                    case ParameterType.HVACCoolingLoad:
                                                    case ParameterType.HVACCoolingLoadDividedByArea:
                                                    case ParameterType.HVACCoolingLoadDividedByVolume:
                                                    case ParameterType.HVACHeatingLoad:
                                                    case ParameterType.HVACHeatingLoadDividedByArea:
                                                    case ParameterType.HVACHeatingLoadDividedByVolume:
                                                    case ParameterType.ElectricalPotential:
                                                    case ParameterType.ElectricalCurrent:
                                                    case ParameterType.PipingFlow:
                                                    case ParameterType.PipingVelocity:
                                                        // Revit parses the text, units included, using the
                                                        // project's formatting.
                                                        objParameter.SetValueString(sValue);
                                                        break;
                                                    case ParameterType.YesNo:
                                                        // "YES" in any case or "1" gives 1; every other
                                                        // text, such as "no" or "true", gives 0.
                                                        if (sValue.Equals("YES", StringComparison.CurrentCultureIgnoreCase) || sValue.Equals("1"))
                                                        {
                                                            objParameter.Set(1);
                                                        }
                                                        else
                                                        {
                                                            objParameter.Set(0);
                                                        }
                                                        break;

                                                    default:
                                                        break;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                ServiceLogger.LogMessage(string.Format("*** ERROR trying to set the value {0} into the parameter {1}, part number {2} (revit type {3}). The system will try to set the next parameter. See details below", sValue, objProductParam.Name, objProduct.PartNumber, revitType));
                                                ServiceLogger.LogError(ex);
                                            }
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // Catches failures outside the value conversion, such as a null
                                // Name on the catalog parameter, and continues with the next
                                // parameter.
                                ServiceLogger.LogMessage(string.Format("*** ERROR trying to set the parameters for the family {0}. The system will try to set the next parameter. See details below", prodFamily.Name));
                                ServiceLogger.LogError(ex);
                            }

                        }

                        objParameterTransaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when the family lookup, the transaction start or the commit throws, so
                // no parameters of this product are set.
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to set the parameters for the product {0}. The system will stop trying to set parameters. See details below", objProduct.PartNumber));
                ServiceLogger.LogError(ex);
            }
        }

        public void UpdateInstanceParameters(ref FamilyInstance objFamilyInstance, PELRIMEXProduct objPELRIMEXProduct)
        {
            // Writes the product's data into the instance's extensible storage.
            // FamilyInstanceToProduct reads the same storage back later.
            PELRIMEXExtensibleStorageController.SetInstanceExtensibleStorage(objFamilyInstance, objPELRIMEXProduct);
        }

        /// <summary>
        /// Turns the product's "Rotation" property into a rotation about a vertical axis through
        /// the insert point. The value is parsed with invariant culture, multiplied by _dRevAScale
        /// and negated for mirrored placements. A product without the property is left as placed. A
        /// non-numeric value throws FormatException out of this method.
        /// </summary>
        public void RotateElement(ref FamilyInstance fInst, Autodesk.Revit.ApplicationServices.Application app, Document curDoc, XYZInsert ins, PELRIMEXProduct pelrimexProd, bool bIsMirror)
        {
            PELRIMEXProductProperty pelrimexProp = pelrimexProd.GetProperty("Rotation");
            if (pelrimexProp != null)
            {
                // A unit-length vertical segment through the insert point serves as the rotation
                // axis, so the element turns in plan about its own location.
                Autodesk.Revit.DB.Line loc_line = Autodesk.Revit.DB.Line.CreateBound(ins._location, ins._location + new XYZ(0, 0, 1));
                double rotAngle = Convert.ToDouble(pelrimexProp.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevAScale;
                if (bIsMirror)
                {
                    // Mirrored placements turn the opposite way, so a rotation of 90 in the
                    // catalog becomes -90 before the scale factor takes effect.
                    rotAngle = -rotAngle;
                }
                ElementTransformUtils.RotateElement(curDoc, fInst.Id, loc_line, rotAngle);
            }
        }
        #endregion

        #region InQuick
        public Autodesk.Revit.UI.Result InsertDWGAsFamily(string sDocPath, UIApplication objCommandData, ModelProductGraphicDWG2D3D objGraphicDWG, PELRIMEXProduct objPELRIMEXProduct, string sTemplateName, XYZInsert structInsertPoint, ref FamilyInstance objFamilyInstance, ref FamilySymbol objFamilySymbol, FamilyInsertMode nMode)
        {
            // Places on the level the active view was generated from, then runs the full overload.
            var level = objCommandData.ActiveUIDocument.Document.ActiveView.GenLevel;
            return InsertDWGAsFamily(sDocPath, objCommandData, objGraphicDWG, objPELRIMEXProduct, sTemplateName, structInsertPoint, ref objFamilyInstance, ref objFamilySymbol, nMode, level);
        }

        /// <summary>
        /// Builds or reuses a family for a DWG or drawn product and, in import mode, places it in
        /// the active document. An already loaded symbol matching the family name and part number
        /// is reused at once. Otherwise a family document is created from the template, filled with
        /// DWG imports or extrusions, given the product parameters, saved to sDocPath and loaded.
        /// Sub-products are placed recursively into the active document while the family document
        /// is open. Any exception is logged and gives Failed.
        /// </summary>
        public Autodesk.Revit.UI.Result InsertDWGAsFamily(string sDocPath, UIApplication objCommandData, ModelProductGraphicDWG2D3D objGraphicDWG, PELRIMEXProduct objPELRIMEXProduct, string sTemplateName, XYZInsert structInsertPoint, ref FamilyInstance objFamilyInstance, ref FamilySymbol objFamilySymbol, FamilyInsertMode nMode, Autodesk.Revit.DB.Level objLevel)
        {
            try
            {
                if (objGraphicDWG == null)
                    return Autodesk.Revit.UI.Result.Failed;

                string sPropClass = string.Empty;
                // Also yields sPropClass, which decides below between DWG import and drawn
                // geometry.
                string sFamilyName = BuildFamilyName(objGraphicDWG.ProductOwner, objPELRIMEXProduct, ref sPropClass, nMode);
                string sFamilyType = objGraphicDWG.PartNumber;

                Autodesk.Revit.ApplicationServices.Application curApp =
objCommandData.Application;
                Document curDoc = objCommandData.ActiveUIDocument.Document;

                // LOOK THROUGH THE PROJECT TO SEE IF THE FAMILY TYPE HAS
                // ALREADY BEEN LOADED FROM A PREVIOUSLY LINKED FAMILY
                FamilySymbol famSym = FindFamilySymbol(curDoc, sFamilyName, sFamilyType);
                if (famSym != null)
                {
                    objFamilySymbol = famSym;
                    // Reuse path: only import mode places an instance, in its own short
                    // transaction. Other modes just hand back the symbol.
                    if (nMode == FamilyInsertMode.kInsertModePELRIMEXImport)
                    {
                        using (Transaction transaction = new
                       Transaction(curDoc))
                        {
                            // IF THE TYPE NAME IS IN THE PROJECT ALREADY,
                            // THEN WE CAN GO AHEAD AND JUST SET PARAMS AND INSTANCE
                            transaction.Start("Step 1 - Create Family");
                            if (curDoc.IsFamilyDocument)
                                objFamilyInstance = curDoc.FamilyCreate.NewFamilyInstance(structInsertPoint._location, famSym, objLevel, StructuralType.NonStructural);
                            else
                                objFamilyInstance = curDoc.Create.NewFamilyInstance(structInsertPoint._location, famSym, objLevel, StructuralType.NonStructural);
                            transaction.Commit();
                        }
                    }
                    else
                        objFamilyInstance = null;

                    return Autodesk.Revit.UI.Result.Succeeded;
                }

                // NO MATCHING TYPE IS ALREADY LOADED, BUT THE FAMILY CAN BE USED
                // TO CREATE A NEW INSTANCE

                // CONFIRM TEMPLATE FILE
                string sTemplatePath = GetFamilyDocumentFullPath(objCommandData, sTemplateName);
                if (sTemplatePath == null)
                {
                    ServiceLogger.LogMessage(string.Format("*** ERROR trying to add a DWG as a family: cannot find RFT template file: {0}", sTemplateName));
                    return Autodesk.Revit.UI.Result.Failed;
                }


                // Creates an unsaved, in-memory family document from the template. It is saved to
                // sDocPath only after geometry was added.
                Document famDoc = curApp.NewFamilyDocument(sTemplatePath);
                if (famDoc == null)
                {
                    ServiceLogger.LogMessage(string.Format("Error creating a new document [{0}]", sTemplatePath));
                    return Autodesk.Revit.UI.Result.Failed;
                }

                if (famDoc.IsFamilyDocument == false)
                {
                    ServiceLogger.LogMessage(string.Format("Current document is not a family document."));
                    return Autodesk.Revit.UI.Result.Failed;
                }

                // The reference-level view is needed as the target view of the DWG imports and
                // extrusions. A template without one is closed unsaved and the call fails.
                View famView = PELRIMEXRevitDocumentUtils.GetRefLevelView(curApp, famDoc);
                if (famView == null)
                {
                    ServiceLogger.LogMessage(string.Format("Opened wrong template file, please use the provided family template file."));
                    famDoc.Close(false);
                    famDoc.Dispose();
                    return Autodesk.Revit.UI.Result.Failed;
                }

                bool bSucceed = false;
                using (Transaction famTransaction = new Transaction(famDoc))
                {
                    // Every geometry, parameter and save step below runs only when this
                    // transaction on the family document actually started.
                    bSucceed = famTransaction.Start("Step 1 - Insert Family") == TransactionStatus.Started;
                    if (bSucceed)
                    {
                        // IS A DWG ONLY PRODUCT?
                        bool bAdded = false;
                        // DWG route for "GrSyBlockRefEntity" or a product without a class. When
                        // both files exist, bAdded keeps the result of the 3D import, which runs
                        // second.
                        if (sPropClass.CompareTo("GrSyBlockRefEntity") == 0 || sPropClass.Length == 0)
                        {
                            if (objGraphicDWG.Has2D)
                                bAdded = InsertDWGProduct(famDoc, famView, objGraphicDWG.GetFullFilename2D(), false, false, true);
                            if (objGraphicDWG.Has3D)
                                bAdded = InsertDWGProduct(famDoc, famView, objGraphicDWG.GetFullFilename3D(), true, true, false);
                        }
                        // TRY TO INSERT AS A SYSTEM
                        else if (objPELRIMEXProduct != null)
                        {
                            // Any other class is built as geometry by InsertComplexProduct, but
                            // only when a product object was given. Classes it does not know
                            // return false.
                            bAdded = InsertComplexProduct(famDoc, famView, objPELRIMEXProduct, sPropClass, structInsertPoint);
                        }

                        if (objPELRIMEXProduct != null)
                        {
                            // Sub-products are placed as separate instances in the active
                            // document, not inside this family, each at its own transform relative
                            // to the catalog origin.
                            PELRIMEXProduct[] prods = objPELRIMEXProduct.GetSubProducts();
                            foreach (PELRIMEXProduct prod in prods)
                            {
                                // The 12-number transform is read as a row-major 3x4 matrix:
                                // columns 0, 1 and 2 become BasisX, BasisY and BasisZ, column 3
                                // the origin, and every entry is scaled by _dRevLScale. For
                                // example, entries 3, 7 and 11 equal to 10, 0 and 0 with a scale
                                // of 0.5 give the origin (5, 0, 0).
                                Autodesk.Revit.DB.Transform t = Autodesk.Revit.DB.Transform.Identity;
                                t.BasisX = new XYZ(prod.Transform[0] * structInsertPoint._dRevLScale, prod.Transform[4] * structInsertPoint._dRevLScale, prod.Transform[8] * structInsertPoint._dRevLScale);
                                t.BasisY = new XYZ(prod.Transform[1] * structInsertPoint._dRevLScale, prod.Transform[5] * structInsertPoint._dRevLScale, prod.Transform[9] * structInsertPoint._dRevLScale);
                                t.BasisZ = new XYZ(prod.Transform[2] * structInsertPoint._dRevLScale, prod.Transform[6] * structInsertPoint._dRevLScale, prod.Transform[10] * structInsertPoint._dRevLScale);
                                t.Origin = new XYZ(prod.Transform[3] * structInsertPoint._dRevLScale, prod.Transform[7] * structInsertPoint._dRevLScale, prod.Transform[11] * structInsertPoint._dRevLScale);

                                // The angle from BasisX to BasisY is measured about the normalized
                                // BasisZ and lies between 0 and 2π. A right-handed frame gives
                                // π/2, while X=(1,0,0), Y=(0,-1,0), Z=(0,0,1) gives 3π/2 and a
                                // determinant of -1. Both tests must hold to count as mirrored,
                                // and uniform scaling does not change the sign of the determinant.
                                double dAngle = t.BasisX.AngleOnPlaneTo(t.BasisY, t.BasisZ.Normalize());
                                double dMirror = t.Determinant;
                                bool bIsMirror = (dMirror < 0) && (dAngle > (Math.PI / 2));

                                XYZ xyzLoc = t.Origin;

                                // GETTING THE MODEL
                                ModelProductGraphicDWG2D3D objKidGraphicDWG = null;
                                // The cache key is prod.Id + prod.LibraryId. The insertable
                                // product is fetched once per key, and even a null result is
                                // stored, so a failed lookup is not repeated for the same key.
                                if (PELRIMEXImportExportController.m_mapProxiesDWGs.ContainsKey(prod.Id + prod.LibraryId))
                                {
                                    objKidGraphicDWG = PELRIMEXImportExportController.m_mapProxiesDWGs[prod.Id + prod.LibraryId] as ModelProductGraphicDWG2D3D;
                                }
                                else
                                {
                                    prod.GetProperty("PELRIMEXClass");
                                    objKidGraphicDWG = PELRIMEXImportExportController.GetInsertableProduct(prod.Id, prod.LibraryId) as ModelProductGraphicDWG2D3D;
                                    PELRIMEXImportExportController.m_mapProxiesDWGs[prod.Id + prod.LibraryId] = objKidGraphicDWG;
                                }

                                if (objKidGraphicDWG != null)
                                {
                                    // Each sub-family is saved to a temporary RFA named from a
                                    // constant prefix and the product id. The file is deleted once
                                    // the sub-product has been inserted and loaded.
                                    string sSubDocPath = Path.Combine(Path.GetTempPath(), RALMETEC_Fields_Family.JALDEFEN_RALMETEC_TEMP_FAMILY + prod.Id + ".rfa");
                                    FamilyInstance objNewFamilyInstance = null;
                                    FamilySymbol objNewFamilySymbol = null;
                                    // Copying the struct keeps the parent's scale factors and
                                    // changes only the location, so the caller's structInsertPoint
                                    // is not modified.
                                    XYZInsert objNewInsert = structInsertPoint;
                                    objNewInsert._location = xyzLoc;

                                    // The recursive call goes through the overload that takes the
                                    // active view's level rather than objLevel, and its result is
                                    // not checked. Sub-products of sub-products recurse the same
                                    // way.
                                    InsertDWGAsFamily(sSubDocPath, objCommandData, objKidGraphicDWG, prod, sTemplateName, objNewInsert, ref objNewFamilyInstance, ref objNewFamilySymbol, nMode);
                                    // An instance exists only in import mode, when the recursive
                                    // call placed one. It is then rotated about its own location
                                    // and tagged with the sub-product's storage.
                                    if (objNewFamilyInstance != null)
                                    {
                                        RotateElement(ref objNewFamilyInstance, curApp, curDoc, objNewInsert, prod, bIsMirror);
                                        UpdateInstanceParameters(ref objNewFamilyInstance, prod);
                                    }

                                    System.IO.File.Delete(sSubDocPath);
                                }
                            }
                        }

                        // With no geometry added, the family is not saved. Any existing file at
                        // sDocPath is deleted, the transaction is rolled back, the document is
                        // closed and the call returns Failed.
                        if (bAdded == false)
                        {
                            // FORCE TO NOT BE LOADING UNNEDED EMPTY FA
                            System.IO.File.Delete(sDocPath);

                            famTransaction.RollBack();
                            famDoc.Close(false);
                            famDoc.Dispose();
                            ServiceLogger.LogMessage(string.Format("Product ignored [{0}]", sDocPath));
                            return Autodesk.Revit.UI.Result.Failed;
                        }

                        // BEFORE TO SAVE, UPDATES THEN PARAMETERS TO THE RIGHT VALUES
                        AddProductParameterToFamily(famDoc.FamilyManager, objGraphicDWG, nMode, true);

                        famTransaction.Commit();
                        // The old file is deleted before the save, and OverwriteExistingFile is
                        // set as well, so the save replaces whatever sits at sDocPath.
                        System.IO.File.Delete(sDocPath);

                        Autodesk.Revit.DB.SaveAsOptions option = new Autodesk.Revit.DB.SaveAsOptions();
                        option.OverwriteExistingFile = true;
                        famDoc.SaveAs(sDocPath, option);
                    }
                }


                // Closed without saving, since the content was already written by SaveAs. The
                // active document then loads that file.
                famDoc.Close(false);
                famDoc.Dispose();


                using (Transaction transaction = new Transaction(curDoc))
                {
                    // IF NOT ALREADY LOADED WE CAN GO FOR A TRANSACTION TO LOAD THE
                    // TYPE AND CREATE A NEW INSTANCE
                    transaction.Start("Step 1 - Load Family");
                    {

                        Family newFamily = null;
                        if (curDoc != null)
                        {
                            // Loads the saved RFA into the active document. If no Family object
                            // comes back, nothing is placed and the call still returns Succeeded.
                            curDoc.LoadFamily(sDocPath, out newFamily);
                            if (newFamily != null)
                            {
                                // The family is renamed to author_part, whatever the file was
                                // called, so a later FindFamilySymbol with the same name finds it.
                                newFamily.Name = sFamilyName;
                                // SEE IF FAMILY HAS MORE THAN ONE TYPE IN THEM
                                foreach (FamilySymbol curSym in newFamily.Symbols)
                                {
                                    objFamilySymbol = curSym;
                                    if (nMode == FamilyInsertMode.kInsertModePELRIMEXImport)
                                    {
                                        if (!curDoc.IsFamilyDocument)
                                            objFamilyInstance = curDoc.Create.NewFamilyInstance(structInsertPoint._location, curSym, objLevel, StructuralType.NonStructural);
                                        else
                                            objFamilyInstance = curDoc.FamilyCreate.NewFamilyInstance(structInsertPoint._location, curSym, objLevel, StructuralType.NonStructural);
                                    }
                                    else
                                        objFamilyInstance = null;
                                }

                            }
                        }

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage("***ERROR trying to insert family using the methods InsertFamily. See details below.");
                ServiceLogger.LogError(ex);
                return Autodesk.Revit.UI.Result.Failed;
            }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        #endregion
        #region InOld
        /**
         * Inserts  a RFA model as a new family called "family_name" and stored on the "sFullDocPath".
         * It the Family is already loaded on the Cur Revit Document, will add a new instance to used it.
         */
        public Autodesk.Revit.UI.Result InsertNativeFamily(UIApplication objCommandData, ModelProductGraphicRFA objGraphicRFA, string sDocPath, XYZInsert structInsertPoint, ref FamilyInstance objFamilyInstance, ref FamilySymbol objFamiySymbol, ref int iLstFamilyWrong, FamilyInsertMode nMode)
        {
            // Places on the level of the active view, then runs the full overload.
            var level = objCommandData.ActiveUIDocument.Document.ActiveView.GenLevel;
            return InsertNativeFamily(objCommandData, objGraphicRFA, sDocPath, structInsertPoint, ref objFamilyInstance, ref objFamiySymbol, ref iLstFamilyWrong, nMode, level);
        }

        /// <summary>
        /// Loads a native RFA into the active document and places the requested type. Quick mode
        /// hands everything to QuickInsert. In Normal mode a loaded symbol with the same family and
        /// type name is reused. Otherwise the family is loaded, opened with EditFamily, given
        /// lookup tables and product parameters, loaded back, and then every type shared with other
        /// catalog products receives its values. Failures roll back, show a message box and return
        /// Failed.
        /// </summary>
        public Autodesk.Revit.UI.Result InsertNativeFamily(UIApplication objCommandData, ModelProductGraphicRFA objGraphicRFA, string sDocPath, XYZInsert structInsertPoint, ref FamilyInstance objFamilyInstance, ref FamilySymbol objFamiySymbol, ref int iLstFamilyWrong, FamilyInsertMode nMode, Autodesk.Revit.DB.Level objLevel)
        {
            if (objGraphicRFA == null)
                return Autodesk.Revit.UI.Result.Failed;
            if (ServiceRegistryPELRIMEXPluginRevit.GetInsertMode(objCommandData) == PELRIMEX.PlugIn.Revit.Utils.InsertMode.Quick)
            {
                return QuickInsert(objCommandData, objGraphicRFA, sDocPath, structInsertPoint, ref objFamilyInstance, ref objFamiySymbol, ref iLstFamilyWrong, nMode, objLevel);
            }

            //  BUILD UP VARIABLES
            //
            // FAMILYDOC  -> used to load the RFA file on the current document
            // FAMILYTYPE -> the main type who have all properties added, and will reflect to the others types
            //               because all has the same RFA file.
            //
            Document curDoc = objCommandData.ActiveUIDocument.Document;
            // The family name is the file name without its extension, so "Desk.rfa" is looked up
            // as family "Desk".
            string sFamilyName = Path.GetFileNameWithoutExtension(sDocPath);
            string sFamilyType = objGraphicRFA.FamilyType;

            using (Transaction transaction = new Transaction(objCommandData.ActiveUIDocument.Document))
            {
                // One Transaction object serves as "Step 1" around the load and later as "Step 2"
                // around the placement.
                transaction.Start("Step 1 - Insert command");

                // AVOID OPEN ANOTHER RFA FILE ON THE DOCUMENT
                FamilySymbol famSymbol = null;
                // Reuse happens only in Normal mode; in any other mode that is not Quick, the
                // family is reloaded and edited on every call.
                if (ServiceRegistryPELRIMEXPluginRevit.GetInsertMode(objCommandData) == PELRIMEX.PlugIn.Revit.Utils.InsertMode.Normal)
                {
                    famSymbol = FindFamilySymbol(curDoc, sFamilyName, sFamilyType);
                    if (famSymbol != null)
                    {
                        objFamiySymbol = famSymbol;
                        if (nMode == FamilyInsertMode.kInsertModePELRIMEXImport)
                            InsertInstance(ref structInsertPoint, ref objFamilyInstance, ref iLstFamilyWrong, curDoc, objLevel, famSymbol);
                        else
                            objFamilyInstance = null;

                        transaction.Commit();
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                }

                // The progress window counts five steps that match the SetMessage calls below.
                MarqueeWindow window = new MarqueeWindow(PELRIMEXRevitInterfaceController.RevitWindow.Handle, string.Format("Inserting family {0}", sFamilyName), "Preparing...");
                window.Show(5, "Loading Family...");

                Family newFamily = null;
                PELRIMEXLoadFamilyOptions famOptions = new PELRIMEXLoadFamilyOptions();
                // The same options object is passed again when the edited family is loaded back
                // into the project.
                if (curDoc.LoadFamily(sDocPath, famOptions, out newFamily))
                {
                    // Pumps the message loop so the progress window can repaint during the long
                    // operations that follow.
                    System.Windows.Forms.Application.DoEvents();

                    if (newFamily != null)
                    {
                        window.SetMessage("Editing Family...", 1);
                        // The project transaction must be committed here because Revit refuses
                        // EditFamily while a transaction is open in the project.
                        transaction.Commit();
                        Document famDoc = curDoc.EditFamily(newFamily);


                        if (famDoc != null)
                        {
                            using (Transaction famTransaction = new Transaction(famDoc))
                            {
                                try
                                {
                                    famTransaction.Start("Editing Family"); // will close before loading the family at the original document

                                    window.SetMessage("Checking Lookup Tables...", 2);

                                    // CHECK FOR LOOKUP TABLES (in case they are in use by the family!)
                                    foreach (FamilySymbol fSymbol in newFamily.Symbols)
                                    {
                                        if (fSymbol.Name.Equals(CONST_S_LOOKUPTABLE_TYPENAME, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            // THERE IS A LOOKUP TABLE TO BE CAPTURED!
                                            string sLookupFolder = objGraphicRFA.GetFullFilename().Replace(objGraphicRFA.FilenameDisplay, "");

                                            // check for lookup table folder location
                                            string sRevitLookupPath = GetRevitLookupTablePath(objCommandData);
                                            // The Revit lookup folder serves only as a gate:
                                            // without it, the import of the lookup tables is
                                            // skipped for this family.
                                            if (string.IsNullOrEmpty(sRevitLookupPath))
                                            {
                                                ServiceLogger.LogMessage(string.Format("*** INFORMATION: the system did not check for Lookup Tables in the family {0} because this Revit version does not have a Lookup Table folder", newFamily.Name));
                                                break;
                                            }

                                            // GET THE PARAMETER OF THE LOOKUP TABLE
                                            var objParamCSV = GetLookupTableNameParameter(fSymbol);
                                            if (objParamCSV != null)
                                            {
                                                ImportLookupTableFile(famDoc, newFamily.Id, sLookupFolder, objParamCSV.AsString());
                                            }
                                            else
                                            {
                                                ServiceLogger.LogMessage(string.Format("*** INFORMATION: the system was not able to find the parameter {0} in the family {1}, type {2}.", CONST_S_LOOKUPTABLE_PARAMNAME, newFamily.Name, CONST_S_LOOKUPTABLE_TYPENAME));
                                            }

                                            // CHECK FOR NESTED LOOKUP TABLES
                                            List<FamilyInstance> lstNestedInstances = PELRIMEX.PlugIn.Revit.Utils.NestedFamilyFunctions.GetFilteredNestedFamilyInstances(string.Empty, CONST_S_LOOKUPTABLE_TYPENAME, famDoc, false);
                                            foreach (FamilyInstance objNestedInstance in lstNestedInstances)
                                            {
                                                var objNestedParamCSV = GetLookupTableNameParameter(objNestedInstance.Symbol);
                                                if (objNestedParamCSV != null)
                                                {
                                                    // Each nested table is imported twice: into the
                                                    // outer family document, and into the nested family
                                                    // itself. The second import edits the nested family
                                                    // and loads it back, which needs the family
                                                    // transaction closed, so the transaction is
                                                    // committed before and restarted after.
                                                    ImportLookupTableFile(famDoc, newFamily.Id, sLookupFolder, objNestedParamCSV.AsString());
                                                    famTransaction.Commit();
                                                    ImportLookupTableFile(famDoc, objNestedInstance.Symbol.Family, sLookupFolder, objNestedParamCSV.AsString());
                                                    famTransaction.Start();
                                                }
                                                else
                                                {
                                                    ServiceLogger.LogMessage(string.Format("*** INFORMATION: the system was not able to find the parameter {0} in the nested family {1}, type {2}.", CONST_S_LOOKUPTABLE_PARAMNAME, objNestedInstance.Name, CONST_S_LOOKUPTABLE_TYPENAME));
                                                }
                                            }
                                            break;
                                        }
                                    }

                                    window.SetMessage("Adding custom parameters...", 3);

                                    try
                                    {
                                        // No new type is created here: values go to the family
                                        // manager's current type, and definitions apply to the
                                        // whole family.
                                        AddProductParameterToFamily(famDoc.FamilyManager, objGraphicRFA, nMode, false);
                                    }
                                    catch (Exception exAddParams)
                                    {
                                        window.Close();
                                        if (famTransaction.HasStarted())
                                            famTransaction.RollBack();
                                        ServiceLogger.LogMessage(string.Format("***ERROR adding parameters to family [{0}]. See details below.", sDocPath));
                                        ServiceLogger.LogError(exAddParams);
                                        MessageBox.Show(string.Format(CONST_S_SET_PARAMETER_ERROR, exAddParams.Message), CONST_S_SET_PARAMETER_ERROR_CAPTION, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        return Autodesk.Revit.UI.Result.Failed;
                                    }

                                    // REFRESH THE FAMILY TO THE PARENT DOCUMENT
                                    try
                                    {
                                        window.SetMessage("Updating Family...", 4);
                                        // This reloads the edited family into the project with the
                                        // add-in's load options, so the project copy picks up the
                                        // new parameters. The family it returns replaces newFamily
                                        // for the type update below. The family document's
                                        // transaction is committed first, because the family
                                        // document must not be modifiable here.
                                        famTransaction.Commit();
                                        newFamily = famDoc.LoadFamily(curDoc, famOptions);
                                    }
                                    catch (Exception exLoadEdited)
                                    {
                                        window.Close();
                                        if (famTransaction.HasStarted())
                                            famTransaction.RollBack();
                                        ServiceLogger.LogMessage(string.Format("***ERROR trying to load the edited family [{0}] into the current project. See details below.", sDocPath));
                                        ServiceLogger.LogError(exLoadEdited);
                                        MessageBox.Show(string.Format(CONST_S_LOAD_EDITED_FAMILY_ERROR, sDocPath, exLoadEdited.Message), CONST_S_LOAD_EDITED_FAMILY_ERROR_CAPTION, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                        return Autodesk.Revit.UI.Result.Failed;
                                    }
                                }
                                finally
                                {
                                    // The family document is closed unsaved on every exit, early
                                    // returns included. Changes persist only through the
                                    // LoadFamily into the project.
                                    famDoc.Close(false);
                                    famDoc.Dispose();
                                }
                            }

                            window.SetMessage("Updating Types...", 5);
                            try
                            {
                                // Every catalog product that shares this RFA file is matched to a
                                // family type by type name, so one insert refreshes the values of
                                // all types of the file.
                                var products = objGraphicRFA.GetAllProductsSharingThisFamily();
                                bool bFound = false;

                                foreach (FamilySymbol symbol in newFamily.Symbols)
                                {
                                    foreach (IPRODUCT product in products)
                                    {
                                        // Matching ignores case. Only the first matching product
                                        // per type is used, because of the break below.
                                        if (product.RFA.FamilyType.Equals(symbol.Name, StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            // Runs with the project transaction closed, since this
                                            // call opens its own transaction on the project.
                                            AddProductParameterToSymbol(symbol, product, nMode);
                                            // Only the requested type is handed back and, in
                                            // import mode, placed. The other types just receive
                                            // their values.
                                            if (symbol.Name.Equals(sFamilyType, StringComparison.InvariantCultureIgnoreCase))
                                            {
                                                // THE SELECTED TYPE CAN BE REFLECTED IN THE INSTANCE PARAMETER MODIFICATION
                                                bFound = true;
                                                objFamiySymbol = symbol;
                                                if (nMode == FamilyInsertMode.kInsertModePELRIMEXImport)
                                                {
                                                    // A second round on the same Transaction object
                                                    // wraps only the placement of the requested type.
                                                    transaction.Start("Step 2 - Insert command");
                                                    InsertInstance(ref structInsertPoint, ref objFamilyInstance, ref iLstFamilyWrong, curDoc, objLevel, objFamiySymbol);
                                                    transaction.Commit();
                                                }
                                                else
                                                    objFamilyInstance = null;
                                            }

                                            // Stops looking through products once one matched this
                                            // type, then moves on to the next type.
                                            break;
                                        }
                                    }
                                }

                                window.Close();
                                // If the requested type is absent, the call fails with a message,
                                // although the types that matched have already received their
                                // values.
                                if (!bFound)
                                {
                                    MessageBox.Show(string.Format(CONST_S_TYPE_NOT_FOUND, objGraphicRFA.FamilyType, Path.GetFileName(sDocPath), objGraphicRFA.PartNumber), CONST_S_TYPE_NOT_FOUND_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                    return Autodesk.Revit.UI.Result.Failed;
                                }

                                return Autodesk.Revit.UI.Result.Succeeded;
                            }
                            catch (Exception exFinalStep)
                            {
                                window.Close();
                                // The transaction may be in its "Step 2" round here if placement
                                // threw.
                                if (transaction.HasStarted())
                                    transaction.RollBack();
                                ServiceLogger.LogMessage(string.Format("***ERROR editing the family [{0}]. See details below.", sDocPath));
                                ServiceLogger.LogError(exFinalStep);
                                MessageBox.Show(string.Format(CONST_S_INSERT_TYPE_ERROR, exFinalStep.Message), CONST_S_INSERT_TYPE_ERROR_CAPTION, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                                return Autodesk.Revit.UI.Result.Failed;
                            }
                        }
                        else
                        {
                            window.Close();
                            if (transaction.HasStarted())
                                transaction.RollBack();
                            ServiceLogger.LogMessage(string.Format("***ERROR trying to open the family [{0}] for edition (current doc [{1}]). The method InsertNativeFamily has failed and will return RevitCommandResult.Failed", sDocPath, curDoc.PathName));
                            MessageBox.Show(string.Format(CONST_S_EDIT_FAMILY_ERROR, sDocPath), CONST_S_EDIT_FAMILY_ERROR_CAPTION, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return Autodesk.Revit.UI.Result.Failed;
                        }
                    }
                    else
                    {
                        window.Close();
                        if (transaction.HasStarted())
                            transaction.RollBack();
                        // LoadFamily reported success but produced no Family object, so there is
                        // nothing to edit or place.
                        ServiceLogger.LogMessage(string.Format("***ERROR trying to load the family [{0}] into the current doc ({1}). The Family was loaded, but the object remained NULL. The method InsertNativeFamily has failed and will return RevitCommandResult.Failed", sDocPath, curDoc.PathName));
                        MessageBox.Show(string.Format(CONST_S_LOAD_FAMILY_ERROR, sDocPath), CONST_S_LOAD_FAMILY_ERROR_CAPTION, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                }
                else
                {
                    window.Close();
                    if (transaction.HasStarted())
                        transaction.RollBack();
                    // LoadFamily returned false: the file could not be loaded into the project.
                    ServiceLogger.LogMessage(string.Format("***ERROR trying to load the family [{0}] into the current doc ({1}). The method InsertNativeFamily has failed and will return RevitCommandResult.Failed", sDocPath, curDoc.PathName));
                    MessageBox.Show(string.Format(CONST_S_LOAD_FAMILY_ERROR, sDocPath), CONST_S_LOAD_FAMILY_ERROR_CAPTION, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
        }
        #endregion
        #region QInsert

        /// <summary>
        /// Faster path without editing: it reuses a loaded symbol or loads only the requested type
        /// from the RFA, then places it in import mode. No lookup tables or product parameters are
        /// written. Everything runs inside one "Step 1" transaction that is committed on success
        /// and rolled back on failure.
        /// </summary>
        private Autodesk.Revit.UI.Result QuickInsert(UIApplication objCommandData, ModelProductGraphicRFA objGraphicRFA, string sDocPath, XYZInsert structFamilyInsert, ref FamilyInstance objFamilyInstance, ref FamilySymbol objFamilySymbol, ref int iLstFamilyWrong, FamilyInsertMode nMode, Autodesk.Revit.DB.Level objLevel)
        {
            var sFamilyType = objGraphicRFA.FamilyType;


            Autodesk.Revit.ApplicationServices.Application curApp = objCommandData.Application;
            Document curDoc = objCommandData.ActiveUIDocument.Document;
            string sFamilyName = Path.GetFileNameWithoutExtension(sDocPath);

            // CHECK TO SEE IF THE FAMILY IS LOADED INTO THE DOCUMENT
            using (Transaction transaction = new Transaction(objCommandData.ActiveUIDocument.Document))
            {

                transaction.Start("Step 1 - Insert command");


                // Uses the same family-name and type-name match as the full path, so a type loaded
                // earlier by either path is reused.
                FamilySymbol famSymbol = FindFamilySymbol(curDoc, sFamilyName, sFamilyType);
                if (famSymbol != null)
                {
                    objFamilySymbol = famSymbol;
                    if (nMode == FamilyInsertMode.kInsertModePELRIMEXImport)
                        InsertInstance(ref structFamilyInsert, ref objFamilyInstance, ref iLstFamilyWrong, curDoc, objLevel, famSymbol);
                    else
                        objFamilyInstance = null;

                    transaction.Commit();
                    return Autodesk.Revit.UI.Result.Succeeded;
                }

                MarqueeWindow window = new MarqueeWindow(PELRIMEXRevitInterfaceController.RevitWindow.Handle, "Loading type...");
                try
                {
                    window.Show(1, 2, string.Format("Loading type [{0}]", sFamilyType));

                    FamilySymbol invSymbol = null;
                    PELRIMEXLoadFamilyOptions famOptions = new PELRIMEXLoadFamilyOptions();
                    // Loads only the named type of the file. False means the type was not loaded,
                    // so the out parameters are cleared and the user is told.
                    if (curDoc.LoadFamilySymbol(sDocPath, sFamilyType, famOptions, out invSymbol))
                    {
                        objFamilySymbol = invSymbol;
                        if (nMode == FamilyInsertMode.kInsertModePELRIMEXImport)
                            InsertInstance(ref structFamilyInsert, ref objFamilyInstance, ref iLstFamilyWrong, curDoc, objLevel, invSymbol);
                        else
                            objFamilyInstance = null;

                        transaction.Commit();
                        return Autodesk.Revit.UI.Result.Succeeded;
                    }
                    else
                    {
                        if (transaction.HasStarted())
                            transaction.RollBack();
                        objFamilySymbol = null;
                        objFamilyInstance = null;

                        MessageBox.Show(string.Format(CONST_S_TYPE_NOT_FOUND, objGraphicRFA.FamilyType, Path.GetFileName(sDocPath), objGraphicRFA.PartNumber), CONST_S_TYPE_NOT_FOUND_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return Autodesk.Revit.UI.Result.Failed;
                    }
                }
                finally
                {
                    // The progress window is closed on every exit, including exceptions, while the
                    // using block disposes the transaction.
                    window.Close();
                }
            }
        }


        /// <summary>
        /// Finds a loaded family type by type name and family name, ignoring case in both. Example:
        /// two families each with a type "Standard" are told apart by the family name. Returns null
        /// when no symbol matches both names.
        /// </summary>
        private FamilySymbol FindFamilySymbol(Document objDocument, String sFamilyName, String sSymbolName)
        {
            // LOOK THROUGH THE DOCUMENT TO SEE IF THE FAMILY TYPE HAS BEEN LOADED
            FilteredElementCollector objCollector = new FilteredElementCollector(objDocument);
            objCollector.OfClass(typeof(FamilySymbol));

            // The OfClass filter means each element cast here is a FamilySymbol. This first pass
            // keeps every symbol whose name matches.
            IEnumerable<Element> collection = objCollector.Where(objFamilyElement => (objFamilyElement as FamilySymbol).Name.Equals(sSymbolName, StringComparison.InvariantCultureIgnoreCase));
            if (collection == null || collection.Count() == 0)
                return null;

            // Among the type-name matches, returns the first whose family name also matches, or
            // null.
            Element objElementFamilySym = collection.FirstOrDefault(objFamilySymbolElement => (objFamilySymbolElement as FamilySymbol).Family.Name.Equals(sFamilyName, StringComparison.InvariantCultureIgnoreCase));
            return objElementFamilySym as FamilySymbol;
        }


        #endregion

        /// <summary>
        /// Depth-first search that returns the first match in a folder before looking into its
        /// subfolders, which are visited in listing order. A missing folder gives null. The file
        /// name is used as a GetFiles search pattern, so a name with * or ? matches several files
        /// and the first listed wins.
        /// </summary>
        private string SearchFile(string sPath, string sFileName)
        {
            if (!PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.DirectoryExists(sPath))
                return null;
            string[] files = Directory.GetFiles(sPath, sFileName);
            foreach (string s in files)
            {
                return s;
            }

            foreach (string s in Directory.GetDirectories(sPath))
            {
                var sFound = SearchFile(s, sFileName);
                if (sFound != null)
                    return sFound;
            }

            return null;
        }

        // LOOKUP TABLE STUFF

        public string GetRevitLookupTablePath(UIApplication objRevitData)
        {
            // Finds the lookup-table folder from Revit's INI settings. It first tries an INI
            // beside the running executable (Revit.exe gives Revit.ini), accepted only if the
            // folder read from it exists. Then it tries
            // AppData\Autodesk\Revit\<VersionName>\Revit.ini, whose value is returned without
            // checking that the folder exists. With neither file, it returns null.
            // InsertNativeFamily only checks the result for emptiness.
            string sIniPath = string.Empty;
            string sIniFolder = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            if (!string.IsNullOrEmpty(sIniFolder))
            {
                sIniPath = Path.ChangeExtension(sIniFolder, "ini");
            }

            if (PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.FileExists(sIniPath))
            {
                // Revit < 2015
                string sResult = GetRevitLookupTablePathFromINI(sIniPath);

                if (PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.DirectoryExists(sResult))
                    return sResult;
            }

            sIniFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            // VersionName comes from the running application, so each Revit version reads its own
            // INI under the roaming AppData folder.
            sIniPath = Path.Combine(sIniFolder, string.Format("Autodesk\\Revit\\{0}\\Revit.ini", objRevitData.Application.VersionName));
            if (PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.FileExists(sIniPath))
            {
                // Revit >= 2015
                return GetRevitLookupTablePathFromINI(sIniPath);
            }

            return null;

        }
        /// <summary>
        /// Scans the INI line by line and takes the value of the first line starting with
        /// "LookupTableLocation=". If a "Pipe" subfolder exists there it is returned instead. A
        /// missing key or an empty value gives string.Empty. Example:
        /// "LookupTableLocation=C:\Tables" gives "C:\Tables\Pipe" if that folder exists, else
        /// "C:\Tables".
        /// </summary>
        private string GetRevitLookupTablePathFromINI(string sINIPath)
        {
            using (TextReader tr = new StreamReader(sINIPath))
            {
                string sLine = string.Empty;
                string sResult = string.Empty;
                while ((sLine = tr.ReadLine()) != null)
                {
                    if (sLine.StartsWith("LookupTableLocation="))
                    {
                        sResult = sLine.Replace("LookupTableLocation=", "");
                        break;
                    }
                }

                tr.Close();

                // Empty results skip the Pipe check, so the caller gets string.Empty, which the
                // DirectoryExists check and the emptiness test then reject.
                if (!string.IsNullOrEmpty(sResult))
                {
                    string sPipe = Path.Combine(sResult, "Pipe");
                    if (PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.DirectoryExists(sPipe))
                        return sPipe;
                    else
                        return sResult;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Copies a CSV from the source folder into a destination folder; sDestinationFile is
        /// combined with the CSV name, so it acts as a folder. An exact name match is copied and
        /// overwritten. Otherwise, if the name lacks ".csv", the extension is appended on both
        /// sides and tried again. Example: "sizes" is looked for first, then "sizes.csv" is copied
        /// to "&lt;dest&gt;\sizes.csv". A missing file is only logged.
        /// </summary>
        private void CopyLookupTableFile(string sSourceFolder, string sDestinationFile, string sCSVName)
        {
            string sOriginalCSV = Path.Combine(sSourceFolder, sCSVName);
            sDestinationFile = PELRIMEX.Core.Utils.IOLongPaths.ZlpPathHelper.Combine(sDestinationFile, sCSVName);

            if (PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.FileExists(sOriginalCSV))
            {
                PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.CopyFile(sOriginalCSV, sDestinationFile, true);
                ServiceLogger.LogMessage(string.Format("*** INFORMATION: lookup table file {0} copied to {1}", sOriginalCSV, sDestinationFile));
                return;
            }

            // The extension test is case-sensitive, so a name like "SIZES.CSV" that is not found
            // gets ".csv" appended and becomes "SIZES.CSV.csv".
            if (!sOriginalCSV.EndsWith(".csv"))
            {
                // CHECK THE EXTENSION
                string sNewName = string.Format("{0}.csv", sOriginalCSV);
                if (!sDestinationFile.EndsWith(".csv"))
                {
                    sDestinationFile = string.Format("{0}.csv", sDestinationFile);
                }
                if (PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.FileExists(sNewName))
                {
                    PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.CopyFile(sNewName, sDestinationFile, true);
                    ServiceLogger.LogMessage(string.Format("*** INFORMATION: lookup table file {0} copied to {1}", sNewName, sDestinationFile));
                    return;
                }
                else
                {
                    ServiceLogger.LogMessage(string.Format("*** INFORMATION: lookup table [{0}] was specified in the parameter [{1}] but the file [{2}] was not found. The destination would be [{3}]", sCSVName, BuiltInParameter.SYMBOL_LOOKUP_TABLE, sNewName, sDestinationFile));
                }
            }
            else
            {
                ServiceLogger.LogMessage(string.Format("*** INFORMATION: lookup table [{0}] was specified in the parameter [{1}] but the file [{2}] was not found. The destination would be [{3}]. OBS: the error is either in the FAMILY or in the LIBRARY", sCSVName, BuiltInParameter.SYMBOL_LOOKUP_TABLE, sOriginalCSV, sDestinationFile));
            }
        }

        /// <summary>
        /// Imports a table into a nested family: it opens the nested family for editing from the
        /// outer family document, imports the CSV in its own transaction, then loads the edited
        /// family back into the outer document. The outer document must have no open transaction;
        /// InsertNativeFamily commits its own before calling. A CSV that is missing or fails to
        /// import rolls back and loads nothing back, and each failure is logged and ends the
        /// method.
        /// </summary>
        private void ImportLookupTableFile(Autodesk.Revit.DB.Document objFamilyDocument, Autodesk.Revit.DB.Family objFamily, string sSourceFolder, string sCSVName)
        {
            Document objEditedFamilyDocument;
            try
            {
                // EditFamily returns a separate document for the nested family; a null result ends
                // the method quietly.
                objEditedFamilyDocument = objFamilyDocument.EditFamily(objFamily);
                if (objEditedFamilyDocument == null)
                    return;

            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to edit the family in the document [{0}] to import the lookup table [{1}]. See details below.", objFamilyDocument.Title, sCSVName));
                ServiceLogger.LogError(ex);
                return;
            }

            using (Transaction objTrans = new Transaction(objEditedFamilyDocument, "Nested Family Lookup Table"))
            {
                objTrans.Start();
                // The bool overload does the actual import, using the id of the Family object
                // passed in.
                if (!ImportLookupTableFile(objEditedFamilyDocument, objFamily.Id, sSourceFolder, sCSVName))
                {
                    objTrans.RollBack();
                    return;
                }

                try
                {
                    objTrans.Commit();
                }
                catch (Exception ex)
                {
                    objTrans.RollBack();
                    ServiceLogger.LogMessage(string.Format("*** ERROR trying to commit the transaction for the family [{0}] while trying to import the lookup table [{1}]. See details below.", objFamilyDocument.Title, sCSVName));
                    ServiceLogger.LogError(ex);
                    return;
                }
            }

            try
            {
                // Loading back with LoadFamilyAndOverrideValues replaces the nested family inside
                // the outer family document, which carries the imported table up one level.
                objEditedFamilyDocument.LoadFamily(objFamilyDocument, new LoadFamilyAndOverrideValues());
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to load the family [{0}] into the family [{1}] while trying to import the lookup table [{2}]. See details below.", objEditedFamilyDocument.Title, objFamilyDocument.Title, sCSVName));
                ServiceLogger.LogError(ex);
                return;
            }
        }

        /// <summary>
        /// Imports a CSV as a size table into the given family document; the caller must have a
        /// transaction open there. The file name is tried as given and then with ".csv" appended. A
        /// table of the same name already present counts as success without re-importing. Returns
        /// false when the file is missing, no size table manager can be obtained, or Revit rejects
        /// the import, logging the reason.
        /// </summary>
        private bool ImportLookupTableFile(Document objFamilyDocument, ElementId objFamilyId, string sSourceFolder, string sCSVName)
        {
            // CREATE THE PATH
            string sOriginalCSV = Path.Combine(sSourceFolder, sCSVName);
            // ADD THE EXTENSION IF NOT EXISTS
            if (!PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.FileExists(sOriginalCSV) && !sOriginalCSV.EndsWith(".csv"))
                sOriginalCSV = string.Format("{0}.csv", sOriginalCSV);

            // CHECK IF THIS CSV FILE EXISTS
            if (!PELRIMEX.Core.Utils.IOLongPaths.ZlpIOHelper.FileExists(sOriginalCSV))
                return false; // file doesn't exist



            try
            {
                // Families without a size table manager get one created, then it is fetched again.
                // A second null gives up with a warning.
                FamilySizeTableManager objFamilySizeTableManager = FamilySizeTableManager.GetFamilySizeTableManager(objFamilyDocument, objFamilyId);
                if (objFamilySizeTableManager == null)
                {
                    FamilySizeTableManager.CreateFamilySizeTableManager(objFamilyDocument, objFamilyId);
                    objFamilySizeTableManager = FamilySizeTableManager.GetFamilySizeTableManager(objFamilyDocument, objFamilyId);
                    if (objFamilySizeTableManager == null)
                    {
                        ServiceLogger.LogMessage(string.Format("**** WARNING: the system was not able to import the CSV file [{0}] into the family [{1}]. Reason: Unable to get the FamilySizeTableManager (objFamilySizeTableManager == null).", sOriginalCSV, objFamilyDocument.Title));
                        return false;
                    }
                }

                var lstSizeTables = objFamilySizeTableManager.GetAllSizeTableNames();

                // The existing-name check compares with sCSVName exactly as passed, ignoring case,
                // and not with the path that may have gained ".csv".
                if (lstSizeTables.FirstOrDefault(objItem => objItem.Equals(sCSVName, StringComparison.InvariantCultureIgnoreCase)) == null)
                {
                    FamilySizeTableErrorInfo objErrorInfo = new FamilySizeTableErrorInfo();
                    // Import problems come back through the error info object, whose
                    // FamilySizeTableErrorType is logged when the import returns false.
                    if (objFamilySizeTableManager.ImportSizeTable(objFamilyDocument, sOriginalCSV, objErrorInfo))
                    {
                        return true;
                    }
                    else
                    {
                        ServiceLogger.LogMessage(string.Format("**** WARNING: the system was not able to import the CSV file [{0}] into the family [{1}]. Reason: {2}.", sOriginalCSV, objFamilyDocument.Title, objErrorInfo.FamilySizeTableErrorType));
                    }
                }
                else
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage(string.Format("*** ERROR trying to import the lookup table file [{0}] into the family [{1}]. See details below.", sOriginalCSV, objFamilyDocument.Title));
                ServiceLogger.LogError(ex);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Returns the symbol's lookup-table name parameter: the built-in SYMBOL_LOOKUP_TABLE
        /// first, then parameters named in English, Portuguese and Spanish in that order. Null when
        /// none of them exists.
        /// </summary>
        private Parameter GetLookupTableNameParameter(FamilySymbol objSymbol)
        {
            Parameter objParamCSV = objSymbol.get_Parameter(BuiltInParameter.SYMBOL_LOOKUP_TABLE);
            if (objParamCSV == null)
            {
                // TRY THE NAMES
                objParamCSV = objSymbol.get_Parameter(CONST_S_LOOKUPTABLE_PARAMNAME);
                if (objParamCSV == null)
                {
                    objParamCSV = objSymbol.get_Parameter(CONST_S_LOOKUPTABLE_PARAMNAME_PTBR);
                    if (objParamCSV == null)
                    {
                        objParamCSV = objSymbol.get_Parameter(CONST_S_LOOKUPTABLE_PARAMNAME_ESES);
                    }
                }
            }

            return objParamCSV;
        }

        /// <summary>
        /// Dispatches on the exact class name. An unknown class returns false, which
        /// InsertDWGAsFamily treats as no geometry added and the family is then discarded.
        /// </summary>
        public bool InsertComplexProduct(Document m_doc, View view, PELRIMEXProduct prod, string sClass, XYZInsert ins)
        {
            if (sClass.CompareTo("GrSyOfficeRFPanel") == 0)
                return Insert_GrSyOfficeRFPanel(m_doc, view, prod, sClass, ins);
            else if (sClass.CompareTo("GrSyOfficeRFPedestal") == 0)
                return Insert_GrSyOfficeRFPedestal(m_doc, view, prod, sClass, ins);
            else if (sClass.CompareTo("GrSyOfficeRFPedestalHead") == 0)
                return Insert_GrSyOfficeRFPedestalHead(m_doc, view, prod, sClass, ins);
            else if (sClass.CompareTo("GrSyOfficeStackedPanel") == 0)
                return Insert_GrSyOfficeStackedPanel(m_doc, view, prod, sClass, ins);
            else if (sClass.CompareTo("GrSyOfficeStackedConnection") == 0)
                return Insert_GrSyOfficeStackedConnection(m_doc, view, prod, sClass, ins);

            return false;
        }

        /// <summary>
        /// Builds a panel in the family document, which needs an open transaction. Height, like
        /// Width and Depth, is scaled by _dRevLScale, and missing properties count as 0. Without a
        /// drawing, a box is created at the insert point. With a drawing, each extrusion operation
        /// extrudes every polygon shape of the drawing, so two such operations and three polygons
        /// create six extrusions. The result is true only if the last extrusion created is
        /// non-null.
        /// </summary>
        public bool Insert_GrSyOfficeRFPanel(Document m_doc, View view, PELRIMEXProduct prod, string sClass, XYZInsert ins)
        {
            try
            {
                double height = 0;
                PELRIMEXProductProperty prop = prod.GetProperty("Height");
                if (prop != null)
                    height = Convert.ToDouble(prop.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                if (prod.Drawing == null)
                {

                    double width = 0, length = 0;
                    PELRIMEXProductProperty propW = prod.GetProperty("Width");
                    if (propW != null)
                        width = Convert.ToDouble(propW.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                    PELRIMEXProductProperty propD = prod.GetProperty("Depth");
                    if (propD != null)
                        length = Convert.ToDouble(propD.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                    Extrusion newExtrusion = ExtrusionHelper.CreateExtrusionBox(m_doc, view,
                                                                                width, length, height,
                                                                                ins._location,
                                                                                XYZ.BasisZ,
                                                                                false, false);
                    return (newExtrusion != null);
                }
                else
                {
                    Extrusion newExtrusion = null;
                    foreach (IDSIOperation op in prod.Drawing.GetOperations())
                    {
                        PELRIMEXExtrusion ext = op as PELRIMEXExtrusion;
                        if (ext == null)
                            continue;

                        foreach (IDSIShape shape in prod.Drawing.GetShapes())
                        {
                            PELRIMEXPolygon poly = shape as PELRIMEXPolygon;
                            if (poly == null)
                                continue;

                            XYZArray arrPoints = new XYZArray();
                            // Polygon points are copied unscaled, while the extrusion height was
                            // multiplied by _dRevLScale.
                            foreach (PELRIMEXPoint pt in poly.GetPoints())
                                arrPoints.Append(new XYZ(pt.X, pt.Y, pt.Z));

                            newExtrusion = ExtrusionHelper.CreateExtrusionPolygon(m_doc, view,
                                                                                    arrPoints, height,
                                                                                    ins._location,
                                                                                    XYZ.BasisZ,
                                                                                    false, false);
                        }
                    }
                    return (newExtrusion != null);
                }
            }
            catch (Exception e)
            {
                // Exceptions only touch the message, and the method then returns false.
                e.Message.ToString();
            }

            return false;
        }

        /// <summary>
        /// Builds a pedestal as two boxes at the same insert point: a base plate
        /// Width×Width×BasePlateThickness and a tube WidthTube×WidthTube×Height. Every value is
        /// scaled by _dRevLScale and missing properties count as 0. Both extrusions must exist for
        /// true, and exceptions give false.
        /// </summary>
        public bool Insert_GrSyOfficeRFPedestal(Document m_doc, View view, PELRIMEXProduct prod, string sClass, XYZInsert ins)
        {
            try
            {
                double height = 0;
                double plate = 0;
                double wide = 0;
                double tube = 0;

                PELRIMEXProductProperty propPlate = prod.GetProperty("BasePlateThickness");
                if (propPlate != null)
                    plate = Convert.ToDouble(propPlate.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                PELRIMEXProductProperty propWide = prod.GetProperty("Width");
                if (propWide != null)
                    wide = Convert.ToDouble(propWide.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                // The plate and the tube share the insert point and both extrude along +Z, so the
                // tube starts at the same base as the plate.
                Extrusion plateExtrusion = ExtrusionHelper.CreateExtrusionBox(m_doc, view,
                                                                                                wide, wide, plate,
                                                                                                ins._location,
                                                                                                XYZ.BasisZ,
                                                                                                false, true);

                PELRIMEXProductProperty prop = prod.GetProperty("Height");
                if (prop != null)
                    height = Convert.ToDouble(prop.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                PELRIMEXProductProperty propTube = prod.GetProperty("WidthTube");
                if (propTube != null)
                    tube = Convert.ToDouble(propTube.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                Extrusion newExtrusion = ExtrusionHelper.CreateExtrusionBox(m_doc, view,
                                                                                                tube, tube, height,
                                                                                                ins._location,
                                                                                                XYZ.BasisZ,
                                                                                                false, true);
                return ((plateExtrusion != null) && (newExtrusion != null));
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }

            return false;

        }

        /// <summary>
        /// Builds a single Width×Width box whose thickness is PlateThickness, at the insert point
        /// and scaled by _dRevLScale. Missing properties count as 0, and exceptions give false.
        /// </summary>
        public bool Insert_GrSyOfficeRFPedestalHead(Document m_doc, View view, PELRIMEXProduct prod, string sClass, XYZInsert ins)
        {
            try
            {
                double height = 0;
                double width = 0;
                PELRIMEXProductProperty prop = prod.GetProperty("PlateThickness");
                if (prop != null)
                    height = Convert.ToDouble(prop.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                PELRIMEXProductProperty propWide = prod.GetProperty("Width");
                if (propWide != null)
                    width = Convert.ToDouble(propWide.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                Extrusion newExtrusion = ExtrusionHelper.CreateExtrusionBox(m_doc, view,
                                                                                                width, width, height,
                                                                                                ins._location,
                                                                                                XYZ.BasisZ,
                                                                                                false, true);

                return (newExtrusion != null);
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }

            return false;
        }

        /// <summary>
        /// Builds a Width×Length×Height box at the insert point, then moves it by minus half the
        /// length along Y. For example, a scaled length of 2 moves it by (0, -1, 0). Missing
        /// properties count as 0, and exceptions give false.
        /// </summary>
        public bool Insert_GrSyOfficeStackedPanel(Document m_doc, View view, PELRIMEXProduct prod, string sClass, XYZInsert ins)
        {
            try
            {
                double height = 0;
                double width = 0;
                double length = 0;

                PELRIMEXProductProperty prop = prod.GetProperty("Height");
                if (prop != null)
                    height = Convert.ToDouble(prop.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                PELRIMEXProductProperty propWide = prod.GetProperty("Width");
                if (propWide != null)
                    width = Convert.ToDouble(propWide.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                PELRIMEXProductProperty propLen = prod.GetProperty("Length");
                if (propLen != null)
                    length = Convert.ToDouble(propLen.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                Extrusion newExtrusion = ExtrusionHelper.CreateExtrusionBox(m_doc, view,
                                                                                                width, length, height,
                                                                                                ins._location,
                                                                                                XYZ.BasisZ,
                                                                                                false, false);
                if (newExtrusion != null)
                {
                    // The shift is applied after creation through
                    // ElementTransformUtils.MoveElement, in the same open transaction as the
                    // extrusion.
                    XYZ newLocation = new XYZ(0, -length / 2, 0);
                    ElementTransformUtils.MoveElement(m_doc, newExtrusion.Id, newLocation);
                }
                return (newExtrusion != null);
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }

            return false;
        }

        /// <summary>
        /// Builds a Width×Width×Height box at the insert point, then moves it by minus half the
        /// width along both X and Y. For example, a scaled width of 0.5 moves it by (-0.25, -0.25,
        /// 0). Missing properties count as 0, and exceptions give false.
        /// </summary>
        public bool Insert_GrSyOfficeStackedConnection(Document m_doc, View view, PELRIMEXProduct prod, string sClass, XYZInsert ins)
        {
            try
            {
                double height = 0;
                double width = 0;

                PELRIMEXProductProperty prop = prod.GetProperty("Height");
                if (prop != null)
                    height = Convert.ToDouble(prop.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                PELRIMEXProductProperty propWide = prod.GetProperty("Width");
                if (propWide != null)
                    width = Convert.ToDouble(propWide.Value, CultureInfo.InvariantCulture.NumberFormat) * ins._dRevLScale;

                Extrusion newExtrusion = null;
                newExtrusion = ExtrusionHelper.CreateExtrusionBox(m_doc, view,
                                                                                width, width, height,
                                                                                ins._location,
                                                                                XYZ.BasisZ,
                                                                                false, false);

                // The box is moved only when it was created, and the return value reports
                // creation, not the move.
                if (newExtrusion != null)
                {
                    XYZ newLocation = new XYZ(-width / 2, -width / 2, 0);
                    ElementTransformUtils.MoveElement(m_doc, newExtrusion.Id, newLocation);
                }

                return (newExtrusion != null);
            }
            catch (Exception e)
            {
                e.Message.ToString();
            }

            return false;
        }
    }
}
