namespace PELRIMEX.Common.Interface.Dialogs
{
    #region Using Region


    using PELRIMEX.Common.Interface.ProductContext;

    using PELRIMEX.Core.Interfaces;
    using PELRIMEX.Core.Utilities;
    using PELRIMEX.Common.Interface.Common;
    #endregion

    /// <summary>
    /// Sucseded is 0, so an unset WzdStatus reads as success.
    /// </summary>
    internal enum WzdStatus
    {
        Sucseded = 0,
        Filed = 1,
        Incomplet = 2,
        Canceled = 3,
    }
}
