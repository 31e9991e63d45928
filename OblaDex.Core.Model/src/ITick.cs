/*
 * Tick and time figures for last week, the weekly maximum and overall; only TotalTicks is
 * settable.
 */
namespace OblaDex.Core.Model
{
    public interface ITick
    {
        int LastWeekTicks { get; }

        int LastWeekTime { get; }

        int MaxWeekTicks { get; }

        int MaxWeekTime { get; }

        int TotalTicks { get; set; }

        int TotalTime { get; }
    }
}
