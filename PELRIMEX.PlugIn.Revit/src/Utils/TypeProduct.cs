/*
 * Product bits: None is 0, AEC 1 and MEP 2, and Full combines both as 3.
 */
namespace PELRIMEX.PlugIn.Revit.Utils
{
    public enum TypeProduct
    {
        None = 0x0000,
        AEC = 0x0001,
        MEP = 0x0002,
        Full = (AEC | MEP)
    }
}
