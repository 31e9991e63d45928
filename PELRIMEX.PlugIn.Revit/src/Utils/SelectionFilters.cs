using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace PELRIMEX.PlugIn.Revit.Utils
{
    /// <summary>
    /// Lets the user pick only areas (FSR parameters linked to areas).
    /// </summary>
    public class AreaSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Area;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    /// <summary>
    /// Lets the user pick only dimensions (FSR parameters linked to dimensions).
    /// </summary>
    public class DimensionSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Dimension;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }

    /// <summary>
    /// Lets the user pick the areas a site is made of.
    /// </summary>
    public class SiteSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return elem is Area;
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
