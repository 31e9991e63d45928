/*
 * Three cold water tank distribution types, explicitly numbered 0 to 2.
 */
namespace PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model
{
    public enum ColdWaterTankDistributionType
    {
        INDIRECT_WITHOUT_PUMP = 0,
        INDIRECT_WITH_PUMP = 1,
        DIRECT = 2
    }
}
