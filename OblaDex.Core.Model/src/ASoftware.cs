/*
 * Keeps, for one host application, a map from file name to activity session and a single current
 * session. Opening a file stops the current session's running period, then either resumes a known
 * session with a new period or registers the given one. Saving stops the period and starts a new
 * one, and Save As also moves the session to its new name. Closing stops the running period and
 * leaves no session current.
 */
using System;
using System.Collections.Generic;
using OblaDex.Core.Requirements;

namespace OblaDex.Core.Model
{
    public abstract class ASoftware : ISoftware, Requirement_2013_001, Requirement_2013_006, Requirement_2013_007, Requirement_2013_008
    {
        // Members
        private readonly IDictionary<string, IActivitySession> _mapActivities;
        private IActivitySession _objCurrentActivity;
        private bool _bIsPaused;
        private string _sVersionName;

        // Constructors
        public ASoftware(string sClientName)
        {
            _bIsPaused = false;
            _mapActivities = new Dictionary<string, IActivitySession>();
            _sVersionName = sClientName;
        }

        /// <summary>
        /// The given map is used itself, so the caller's restored sessions are tracked directly.
        /// </summary>
        public ASoftware(string sClientName, IList<IPeriod> lstPeriods, IDictionary<string, IActivitySession> mapDocuments)
        {
            _bIsPaused = false;
            _mapActivities = mapDocuments;
            _sVersionName = sClientName;
        }

        // Functions
        public void AddNewActivityPeriod(string sFileName, IActivitySession objDocumentInfo)
        {
            // The previous file's running period is stopped first, so its time stops counting
            // before the switch.
            CloseActivity();

            // A known file keeps its existing session and gets a new period; objDocumentInfo is
            // not used in that case.
            if (ActivitiesSessions.ContainsKey(sFileName))
            {
                _objCurrentActivity = ActivitiesSessions[sFileName];
                CurrentActivitySession.AddNewPeriod();
            }
            else
            {
                // The new session is stored as given, so its current period, such as the one the
                // file-name constructor of AActivitySession starts, is the one that counts.
                _objCurrentActivity = objDocumentInfo;
                ActivitiesSessions[sFileName] = CurrentActivitySession;
            }
        }

        public void CloseActivity()
        {
            // With no current session this returns at once, so calling it twice does nothing more.
            if (CurrentActivitySession == null) return;
            CurrentActivitySession.CurrentPeriod.Stop();
            _objCurrentActivity = null;
        }

        /// <summary>
        /// Stops the running period and leaves no current session, even if a different file was
        /// current.
        /// </summary>
        public void CloseActivity(string sFileName)
        {
            if (!ActivitiesSessions.ContainsKey(sFileName)) return;

            CloseActivity();
        }

        public TimeSpan GetActivityPeriod()
        {
            // Gives zero when nothing is current; otherwise it gives the current period's length.
            return CurrentActivitySession == null ? TimeSpan.Zero : CurrentActivitySession.GetPeriodDuration();
        }

        public TimeSpan GetActivityPeriod(string sFileName)
        {
            // An unknown name gives zero rather than an error.
            if (!ActivitiesSessions.ContainsKey(sFileName)) return TimeSpan.Zero;
            var objActivityInfo = ActivitiesSessions[sFileName];
            return objActivityInfo.GetPeriodDuration();
        }

        public void ActivitySave(string sFileName)
        {
            // The indexer throws for a name not in the map. The sessions are compared by reference
            // to learn whether the saved file is the current one.
            var bWasCurrent = CurrentActivitySession == ActivitiesSessions[sFileName];
            // Saving a file other than the current one first closes the current one's period.
            if (!bWasCurrent) CloseActivity();
            _objCurrentActivity = ActivitiesSessions[sFileName];
            CurrentActivitySession.Save();
            if (bWasCurrent) CurrentActivitySession.CurrentPeriod.Stop();
            // The saved file becomes current with a fresh period, so time after the save counts
            // separately. Example: editing from 10:00 and saving at 10:30 ends a 30-minute period
            // and starts a new one.
            CurrentActivitySession.AddNewPeriod();
        }

        public void ActivitySavingAs(string sFileName, string sNewFileName)
        {
            // The indexer throws if the old name is unknown.
            _objCurrentActivity = ActivitiesSessions[sFileName];
            CurrentActivitySession.ChangeFileName(sNewFileName);
            CurrentActivitySession.Save();
            CurrentActivitySession.CurrentPeriod.Stop();
            CurrentActivitySession.AddNewPeriod();
            // Removing before inserting keeps the session under a single key. Example: saving "a"
            // as "b" leaves only "b" mapped to the session. If both names are equal, it ends up
            // back under that name.
            ActivitiesSessions.Remove(sFileName);
            ActivitiesSessions[sNewFileName] = CurrentActivitySession;
        }

        // Properties
        public string VersionName
        {
            get { return _sVersionName; }
        }

        public IDictionary<string, IActivitySession> ActivitiesSessions
        {
            get { return _mapActivities; }
        }

        public IActivitySession CurrentActivitySession
        {
            get { return _objCurrentActivity; }
        }

        public bool IsPaused
        {
            get { return _bIsPaused; }
            // This flag is only stored; no method in this class reads it.
            set { _bIsPaused = value; }
        }
    }
}
