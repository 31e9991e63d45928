/*
 * Worked-time values plus a tag count and the name of the most used activity.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IStats : IWorkedValue
    {
        Int32 TotalTags { get; }

        String MostUsedActivity { get; }
    }
}
