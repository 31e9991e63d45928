using OblaDex.Core.Model;
using System;
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace OblaDex.Core.XmlDAO
{
    /// <summary>
    /// Reading side of AJsonDAOClient: rebuilds the clients from the "*.json" files SaveClient wrote.
    /// </summary>
    public abstract partial class AJsonDAOClient
    {
        /// <summary>
        /// One client per saved file; each session comes back with its stopped periods and no current period.
        /// </summary>
        public IList<ISoftware> LoadClients()
        {
            IList<ISoftware> lstClients = new List<ISoftware>();
            JavaScriptSerializer objSerializer = new JavaScriptSerializer();

            foreach (var objJsonClient in LoadJsonClients())
            {
                var mapFile = (IDictionary<string, object>)objSerializer.DeserializeObject(
                    CONST_S_JSON_OBJETO_OPEN + objJsonClient.Json + CONST_S_JSON_OBJETO_CLOSE);
                var mapClient = (IDictionary<string, object>)mapFile[CONST_S_CLIENT_TAG];

                IDictionary<string, IActivitySession> mapActivities = new Dictionary<string, IActivitySession>();
                foreach (IDictionary<string, object> mapActivity in (object[])mapClient[ActivitySessionName])
                {
                    IList<IPeriod> lstPeriods = new List<IPeriod>();
                    foreach (IDictionary<string, object> mapPeriod in (object[])mapActivity[CONST_S_PERIODS_TAG])
                    {
                        // Written as the local clock labelled UTC (see GetJson), so the label is turned back.
                        lstPeriods.Add(new Period(
                            DateTime.SpecifyKind((DateTime)mapPeriod[CONST_S_SESSION_ATTR_START_DATE], DateTimeKind.Local),
                            DateTime.SpecifyKind((DateTime)mapPeriod[CONST_S_SESSION_ATTR_END_DATE], DateTimeKind.Local)));
                    }

                    string sFileName = (string)mapActivity[CONST_S_ACTIVITY_ATTR_FILENAME];
                    mapActivities[sFileName] = LoadActivitySession(mapActivity,
                        (string)mapActivity[CONST_S_ACTIVITY_ATTR_NUMBER], sFileName, lstPeriods);
                }

                lstClients.Add(LoadClient((string)mapClient[CONST_S_CLIENT_ATTR_NAME], mapActivities));
            }

            return lstClients;
        }

        /// <summary>
        /// Builds the session of this client's kind, reading back what SaveActivityParameter wrote.
        /// </summary>
        protected abstract IActivitySession LoadActivitySession(
            IDictionary<string, object> mapActivity, string sNumber, string sFileName, IList<IPeriod> lstPeriods);

        protected abstract ISoftware LoadClient(string sClientName, IDictionary<string, IActivitySession> mapActivities);
    }
}
