/*
 * Names two dialog modes, Normal and Get_Area, with implicit values 0 and 1.
 */
namespace PELRIMEX.Interface.UI.ViewModel
{
    public enum DialogMode
    {
        Normal, Get_Area
    }
}
