/*
 * Adds a date to the worked-time values inherited from AWorkedValue, giving one chart point.
 */
using System;

namespace OblaDex.Core.Model
{
    public abstract class ABaseChartValue : AWorkedValue, IBaseChartValue
    {
        // Properties
        public DateTime Date { get; set; }
    }
}
