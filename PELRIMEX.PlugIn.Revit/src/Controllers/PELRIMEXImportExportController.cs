/*
 * Converts between Revit family instances and PELRIMEX projects. Export turns each family instance
 * into a PELRIMEXProduct through PELRIMEXFamilyController and records its transform, level and
 * creation phase; it then writes the project returned by the export dialog. Import resolves each
 * product to a catalogue graphic cached in m_mapProxiesDWGs and inserts it as a native RFA family
 * or as a family built from DWG drawings. It then mirrors and rotates the instance to match the
 * transform, stores the product data on it, and can group all new instances. Lengths use the
 * export factor one way and the import factor the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PELRIMEX.Common.Interface.Models;
using PELRIMEX.Common.Interface.Services;
using PELRIMEX.Interface.UI;
using PELRIMEX.IO.File.Parser;
using PELRIMEX.IO.File.Data;
using PELRIMEX.IO.File.Util;
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    /// <summary>
    /// Moves the tagged catalogue items of a Revit document to a .pelrimex project and back: each
    /// product keeps its part number, library, author, finishes and its 3x4 row-major transform in
    /// the project's length unit.
    /// </summary>
    public class PELRIMEXImportExportController
    {
        // Catalogue graphics by product id + library id, null when the catalogue has none.
        public static Dictionary<string, AModelProductGraphic> m_mapProxiesDWGs = new Dictionary<string, AModelProductGraphic>();

        /// <summary>
        /// The graphic a product is inserted with: its RFA family, else its DWG drawings.
        /// </summary>
        public static AModelProductGraphic GetInsertableProduct(string sPartNumber, string sLibraryNumber)
        {
            // Looked up by library, then part number. The result is null when the catalogue has no
            // such product, and DoImport caches that null too.
            ModelProduct objProduct = ServiceCache.SearchProduct(sLibraryNumber, sPartNumber);
            if (objProduct == null) return null;
            if (objProduct.HasGraphicRFA) return objProduct.GraphicRFA;
            return objProduct.GraphicDWG2D3D;
        }

        /// <summary>
        /// The tagged family instances of the set (members of groups included), or of the whole
        /// document when the set is empty.
        /// </summary>
        public PELRIMEXProject ExportToProject(ExternalCommandData objRevit, ElementSet objElements)
        {
            Document objDoc = objRevit.Application.ActiveUIDocument.Document;
            // A null or empty selection falls back to every FamilyInstance in the document. A
            // selection is flattened one level: each group is replaced by its members, and nested
            // groups are later dropped by OfType.
            IEnumerable<Element> lstElements = (objElements == null || objElements.Size == 0)
                ? new FilteredElementCollector(objDoc).OfClass(typeof(FamilyInstance)).ToElements()
                : objElements.Cast<Element>().SelectMany(e => e is Group ? ((Group)e).GetMemberIds().Select(objDoc.GetElement) : new[] { e });

            PELRIMEXLengthUnit objLengthUnit;
            PELRIMEXAngleUnit objAngleUnit;
            // Both out parameters come from the document's unit settings. The project records them
            // so that import can scale back.
            PELRIMEXRevitDocumentUtils.SetPELRIMEXUnitsByProjectUnit(objDoc.GetUnits(), out objLengthUnit, out objAngleUnit);
            PELRIMEXProject objProject = new PELRIMEXProject
            {
                Name = objDoc.Title,
                Number = objDoc.ProjectInformation.Number,
                Version = PELRIMEXParser.G_D_PELRIMEX_VERSION.ToString(PELRIMEXParser.G_OBJ_NUMBER_FORMAT),
                LengthUnit = objLengthUnit,
                AngleUnit = objAngleUnit
            };
            // Only the origin column is scaled by this factor, because the basis vectors are
            // unitless directions. DoImport applies GetLengthImportFactor for the reverse.
            double dFactor = PELRIMEXRevitDocumentUtils.GetLengthExportFactor(objLengthUnit);

            foreach (FamilyInstance objInstance in lstElements.OfType<FamilyInstance>())
            {
                PELRIMEXProduct objProduct = PELRIMEXFamilyController.FamilyInstanceToProduct(objInstance);
                // Instances that FamilyInstanceToProduct does not turn into a product are skipped.
                if (objProduct == null) continue;
                Transform t = objInstance.GetTransform();
                // This is a row-major 4x4 matrix: columns 0 to 2 hold BasisX, BasisY and BasisZ,
                // and column 3 holds the scaled origin. Example: an origin X of 10 with a factor
                // of 2 stores 20 at index 3.
                objProduct.Transform = new double[]
                {
                    t.BasisX.X, t.BasisY.X, t.BasisZ.X, t.Origin.X * dFactor,
                    t.BasisX.Y, t.BasisY.Y, t.BasisZ.Y, t.Origin.Y * dFactor,
                    t.BasisX.Z, t.BasisY.Z, t.BasisZ.Z, t.Origin.Z * dFactor,
                    0, 0, 0, 1
                };
                // If LevelId or CreatedPhaseId resolves to nothing or to another type, the as-cast
                // yields null and the name stays unset.
                Level objLevel = objDoc.GetElement(objInstance.LevelId) as Level;
                if (objLevel != null) objProduct.LayerName = objLevel.Name;
                Phase objPhase = objDoc.GetElement(objInstance.CreatedPhaseId) as Phase;
                if (objPhase != null) objProduct.PhaseCreatedName = objPhase.Name;
                objProject.AddProduct(objProduct);
            }
            return objProject;
        }

        public Result ExportToPELRIMEXFile(ExternalCommandData objRevit, ElementSet objElements)
        {
            PELRIMEXProject objProject = ExportToProject(objRevit, objElements);
            // When nothing is found, the user is told, and no dialog is shown and no file is
            // written.
            if (objProject.Products.Count == 0)
            {
                MessageBox.Show("There are no jaldefen items to export.", "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return Result.Cancelled;
            }
            PELRIMEXProject objExported;
            // A false result means the dialog was backed out of. Write then uses the returned
            // project and its Filename, not objProject.
            if (!WindowController.RunExportPELRIMEX(PELRIMEXRevitInterfaceController.RevitHandle, objProject, out objExported))
                return Result.Cancelled;
            PELRIMEXParser.Write(objExported, objExported.Filename);
            return Result.Succeeded;
        }

        public Result ImportFromPELRIMEXFile(UIApplication objRevit)
        {
            PELRIMEXProject objProject;
            if (!WindowController.RunImportPELRIMEX(PELRIMEXRevitInterfaceController.RevitHandle, out objProject))
                return Result.Cancelled;
            Group objGroup = null;
            // A plain import with no group and no offset, so objGroup stays null.
            return DoImportProject(objRevit, objProject, false, ref objGroup);
        }

        /// <summary>
        /// Inserts every product of the project where its transform puts it; with bAsGroup the new
        /// instances are gathered in one group.
        /// </summary>
        public Result DoImportProject(UIApplication objRevit, PELRIMEXProject objProject, bool bAsGroup, ref Group objGroup)
        {
            // An offset of XYZ.Zero puts each product at its own stored origin.
            return DoImport(objRevit, objProject, bAsGroup, ref objGroup, XYZ.Zero);
        }

        /// <summary>
        /// Inserts the project as a group moved so that the product with the transform given (the
        /// typical's main part) lands on the point.
        /// </summary>
        public Result DoImportProject(UIApplication objRevit, PELRIMEXProject objProject, ref Group objGroup, XYZ objPoint, double[] arrMainTransform)
        {
            double dFactor = PELRIMEXRevitDocumentUtils.GetLengthImportFactor(objProject.LengthUnit);
            // The offset is the target point minus the main product's origin in Revit units.
            // Example: a point of (5, 5, 0) and a scaled main origin of (2, 1, 0) give an offset
            // of (3, 4, 0), which DoImport adds to every origin.
            XYZ objOffset = objPoint - new XYZ(arrMainTransform[3] * dFactor, arrMainTransform[7] * dFactor, arrMainTransform[11] * dFactor);
            return DoImport(objRevit, objProject, true, ref objGroup, objOffset);
        }

        private Result DoImport(UIApplication objRevit, PELRIMEXProject objProject, bool bAsGroup, ref Group objGroup, XYZ objOffset)
        {
            Document objDoc = objRevit.ActiveUIDocument.Document;
            double dLengthFactor = PELRIMEXRevitDocumentUtils.GetLengthImportFactor(objProject.LengthUnit);
            double dAngleFactor = PELRIMEXRevitDocumentUtils.GetAngleImportFactor(objProject.AngleUnit);
            PELRIMEXFamilyController objFamilyController = new PELRIMEXFamilyController();
            List<ElementId> lstInserted = new List<ElementId>();

            foreach (PELRIMEXProduct objProduct in objProject.GetProducts())
            {
                // The key is the two ids joined with no separator.
                string sKey = objProduct.Id + objProduct.LibraryId;
                // The map is static, so each key is looked up in the catalogue once per process,
                // across imports. A miss is cached as null and skipped on every later import.
                if (!m_mapProxiesDWGs.ContainsKey(sKey))
                    m_mapProxiesDWGs[sKey] = GetInsertableProduct(objProduct.Id, objProduct.LibraryId);
                AModelProductGraphic objGraphic = m_mapProxiesDWGs[sKey];
                if (objGraphic == null)
                {
                    ServiceLogger.LogMessage(string.Format("*** ERROR the product {0} of library {1} is not in the catalogue; it is left out of the import of {2}.", objProduct.Id, objProduct.LibraryId, objProject.Name));
                    continue;
                }

                double[] m = objProduct.Transform;
                // Starts from identity and then fills each basis from a column of the row-major
                // matrix; indices 0, 4 and 8 form BasisX.
                Transform t = Transform.Identity;
                t.BasisX = new XYZ(m[0], m[4], m[8]);
                t.BasisY = new XYZ(m[1], m[5], m[9]);
                t.BasisZ = new XYZ(m[2], m[6], m[10]);
                // Only the origin is scaled by the length factor and shifted by the offset.
                t.Origin = new XYZ(m[3] * dLengthFactor, m[7] * dLengthFactor, m[11] * dLengthFactor) + objOffset;
                PELRIMEXFamilyController.XYZInsert objInsert = new PELRIMEXFamilyController.XYZInsert(t.Origin, dLengthFactor, dAngleFactor);

                FamilyInstance objInstance = null;
                FamilySymbol objSymbol = null;
                Result enResult;
                if (objGraphic is ModelProductGraphicRFA)
                {
                    int iWrong = 0;
                    enResult = objFamilyController.InsertNativeFamily(objRevit, (ModelProductGraphicRFA)objGraphic, ((ModelProductGraphicRFA)objGraphic).GetFullFilename(), objInsert, ref objInstance, ref objSymbol, ref iWrong, PELRIMEXFamilyController.FamilyInsertMode.kInsertModePELRIMEXImport);
                }
                else
                {
                    // The DWG route builds a family file in the system temp folder, named from the
                    // constant prefix and the product id.
                    string sDocPath = Path.Combine(Path.GetTempPath(), RALMETEC_Fields_Family.JALDEFEN_RALMETEC_TEMP_FAMILY + objProduct.Id + ".rfa");
                    enResult = objFamilyController.InsertDWGAsFamily(sDocPath, objRevit, (ModelProductGraphicDWG2D3D)objGraphic, objProduct, PELRIMEXFamilyController.GetFamilyTemplateName(objRevit), objInsert, ref objInstance, ref objSymbol, PELRIMEXFamilyController.FamilyInsertMode.kInsertModePELRIMEXImport);
                }
                // One failed insert ends the whole import with Failed. Instances already inserted
                // stay in the document, and no group is made.
                if (enResult != Result.Succeeded || objInstance == null) return Result.Failed;

                // Mirroring applies when the basis is left-handed (negative determinant) and the
                // angle from X to Y, measured around Z, is more than 90 degrees.
                bool bMirror = (t.Determinant < 0) && (t.BasisX.AngleOnPlaneTo(t.BasisY, t.BasisZ.Normalize()) > (Math.PI / 2));
                using (Transaction objTransaction = new Transaction(objDoc, "Place imported item"))
                {
                    objTransaction.Start();
                    // Mirrored first, then turned: BasisY gives the turn in both cases.
                    SetFlips(objDoc, t, ref objInstance, ref bMirror);
                    // This is the angle, counter-clockwise in the XY plane, that takes the world Y
                    // axis onto the transform's Y. The element is turned by it about a vertical
                    // line through the origin.
                    double dRotation = XYZ.BasisY.AngleOnPlaneTo(t.BasisY, XYZ.BasisZ);
                    ElementTransformUtils.RotateElement(objDoc, objInstance.Id, Line.CreateBound(t.Origin, t.Origin + XYZ.BasisZ), dRotation);
                    objTransaction.Commit();
                }
                // Runs after the transaction commits. The product data goes onto the instance,
                // which may be the mirrored replacement.
                PELRIMEXExtensibleStorageController.SetExtensibleStorage(objInstance, objGraphic.ProductOwner, objProduct);
                lstInserted.Add(objInstance.Id);
            }

            // Groups only when asked and when something was inserted; otherwise objGroup is left
            // as it was passed in.
            if (bAsGroup && lstInserted.Count > 0)
            {
                using (Transaction objTransaction = new Transaction(objDoc, "Group imported items"))
                {
                    objTransaction.Start();
                    objGroup = objDoc.Create.NewGroup(lstInserted);
                    objTransaction.Commit();
                }
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Reflects the instance across the plane of normal X through its location when the
        /// transform is mirrored; the mirrored copy replaces it and bMirrorIt is cleared.
        /// </summary>
        public static void SetFlips(Document objDoc, Transform objTransform, ref FamilyInstance objFamilyInstance, ref bool bMirrorIt)
        {
            // Does nothing unless the flag is set.
            if (!bMirrorIt) return;
            XYZ objOrigin = ((LocationPoint)objFamilyInstance.Location).Point;
            // MirrorElement creates a mirrored copy across the YZ plane through the instance's
            // point, and the original is deleted next.
            ElementTransformUtils.MirrorElement(objDoc, objFamilyInstance.Id, new Plane(XYZ.BasisX, objOrigin));
            objDoc.Delete(objFamilyInstance.Id);
            // The copy is taken to be the FamilyInstance with the largest integer id in the
            // document.
            objFamilyInstance = new FilteredElementCollector(objDoc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().OrderBy(fi => fi.Id.IntegerValue).Last();
            bMirrorIt = false;
        }
    }
}
