/*
 * A session for one file whose ActivityType is always RevitDesign and whose Parameter is the
 * RevitActivityParameter given at construction.
 */
using System.Collections.Generic;

namespace OblaDex.Core.Model
{
    public class RevitActivitySession : AActivitySession
    {
        // Members
        private readonly RevitActivityParameter _objActivityParameter;

        // Constructors
        public RevitActivitySession(string sFileName, RevitActivityParameter objActivityParameter)
            : base(sFileName)
        {
            // The base constructor has already given the session a Number and one running period.
            _objActivityParameter = objActivityParameter;
        }

        public RevitActivitySession(string sNumber, string sFileName, IList<IPeriod> lstPeriods, RevitActivityParameter objActivityParameter)
            : base(sNumber, sFileName, lstPeriods)
        {
            // A restored session keeps its stored Number and periods, and has no current period
            // until AddNewPeriod runs.
            _objActivityParameter = objActivityParameter;
        }

        // Properties
        public override IActivityParameter Parameter
        {
            get { return _objActivityParameter; }
        }

        public override ActivityType ActivityType
        {
            get { return ActivityType.RevitDesign; }
        }
    }
}
