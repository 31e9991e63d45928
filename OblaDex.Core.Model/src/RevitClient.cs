/*
 * An ASoftware with no added behaviour. Its constructors forward the client name, and for restored
 * state the map of sessions, to the base.
 */
using System.Collections.Generic;
using OblaDex.Core.Model;

namespace OblaDex.Core.Model
{
    public class RevitClient : ASoftware
    {
        // Constructor
        public RevitClient(string sClientName)
            : base(sClientName)
        {

        }

        public RevitClient(string sClientName, IList<IPeriod> lstPeriods, IDictionary<string, IActivitySession> mapDocuments)
            : base(sClientName, lstPeriods, mapDocuments)
        {

        }
    }
}
