/*
 * Distinguishes instance parameters (value 0) from type parameters (value 1).
 */
namespace PELRIMEX.PlugIn.Revit.Controllers
{
    public enum ParameterProxyType
    {
        InstanceParameter,
        TypeParameter
    }
}
