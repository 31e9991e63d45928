/*
 * A dated chart value that also gives week, month, year, colour and a main identifier.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IChartValue : IBaseChartValue
    {
        Int32 Week { get; }
        Int32 Month { get; }
        Int32 Year { get; }
        string RGBA { get; }
        int MainID { get; }
    }
}
