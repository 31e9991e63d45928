/*
 * The contract for a host application that tracks a session for each file. Opening a file starts
 * or resumes a period, and saving or Save As starts a new one. Closing stops the running period,
 * and durations can be read for the current file or a named one.
 */
using System;
using System.Collections.Generic;
using OblaDex.Core.Requirements;

namespace OblaDex.Core.Model
{
    public interface ISoftware : Requirement_2013_001, Requirement_2013_006, Requirement_2013_007, Requirement_2013_008
    {
        void AddNewActivityPeriod(string sFileName, IActivitySession objActivityInfo);

        void ActivitySave(string sName);

        void ActivitySavingAs(string sFileName, string sNewFileName);

        void CloseActivity();

        void CloseActivity(string sName);

        TimeSpan GetActivityPeriod();

        TimeSpan GetActivityPeriod(string sName);

        // Properties
        string VersionName { get; }

        IDictionary<string, IActivitySession> ActivitiesSessions { get; }

        IActivitySession CurrentActivitySession { get; }

        bool IsPaused { get; set; }
    }
}
