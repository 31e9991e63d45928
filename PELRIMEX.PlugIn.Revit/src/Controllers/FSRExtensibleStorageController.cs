/*
 * Saves and restores a list of FSR parameter models, a construction type index, a table id, a
 * family instance id and an update flag as one Extensible Storage entity on the project's
 * ProjectInfo element. SetExtensibleStorage flattens the parameters into parallel arrays with one
 * entry per parameter. It also packs every linked element id into a single array, with a
 * per-parameter count array beside it. LoadExtensibleStorage reads the same fields back, slices
 * the id array using those counts and rebuilds the models. Both methods go through GetSchema,
 * which returns the schema registered under the fixed GUID or builds it on first use, so field
 * names and types match on both sides.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using PELRIMEX.Interface.Model.FSR;
using PELRIMEX.Interface.Model.FSR.FunctionCompiler;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public class FSRExtensibleStorageController
    {
        /// <summary>
        /// Entities written under this GUID can only be read back through a schema with the same
        /// GUID, so changing it leaves data stored earlier out of reach of this class.
        /// </summary>
        public static Guid CONTS_GUID_FSR_PARAM_SCHEMA = new Guid("61805A59-7533-4A8A-8FCD-CF9F173334FE");

        /// <summary>
        /// Returns false only when objProjectInfo is null; otherwise it writes the entity and
        /// returns true. lstParameters and each item's LstObjectIdLinked are enumerated, so they
        /// must be non-null.
        /// </summary>
        public static bool SetExtensibleStorage(ProjectInfo objProjectInfo, IList<ParameterModel> lstParameters, int iConstructionTypeIndex, Object oTableId, Object oFamilyInstanceId, bool bIsTableUdpate)
        {
            if (objProjectInfo == null) return false;

            Schema objSchema = FSRExtensibleStorageController.GetSchema();
            // A fresh entity is filled and then set, so every field is rewritten on each call;
            // SetEntity replaces any entity of this schema already on the element.
            Entity objEntity = new Entity(objSchema);
                       
            // These are parallel arrays: entry i of each list belongs to parameter i, which is how
            // LoadExtensibleStorage pairs them up again.
            IList<string> lstName = new List<string>();
            IList<int> lstUnit = new List<int>();
            IList<int> lstSelectionType = new List<int>();
            IList<int> lstRule = new List<int>();
            IList<string> lstValue = new List<string>();
            IList<string> lstProjectValue = new List<string>();
            // lstElementsIndex holds how many ids each parameter contributes, while lstElementIds
            // holds all of them back to back in parameter order. For example, parameters with 2, 0
            // and 3 linked ids give counts [2,0,3] and a five-entry id array.
            IList<int> lstElementsIndex = new List<int>();
            IList<ElementId> lstElementIds = new List<ElementId>();

            foreach (ParameterModel item in lstParameters)
            {
                lstName.Add(item.Name);
                // Convert.ToInt16 throws OverflowException for a value outside -32768..32767, so
                // only enum values that fit in Int16 can be stored.
                lstUnit.Add((int)Convert.ToInt16(item.Unit));
                lstSelectionType.Add((int)Convert.ToInt16(item.SelectionType));
                lstRule.Add((int)Convert.ToInt16(item.Rule));
                lstValue.Add(item.Value);
                lstProjectValue.Add(item.ProjectValue);
                // The count is taken from the same list that is appended on the next line, which
                // keeps counts and ids aligned.
                lstElementsIndex.Add(item.LstObjectIdLinked.Count);
                ConvertListObjectToListElementIds(item.LstObjectIdLinked, lstElementIds);
            }

            objEntity.Set<int>(objSchema.GetField(FSRParamStorageFields.FSR_Construction_Type_Index.ToString()), iConstructionTypeIndex);
            objEntity.Set<IList<string>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_Name.ToString()), lstName);
            objEntity.Set<IList<int>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_Unit.ToString()), lstUnit);
            objEntity.Set<IList<int>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_SelectionType.ToString()), lstSelectionType);
            objEntity.Set<IList<int>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_Rule.ToString()), lstRule);
            objEntity.Set<IList<string>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_Value.ToString()), lstValue);
            objEntity.Set<IList<string>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_Project_Value.ToString()), lstProjectValue);
            objEntity.Set<IList<int>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_ElementsIndex.ToString()), lstElementsIndex);
            objEntity.Set<IList<ElementId>>(objSchema.GetField(FSRParamStorageFields.FSR_Param_ElementsPelrimex.ToString()), lstElementIds);
            // A null table id is stored as InvalidElementId, so after loading the caller sees
            // InvalidElementId rather than null.
            if (oTableId != null)
            {
                objEntity.Set<ElementId>(objSchema.GetField(FSRParamStorageFields.FSR_TableId.ToString()), oTableId as ElementId);
            }
            else
            {
                objEntity.Set<ElementId>(objSchema.GetField(FSRParamStorageFields.FSR_TableId.ToString()), ElementId.InvalidElementId);
            }
            // The family instance id follows the same rule: null is stored as InvalidElementId.
            if (oFamilyInstanceId != null)
            {
                objEntity.Set<ElementId>(objSchema.GetField(FSRParamStorageFields.FSR_FamilyInstanceId.ToString()), oFamilyInstanceId as ElementId);
            }
            else
            {
                objEntity.Set<ElementId>(objSchema.GetField(FSRParamStorageFields.FSR_FamilyInstanceId.ToString()), ElementId.InvalidElementId);
            }
            objEntity.Set<bool>(objSchema.GetField(FSRParamStorageFields.FSR_IsTableUpdate.ToString()), bIsTableUdpate);
            // Attaches the entity to ProjectInfo; as a document change, this needs an open
            // transaction from the caller.
            objProjectInfo.SetEntity(objEntity);

            return true;
        }

        /// <summary>
        /// Returns false when objProjectInfo is null or no valid entity of this schema exists on
        /// it; the ref arguments are then left as passed. Otherwise each field the schema defines
        /// overwrites the matching ref argument. Rebuilt models are appended to lstParameters,
        /// which is not cleared first, and the full list is handed to oContext.
        /// </summary>
        public static bool LoadExtensibleStorage(ProjectInfo objProjectInfo, ref IList<ParameterModel> lstParameters, ref int iConstructionTypeIndex, ref CompilerContextManager oContext, ref Object oTableId, ref Object oFamilyInstanceId, ref bool bIsTableUdpate)
        {
            if (objProjectInfo == null) return false;

            //Get schema
            Schema objSchema = FSRExtensibleStorageController.GetSchema();
            // GetSchema creates the schema when none is registered, so this check only guards
            // against a null return.
            if (objSchema == null) return false;

            //Read entity
            Entity objEntity = objProjectInfo.GetEntity(objSchema);
            // An element that never received this entity yields an invalid Entity, which ends the
            // load here.
            if ((objEntity == null) || (!objEntity.IsValid())) return false;

            //data will be load.
            IList<string> lstName = new List<string>();
            IList<int> lstUnit = new List<int>();
            IList<int> lstSelectionType = new List<int>();
            IList<int> lstRule = new List<int>();
            IList<string> lstValue = new List<string>();
            IList<string> lstProjectValue = new List<string>();
            IList<int> lstElementsIndex = new List<int>();
            IList<ElementId> lstElementIds = new List<ElementId>();

            // Each field is looked up by name and read only if present; an absent field keeps
            // either the empty list set above or the caller's original ref value.
            Field field = objSchema.GetField(FSRParamStorageFields.FSR_Construction_Type_Index.ToString());
            if (field != null)
            {
                iConstructionTypeIndex = objEntity.Get<int>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_Name.ToString());
            if (field != null)
            {
                lstName = objEntity.Get<IList<string>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_Unit.ToString());
            if (field != null)
            {
                lstUnit = objEntity.Get<IList<int>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_SelectionType.ToString());
            if (field != null)
            {
                lstSelectionType = objEntity.Get<IList<int>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_Rule.ToString());
            if (field != null)
            {
                lstRule = objEntity.Get<IList<int>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_Value.ToString());
            if (field != null)
            {
                lstValue = objEntity.Get<IList<string>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_Project_Value.ToString());
            if (field != null)
            {
                lstProjectValue = objEntity.Get<IList<string>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_ElementsIndex.ToString());
            if (field != null)
            {
                lstElementsIndex = objEntity.Get<IList<int>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_Param_ElementsPelrimex.ToString());
            if (field != null)
            {
                lstElementIds = objEntity.Get<IList<ElementId>>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_TableId.ToString());
            if (field != null)
            {
                oTableId = objEntity.Get<ElementId>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_FamilyInstanceId.ToString());
            if (field != null)
            {
                oFamilyInstanceId = objEntity.Get<ElementId>(field);
            }

            field = objSchema.GetField(FSRParamStorageFields.FSR_IsTableUpdate.ToString());
            if (field != null)
            {
                bIsTableUdpate = objEntity.Get<bool>(field);
            }

            // Every array is indexed by position in lstName, so each needs at least lstName.Count
            // entries, as SetExtensibleStorage writes them. Stored ints are cast straight back to
            // the enum types.
            for (int i = 0; i < lstName.Count; i++)
            {
                ParameterModel item = new ParameterModel()
                {
                    Name = lstName[i],
                    Unit = (FSRUnits)lstUnit[i],
                    SelectionType = (FSRSelection)lstSelectionType[i],
                    Rule = (FSRRule)lstRule[i],
                    Value = lstValue[i],
                    ProjectValue = lstProjectValue[i],
                    LstObjectIdLinked = FSRExtensibleStorageController.ConvertListElementIds(lstElementIds, lstElementsIndex, i)
                };
                item.UpdateValuesIfIsLinked();
                lstParameters.Add(item);
            }

            // oContext receives the whole list, including any entries the caller had put in before
            // the call.
            oContext.SetParameters(lstParameters);

            return true;
        }

        /// <summary>
        /// Reuses the schema already registered under the GUID and builds one, with public read and
        /// write access, only when none exists. Field names come from FSRParamStorageFields member
        /// names, so those names are the keys that the save and load methods look up.
        /// </summary>
        private static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(CONTS_GUID_FSR_PARAM_SCHEMA);
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(CONTS_GUID_FSR_PARAM_SCHEMA);
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
                schemaBuilder.AddSimpleField(FSRParamStorageFields.FSR_Construction_Type_Index.ToString(), typeof(int));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_Name.ToString(), typeof(string));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_Unit.ToString(), typeof(int));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_SelectionType.ToString(), typeof(int));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_Rule.ToString(), typeof(int));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_Value.ToString(), typeof(string));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_Project_Value.ToString(), typeof(string));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_ElementsIndex.ToString(), typeof(int));
                schemaBuilder.AddArrayField(FSRParamStorageFields.FSR_Param_ElementsPelrimex.ToString(), typeof(ElementId));
                schemaBuilder.AddSimpleField(FSRParamStorageFields.FSR_TableId.ToString(), typeof(ElementId));
                schemaBuilder.AddSimpleField(FSRParamStorageFields.FSR_FamilyInstanceId.ToString(), typeof(ElementId));
                schemaBuilder.AddSimpleField(FSRParamStorageFields.FSR_IsTableUpdate.ToString(), typeof(bool));
                schemaBuilder.SetSchemaName("FSRParamSchema");

                // Finish registers the schema, so later Lookup calls return it instead of
                // rebuilding it.
                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        /// <summary>
        /// Returns the ids belonging to item iIndex by summing the counts before iIndex to find the
        /// start, then copying count[iIndex] ids. With counts [2,0,3] and ids [a,b,c,d,e], iIndex 2
        /// gives start 2, end 5 and the result c,d,e. iIndex 1 gives an empty list, as does an
        /// iIndex past the end of the counts.
        /// </summary>
        private static List<object> ConvertListElementIds(IList<ElementId> lstIds, IList<int> lstEleIndex, int iIndex)
        {
            List<object> lstObjects = new List<object>();

            int iStart = 0;
            int iEnd = 0;
            for (int index = 0; index < lstEleIndex.Count; index++)
            {
                if (index < iIndex)
                {
                    iStart = iStart + lstEleIndex[index];
                    continue;
                }
                else if (index > iIndex)
                {
                    // Items after iIndex cannot affect the slice, so the loop stops here.
                    break;
                }
                else if (index == iIndex)
                {
                    iEnd = iStart + lstEleIndex[index];
                    for (int y = iStart; y < iEnd; y++)
                    {
                        lstObjects.Add(lstIds[y]);
                    }
                }
            }

            return lstObjects;
        }

        /// <summary>
        /// Appends to lstElements rather than replacing it, which keeps the ids from successive
        /// parameters in order. The as cast turns any object that is not an ElementId into a null
        /// entry.
        /// </summary>
        private static void ConvertListObjectToListElementIds(List<Object> lstObjects, IList<ElementId> lstElements)
        {
            foreach (object objTmp in lstObjects)
            {
                lstElements.Add(objTmp as ElementId);
            }
            return;
        }

    }//end class
}//end namespace
