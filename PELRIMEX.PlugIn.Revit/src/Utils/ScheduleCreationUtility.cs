using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    /// <summary>
    /// Builds the FSR table: a schedule of the category of the FSR creator family (type InsertScheduleTypeName) with
    /// one column per parameter added to that family.
    /// </summary>
    public partial class ScheduleCreationUtility
    {
        /// <summary>
        /// Creates the schedule in its own transaction; oTableId receives its id. False when the FSR family type is
        /// not in the document.
        /// </summary>
        public bool CreateAndAddSchedule(UIDocument objUIDoc, IEnumerable<string> lstParameterNames, ref object oTableId)
        {
            Document objDocument = objUIDoc.Document;
            FamilySymbol objSymbol = new FilteredElementCollector(objDocument).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.Name == Properties.Resources.InsertScheduleTypeName);
            if (objSymbol == null)
                return false;

            using (Transaction tr = new Transaction(objDocument, "Create FSR table"))
            {
                tr.Start();
                ViewSchedule objSchedule = ViewSchedule.CreateSchedule(objDocument, objSymbol.Category.Id);
                objSchedule.Name = objSymbol.Family.Name;
                IList<SchedulableField> lstFields = objSchedule.Definition.GetSchedulableFields();
                foreach (string sName in lstParameterNames)
                {
                    SchedulableField objField = lstFields.FirstOrDefault(f => f.GetName(objDocument) == sName);
                    if (objField != null)
                        objSchedule.Definition.AddField(objField);
                }
                tr.Commit();
                oTableId = objSchedule.Id;
            }
            return true;
        }

        /// <summary>
        /// Deletes the schedule created before (nothing when the id is not a schedule of the document).
        /// </summary>
        public void RemoveSchedule(UIDocument objUIDoc, object oTableId)
        {
            ElementId objId = oTableId as ElementId;
            if (objId == null || !(objUIDoc.Document.GetElement(objId) is ViewSchedule))
                return;

            using (Transaction tr = new Transaction(objUIDoc.Document, "Remove FSR table"))
            {
                tr.Start();
                objUIDoc.Document.Delete(objId);
                tr.Commit();
            }
        }
    }
}
