/*
 * Base for values that carry worked time and an activity count. WorkedTime replaces the integer
 * WorkedTimeValue, which is marked obsolete.
 */
using System;

namespace OblaDex.Core.Model
{
    public abstract class AWorkedValue
    {
        // Properties
        [Obsolete("This method int WorkedTimeValue is obsolete; use TimeSpan WorkedTime")]
        public Int32 WorkedTimeValue { get; set; }
        public Int32 TotalActivities { get; set; }
        public TimeSpan WorkedTime { get; set; }
    }
}
