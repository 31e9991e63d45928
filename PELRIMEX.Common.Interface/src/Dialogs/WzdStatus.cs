/*
 * Internal outcome codes with fixed values from zero to three.
 */
namespace PELRIMEX.Common.Interface.Dialogs
{
    #region Using Region



    #endregion

    internal enum WzdStatus
    {
        Sucseded = 0,
        Filed = 1,
        Incomplet = 2,
        Canceled = 3,
    }
}
