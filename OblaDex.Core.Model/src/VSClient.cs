/*
 * An ASoftware with no added behaviour. Both constructors hand the client name, and for restored
 * state the session map, straight to the base.
 */
using System.Collections.Generic;
using OblaDex.Core.Model;

namespace OblaDex.Core.Model
{
    public class VSClient : ASoftware
    {

        // Constructor
       public VSClient(string sClientName)
            : base(sClientName)
        {

        }

        public VSClient(string sClientName, IList<IPeriod> lstPeriods, IDictionary<string, IActivitySession> mapDocuments)
            : base(sClientName, lstPeriods, mapDocuments)
        {

        }
    }
}
