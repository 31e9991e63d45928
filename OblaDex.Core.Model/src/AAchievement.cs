/*
 * Holds the data shared by every achievement kind: identifier, name, description, value and
 * whether the user has it. The constructor sets all five once, and none can be changed afterwards.
 */
using System;

namespace OblaDex.Core.Model
{
    public abstract class AAchievement : IAchievement
    {
        // Properties
        public int ID { get; private set; }
        public String Name { get; private set; }
        public String Description { get; private set; }
        public Int32 Value { get; private set; }
        public Boolean UserHasAchievement { get; private set; }

        // Constructor
        public AAchievement(int iID, String sName, String sDescription, int iValue, Boolean bUserHasBadge)
        {
            ID = iID;
            Name = sName;
            Description = sDescription;
            Value = iValue;
            // The parameter is named for a badge, but it fills UserHasAchievement for every
            // subclass.
            UserHasAchievement = bUserHasBadge;
        }
    }
}
