/*
 * Extends a dated chart value with week, month, year and a colour. Each subclass decides which of
 * its own identifiers MainID returns.
 */
using System;

namespace OblaDex.Core.Model
{
    public abstract class AChartValue : ABaseChartValue, IChartValue
    {
        // Properties
        public Int32 Week { get; set; }
        public Int32 Month { get; set; }
        public Int32 Year { get; set; }
        public String RGBA { get; set; }
        public abstract Int32 MainID { get; }
    }
}
