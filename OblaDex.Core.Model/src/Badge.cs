/*
 * An achievement with a level. Level is set once in the constructor and every other argument goes
 * to AAchievement; note that level comes before value in the argument order.
 */
using System;

namespace OblaDex.Core.Model
{
    public class Badge : AAchievement
    {
        // Properties
        public Int32 Level { get; private set; }

        // Constructor
        public Badge(int iID, String sName, String sDescription, int iLevel, int iValue, Boolean bUserHasBadge)
            : base(iID, sName, sDescription, iValue, bUserHasBadge)
        {
            Level = iLevel;
        }
    }
}
