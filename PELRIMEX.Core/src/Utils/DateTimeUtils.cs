/*
 * Compares DateTime values after dropping everything below one second, so 10:00:00.900 and
 * 10:00:00.100 count as the same time.
 */
using System;

namespace PELRIMEX.Core.Utils
{
    /// <summary>
    /// Compares metadata and file dates to the whole second, as file systems keep them.
    /// </summary>
    public static class DateTimeUtils
    {
        public static int CompareDate(DateTime dtFirst, DateTime dtSecond)
        {
            return TruncateToSecond(dtFirst).CompareTo(TruncateToSecond(dtSecond));
        }

        public static bool IsSameDateTime(DateTime dtFirst, DateTime dtSecond)
        {
            return CompareDate(dtFirst, dtSecond) == 0;
        }

        public static bool IsNewerOrSameDateTime(DateTime dtDate, DateTime dtReference)
        {
            return CompareDate(dtDate, dtReference) >= 0;
        }

        private static DateTime TruncateToSecond(DateTime dtDate)
        {
            // Subtracting ticks modulo TicksPerSecond (10,000,000) rounds down and keeps Kind;
            // CompareTo ignores Kind and compares ticks alone.
            return new DateTime(dtDate.Ticks - dtDate.Ticks % TimeSpan.TicksPerSecond, dtDate.Kind);
        }
    }
}
