/*
 * A timed span that can be stopped and measured; IsSafeToRemove is its only settable member.
 */
using System;
using OblaDex.Core.Requirements;

namespace OblaDex.Core.Model
{
    public interface IPeriod : Requirement_2013_001, Requirement_2013_002
    {
        void Stop();

        TimeSpan GetDuration();

        // Properties
        int ID { get; }

        DateTime StartDate { get; }

        DateTime EndDate { get; }

        bool IsActive { get; }

        bool IsSafeToRemove { get; set; }
    }
}
