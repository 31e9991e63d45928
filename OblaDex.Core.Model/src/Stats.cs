/*
 * Worked-time values plus a tag count and the most used activity.
 */
using System;

namespace OblaDex.Core.Model
{
    public class Stats : AWorkedValue, IStats
    {
        // Properties
        public Int32 TotalTags { get; set; }
        public String MostUsedActivity { get; set; }
    }
}
