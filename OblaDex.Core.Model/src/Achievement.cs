/*
 * A concrete achievement with no data beyond AAchievement; the constructor passes every argument
 * through unchanged.
 */
using System;

namespace OblaDex.Core.Model
{
    public class Achievement : AAchievement
    {
        // Constructor
        public Achievement(int iID, String sName, String sDescription, int iValue, Boolean bUserHasBadge)
            : base(iID, sName, sDescription, iValue, bUserHasBadge)
        {
            
        }
    }
}
