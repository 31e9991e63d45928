/*
 * Holds one day's summary: a record value, an activity count, the date and its week, month and
 * year. The copy constructor takes all six from an editable summary, which user and group
 * summaries use.
 */
using System;

namespace OblaDex.Core.Model
{
    public abstract class ASummaryDay : ISummaryDay
    {
        // Constructors
        public ASummaryDay()
        {
        }

        public ASummaryDay(IEditableSummaryDay objSummaryDay)
        {
            RecordValue = objSummaryDay.RecordValue;
            ActivityQuantity = objSummaryDay.ActivityQuantity;
            RecordDate = objSummaryDay.RecordDate;
            Week = objSummaryDay.Week;
            Month = objSummaryDay.Month;
            Year = objSummaryDay.Year;
        }

        // Properties
        public int RecordValue { get; set; }

        public int ActivityQuantity { get; set; }

        public DateTime RecordDate { get; set; }

        public int Week { get; set; }

        public int Month { get; set; }

        public int Year { get; set; }
    }
}
