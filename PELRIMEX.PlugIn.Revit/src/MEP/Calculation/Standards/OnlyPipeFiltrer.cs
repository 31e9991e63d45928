/*
 * Limits a Revit element pick to elements in the pipe category; the sewer UHC check uses it when
 * the user picks stack pipes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PELRIMEX.PlugIn.Revit.MEP.Calculation.Standards
{
    class OnlyPipeFiltrer : ISelectionFilter
    {
        public bool AllowElement(Element e)
        {
            return e.Category != null && e.Category.Id.IntegerValue == (int) BuiltInCategory.OST_PipeCurves;
        }
        public bool AllowReference(Reference r, XYZ p)
        {
            return true;
        }
    }
}
