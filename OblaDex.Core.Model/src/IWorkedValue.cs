/*
 * Worked-time and activity totals; read WorkedTime, since the integer form is obsolete.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IWorkedValue
    {
        [Obsolete("This method int WorkedTimeValue is obsolete; use TimeSpan WorkedTime")]
        int WorkedTimeValue { get; }
        int TotalActivities { get; }
        TimeSpan WorkedTime { get; }
    }
}
