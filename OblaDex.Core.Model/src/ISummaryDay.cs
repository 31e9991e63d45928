/*
 * Read-only figures for one day: a record value, an activity count, the date, and its week, month
 * and year.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface ISummaryDay
    {
        // Properties
        int RecordValue { get; }

        int ActivityQuantity { get; }

        DateTime RecordDate { get; }

        int Week { get; }

        int Month { get; }

        int Year { get; }
    }
}
