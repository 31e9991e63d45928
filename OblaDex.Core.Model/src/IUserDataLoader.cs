/*
 * Loads stats, ticks and activity reports; each Begin method returns nothing and answers through
 * its matching event.
 */
using System;

namespace OblaDex.Core.Model
{
    public interface IUserDataLoader
    {
        void BeginLoadStats();
        void BeginLoadTicks();
        void BeginLoadActivityReports();

        event Action<IStats> StatsLoaded;
        event Action<ITick> TicksLoaded;
        event Action<IActivityReport[]> ActivityReportsLoaded;
    }
}
