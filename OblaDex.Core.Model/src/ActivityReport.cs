/*
 * An Activity plus its worked-time values and a display text for total time.
 */
using System;

namespace OblaDex.Core.Model
{
    public class ActivityReport : Activity, IActivityReport
    {
        // Implementation for IActivityReport
        public string TotalTimeText { get; set; }

        [Obsolete("This method int WorkedTimeValue is obsolete; use TimeSpan WorkedTime")]
        public Int32 WorkedTimeValue { get; set; }
        /// <summary>
        /// This is read-only and always returns 1.
        /// </summary>
        public Int32 TotalActivities { get { return 1; } }
        public TimeSpan WorkedTime { get; set; }
    }
}
