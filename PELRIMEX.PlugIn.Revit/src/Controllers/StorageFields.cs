/*
 * Lists sixteen OFCD field keys, numbered 0 to 15 in declaration order, with each GUID key placed
 * directly after the field it accompanies.
 */
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public enum StorageFields
    {
        OFCD_Author,
        OFCD_Author_GUID,
        OFCD_Line,
        OFCD_Line_GUID,
        OFCD_PartNumber,
        OFCD_Description,
        OFCD_PartNumberMirrored,
        OFCD_DescriptionMirrored,
        OFCD_FullPartNumber,
        OFCD_Finishes,
        OFCD_FinishesCodes,
        OFCD_Group,
        OFCD_Price,
        OFCD_Is3D,
        OFCD_IsMain,
        OFCD_TypicalName
    }
}
