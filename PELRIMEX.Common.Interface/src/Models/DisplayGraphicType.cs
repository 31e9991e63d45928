namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// Which graphics of a product a view shows: one graphic kind, or a product's set of kinds
    /// (GD_ALL, GD_MEP) as the host chooses at start.
    /// </summary>
    public enum DisplayGraphicType
    {
        All,
        Image,
        RFA,
        EmptyRFAFile,
        RvtFile,
        Revit,
        AutoCAD2D,
        AutoCAD3D,
        AutoCAD2D3D,
        Typical,
        GD_ALL,
        GD_MEP
    }
}
