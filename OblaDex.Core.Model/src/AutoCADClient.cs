/*
 * An ASoftware specialization with no added behaviour. Both constructors pass their arguments
 * straight to the base, including the map of restored sessions.
 */
using System.Collections.Generic;
using OblaDex.Core.Model;

namespace OblaDex.Core.Model
{
    public class AutoCADClient : ASoftware
    {
        public AutoCADClient(string sClientName)
            : base(sClientName)
        {

        }

        public AutoCADClient(string sClientName, IList<IPeriod> lstPeriods, IDictionary<string, IActivitySession> mapDocuments)
            : base(sClientName, lstPeriods, mapDocuments)
        {

        }
    }
}
