/*
 * The contract for one file's tracking session. ASoftware uses it to start periods, save and
 * rename without knowing the host application. Number, Periods and CurrentPeriod are read-only
 * here.
 */
using System;
using System.Collections.Generic;
using OblaDex.Core.Requirements;

namespace OblaDex.Core.Model
{
    public interface IActivitySession : Requirement_2013_002, Requirement_2013_006
    {
        void AddNewPeriod();

        void ChangeFileName(string sNewFileName);

        void Save();

        TimeSpan GetPeriodDuration();

        // Properties
        string Number { get; }

        string Name { get; }

        IList<IPeriod> Periods { get; }

        IPeriod CurrentPeriod { get; }

        IActivityParameter Parameter { get; }

        ActivityType ActivityType { get; }
    }
}
