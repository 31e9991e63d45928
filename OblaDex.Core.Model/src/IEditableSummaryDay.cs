/*
 * The settable form of ISummaryDay. The copy constructor of ASummaryDay reads from it to build
 * user and group summaries.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IEditableSummaryDay : ISummaryDay
    {
        // Properties
        new int RecordValue { get; set; }

        new int ActivityQuantity { get; set; }

        new DateTime RecordDate { get; set; }

        new int Week { get; set; }

        new int Month { get; set; }

        new int Year { get; set; }
    }
}
