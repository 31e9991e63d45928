/*
 * Run modes for the cold water tank calculation, with ADD fixed at 0 and EDIT at 1.
 */
namespace PELRIMEX.MEP.Interface.Calculation.ColdWaterTank
{
    public enum ColdWaterTankCalcRunMode
    {
        ADD = 0,
        EDIT = 1
    }
}
