/*
 * Measures one stretch of time. A period made with no arguments starts now and runs until Stop
 * stamps its end. A period made from two dates is already finished. GetDuration reads the clock
 * while the period runs and the stored span once it has stopped.
 */
using System;
using OblaDex.Core.Requirements;

namespace OblaDex.Core.Model
{
    public abstract class APeriod : IPeriod, Requirement_2013_001, Requirement_2013_002
    {
        // Members
        private int _iID;
        protected DateTime _dtStart;
        protected DateTime _dtEnd;
        private bool _bIsActive;
        /// <summary>
        /// This flag is only stored; nothing in this class reads it.
        /// </summary>
        private bool _bIsSafeToRemove;

        // Constructors
        public APeriod()
        {
            _dtStart = DateTime.Now;
            // MinValue marks an end not yet known; GetDuration does not read it while IsActive is
            // true.
            _dtEnd = DateTime.MinValue;
            _bIsActive = true;
            _bIsSafeToRemove = false;
        }

        public APeriod(DateTime dtStart, DateTime dtEnd)
        {
            _dtStart = dtStart;
            _dtEnd = dtEnd;
            _bIsActive = false;
            _bIsSafeToRemove = false;
        }

        // Methods
        public void Stop()
        {
            // Calling Stop again moves the end to the newer time.
            _dtEnd = DateTime.Now;
            _bIsActive = false;
        }

        public TimeSpan GetDuration()
        {
            // Example: a period started at 09:00 and stopped at 09:45 gives 45 minutes; still
            // running at 09:10, it gives 10 minutes.
            return IsActive ? DateTime.Now - StartDate : EndDate - StartDate;
        }

        // Properties
        public int ID
        {
            get
            {
                return _iID;
            }
            set
            {
                _iID = value;
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _dtStart;
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _dtEnd;
            }
        }

        public bool IsActive
        {
            get
            {
                return _bIsActive;
            }
        }

        public bool IsSafeToRemove
        {
            get
            {
                return _bIsSafeToRemove;
            }
            set
            {
                _bIsSafeToRemove = value;
            }
        }
    }
}
