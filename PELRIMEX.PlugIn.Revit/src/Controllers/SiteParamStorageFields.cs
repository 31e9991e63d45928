/*
 * Lists four site record fields, numbered 0 to 3 in declaration order.
 */
using PELRIMEX.PlugIn.Revit.Utils;

namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public enum SiteParamStorageFields
    {
        Site_Name, 
        Site_Description, 
        Site_ElementsIndex,
        Site_ElementsPelrimex
    }
}
