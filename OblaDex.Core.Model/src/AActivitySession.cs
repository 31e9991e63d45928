/*
 * Tracks one open file as a session. A session has a Number that changes on each save, a file
 * name, and a list of timed periods; the one added last is the current one. The file-name
 * constructor starts a fresh session with a new Number and one running period. The other
 * constructor rebuilds a stored session, and CurrentPeriod stays null until AddNewPeriod is
 * called. Subclasses supply the activity type and the parameter.
 */
using System;
using System.Collections.Generic;
using OblaDex.Core.Requirements;

namespace OblaDex.Core.Model
{
    public abstract class AActivitySession : IActivitySession, Requirement_2013_002, Requirement_2013_006
    {
        // Members
        private string _sNumber;
        private string _sName;
        private IList<IPeriod> _lstPeriods;
        private IPeriod _objCurrentPeriod;

        // Properties
        public abstract ActivityType ActivityType { get; }
        public abstract IActivityParameter Parameter { get; }

        // Constructors
        public AActivitySession(string sFileName)
        {
            // Save is used here only to set the first Number, a new Guid string on each call.
            Save();
            _sName = sFileName;
            _lstPeriods = new List<IPeriod>();

            AddNewPeriod();
        }

        public AActivitySession(string sNumber, string sFileName, IList<IPeriod> lstPeriods)
        {
            _sNumber = sNumber;
            _sName = sFileName;
            // The caller's list is kept rather than copied, so later periods are added to it.
            _lstPeriods = lstPeriods;
        }

        // Functions
        public void AddNewPeriod()
        {
            // The new period starts running at once, and later calls to GetPeriodDuration measure
            // it.
            _objCurrentPeriod = new Period();
            _lstPeriods.Add(_objCurrentPeriod);
        }

        public void Save()
        {
            _sNumber = Guid.NewGuid().ToString();
        }

        public void ChangeFileName(string sNewFileName)
        {
            _sName = sNewFileName;
        }

        public TimeSpan GetPeriodDuration()
        {
            return CurrentPeriod.GetDuration();
        }

        // Properties
        public string Number
        {
            get { return _sNumber; }
        }

        public string Name
        {
            get { return _sName; }
        }

        public IList<IPeriod> Periods
        {
            get { return _lstPeriods; }
        }

        public IPeriod CurrentPeriod
        {
            get { return _objCurrentPeriod; }
        }
    }
}
