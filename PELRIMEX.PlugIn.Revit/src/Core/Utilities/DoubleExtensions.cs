using System;

namespace PELRIMEX.Core.Utilities
{
    /// <summary>
    /// Comparisons of Revit unit values (feet, rounding steps).
    /// </summary>
    public static class DoubleExtensions
    {
        public static bool IsEqualTo(this double dValue, double dOther, double dTolerance)
        {
            return Math.Abs(dValue - dOther) <= dTolerance;
        }

        /// <summary>
        /// Decimal places of a rounding step: 0.01 gives 2, 1 gives 0.
        /// </summary>
        public static int GetDecimalPlaces(this double dValue)
        {
            decimal dDecimal = Math.Abs((decimal)dValue);
            int iPlaces = 0;
            while (dDecimal != Math.Floor(dDecimal))
            {
                dDecimal *= 10;
                iPlaces++;
            }
            return iPlaces;
        }
    }
}
