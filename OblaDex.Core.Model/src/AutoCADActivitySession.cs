/*
 * Links AutoCAD file sessions to their parameter object and to the AutoCADDesign activity type.
 * The parameter class carries no data; the session stores it and returns it as Parameter.
 */
using System.Collections.Generic;

namespace OblaDex.Core.Model
{
    public class AutoCADActivityParameter : IActivityParameter
    {
        public AutoCADActivityParameter()
        {
        }
    }

    public class AutoCADActivitySession : AActivitySession
    {
        // Members
        private readonly AutoCADActivityParameter _objActivityParameter;

        // Constructors
        public AutoCADActivitySession(string sFileName, AutoCADActivityParameter objActivityParameter)
            : base(sFileName)
        {
            // The base constructor has already run, so the session has a Number and a running
            // period before the parameter is stored.
            _objActivityParameter = objActivityParameter;
        }

        public AutoCADActivitySession(string sNumber, string sFileName, IList<IPeriod> lstPeriods, AutoCADActivityParameter objActivityParameter)
            : base(sNumber, sFileName, lstPeriods)
        {
            _objActivityParameter = objActivityParameter;
        }

        // Properties
        public override IActivityParameter Parameter
        {
            get { return _objActivityParameter; }
        }

        public override ActivityType ActivityType
        {
            get { return ActivityType.AutoCADDesign; }
        }
    }
}
