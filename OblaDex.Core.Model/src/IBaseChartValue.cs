/*
 * A worked-time value fixed to one date for charting.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IBaseChartValue : IWorkedValue
    {
        DateTime Date { get; }
    }
}
