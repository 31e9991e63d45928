/*
 * Two rainwater run modes, ADD as 0 and EDIT as 1.
 */
namespace PELRIMEX.MEP.Interface.UInterfaces.RainWater.ViewModel
{
    public enum RainwaterRunMode
    {
        ADD = 0,
        EDIT = 1
    }
}
