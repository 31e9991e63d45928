/*
 * Settable tick and time figures. Every property has a setter, though ITick requires one only for
 * TotalTicks.
 */
namespace OblaDex.Core.Model
{
    public class Tick : ITick
    {
        // Implementation for ITick interface
        public int LastWeekTicks { get; set; }

        public int LastWeekTime { get; set; }

        public int MaxWeekTicks { get; set; }

        public int MaxWeekTime { get; set; }

        public int TotalTicks { get; set; }

        public int TotalTime { get; set; }
    }
}
