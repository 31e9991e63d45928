/*
 * A session whose ActivityType is always VSDevelopment and whose Parameter is the
 * VSActivityParameter passed in.
 */
using System.Collections.Generic;

namespace OblaDex.Core.Model
{
    public class VSActivitySession : AActivitySession
    {
        // Members
        private readonly VSActivityParameter _objActivityParameter;

        // Constructors
        public VSActivitySession(string sFileName, VSActivityParameter objActivityParameter)
            : base(sFileName)
        {
            // This runs after the base constructor, which has already set a new Number and started
            // the first period.
            _objActivityParameter = objActivityParameter;
        }

        public VSActivitySession(string sNumber, string sFileName, IList<IPeriod> lstPeriods, VSActivityParameter objActivityParameter)
            : base(sNumber, sFileName, lstPeriods)
        {
            // The restored Number and period list come from the caller, and CurrentPeriod stays
            // null until AddNewPeriod is called.
            _objActivityParameter = objActivityParameter;
        }

        // Properties
        public override IActivityParameter Parameter
        {
            get { return _objActivityParameter; }
        }

        public override ActivityType ActivityType
        {
            get { return ActivityType.VSDevelopment; }
        }
    }
}
