/*
 * Two ways to get daily use: MANUAL as 0, SITE_NATURE as 1.
 */
namespace PELRIMEX.MEP.Interface.Calculation.ColdWaterTank.Model
{
    public enum DailyUseCalcMode
    {
        MANUAL = 0,
        SITE_NATURE = 1
    }
}
