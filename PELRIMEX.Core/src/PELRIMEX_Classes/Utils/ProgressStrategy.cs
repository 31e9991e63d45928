using System;

namespace PELRIMEX.Core.PELRIMEX_Classes.Utils
{
    public delegate void ProgressChangedHandler<T>(T objSender, int iPercent);
    public delegate void ProgressFailedHandler<T>(T objSender, Exception excError);
    public delegate void ProgressFinishedHandler<T>(T objSender);

    /// <summary>
    /// Something that shows progress as a percentage.
    /// </summary>
    public interface IReportProgress
    {
        void ReportProgress(int iPercent);
    }

    /// <summary>
    /// Turns a count of work done out of a known total into percentages, handing each new
    /// percentage to the reporter once.
    /// </summary>
    public class ProgressStrategy
    {
        private readonly IReportProgress _objReporter;
        private readonly long _lTotal;
        private int _iLastPercent = -1;

        internal ProgressStrategy(IReportProgress objReporter, long lTotal)
        {
            _objReporter = objReporter;
            _lTotal = lTotal;
        }

        public void DoReportProgress(long lDone)
        {
            int iPercent = _lTotal <= 0 ? 100 : (int)Math.Min(100, lDone * 100 / _lTotal);
            if (iPercent == _iLastPercent)
                return;
            _iLastPercent = iPercent;
            _objReporter.ReportProgress(iPercent);
        }
    }

    public static class ProgressStrategyFactory
    {
        public static ProgressStrategy GetProgressStrategy(IReportProgress objReporter, long lTotal)
        {
            return new ProgressStrategy(objReporter, lTotal);
        }
    }
}
