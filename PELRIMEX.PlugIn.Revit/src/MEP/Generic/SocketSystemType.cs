/*
 * Seven piping systems, each a single bit from 0x0001 to 0x0040, so several systems can be held in
 * one integer by OR; 0 means undefined.
 */
namespace PELRIMEX.PlugIn.Revit.MEP.Generic
{
    public enum SocketSystemType
    {
        kSocketSystemUndefined = 0,
        kSocketSystemColdWater = 0x0001,
        kSocketSystemHotWater = 0x0002,
        kSocketSystemSewer = 0x0004,
        kSocketSystemFire = 0x0008,
        kSocketSystemPluv = 0x0010,
        kSocketSystemVent = 0x0020,
        kSocketSystemGas = 0x0040
    }
}
