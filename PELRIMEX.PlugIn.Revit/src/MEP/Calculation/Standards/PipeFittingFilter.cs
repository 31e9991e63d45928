/*
 * Limits a Revit element pick to pipes and pipe fittings, rejecting elements with no category,
 * while every reference passes AllowReference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards
{
    class PipeFittingFilter : ISelectionFilter
    {
        public bool AllowElement(Element e)
        {
            return e.Category != null && (e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeCurves || e.Category.Id.IntegerValue == (int)BuiltInCategory.OST_PipeFitting);
        }
        public bool AllowReference(Reference r, XYZ p)
        {
            return true;
        }
    }
}
