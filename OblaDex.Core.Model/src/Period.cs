/*
 * The concrete period. Its StartDate and EndDate hide the read-only base properties and add
 * setters over the same fields, so values set here also drive GetDuration and the IPeriod view.
 */
using System;

namespace OblaDex.Core.Model
{
    public class Period : APeriod
    {
        // Constructors
        public Period() 
            : base()
        { }

        public Period(DateTime dtStart, DateTime dtEnd)
            : base(dtStart, dtEnd)
        { }

        public DateTime StartDate
        {
            get { return _dtStart; }
            set { _dtStart = value; }
        }

        public DateTime EndDate
        {
            get { return _dtEnd; }
            set { _dtEnd = value; }
        }
    }
}
