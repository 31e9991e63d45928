/*
 * Enumerates the field keys of an FSR parameter record; members take the default values 0 to 12 in
 * declaration order, so inserting or reordering members shifts every later value.
 */
namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public enum FSRParamStorageFields
    {
        FSR_Param_Name,  // nome do parametro
        FSR_Param_Value,
        FSR_Param_Project_Value,
        FSR_Param_Unit,  
        FSR_Param_SelectionType,  
        FSR_Param_Rule,  
        FSR_Param_ElementsIndex,  
        FSR_Param_ElementsPelrimex,
        FSR_Construction_Type_Index,
        FSR_TableId,
        FSR_SheetId,
        FSR_FamilyInstanceId,
        FSR_IsTableUpdate
    }
}
