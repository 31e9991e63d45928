/*
 * A read-only view of an achievement, implemented through AAchievement by badges, milestones and
 * plain achievements.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IAchievement
    {
        int ID { get; }

        String Name { get; }

        String Description { get; }

        Int32 Value { get; }

        Boolean UserHasAchievement { get; }
    }
}
