/*
 * Adapts the JSON session store to AutoCAD. Saved files name their activity array
 * AutoCADActivitySessions, and the activity writer adds no members of its own. Loading rebuilds
 * each activity and the client from values already parsed out of the file.
 */
using System.Collections.Generic;
using System.Text;
using OblaDex.Core.Model;

namespace OblaDex.Core.XmlDAO
{
    /// <summary>
    /// AutoCAD sessions add no extra members, so the parameter hook writes nothing.
    /// </summary>
    public class JsonDAOAutoCADClient : AJsonDAOClient
    {
        #region Private Members

        private const string CONST_S_AUTOCAD_ACTIVITY_SESSION = "AutoCADActivitySessions";

        #endregion

        #region Constructor

        public JsonDAOAutoCADClient(string sSourcePath)
            : base(sSourcePath)
        {
        }

        #endregion
        
        #region Implements JsonDAOClient

        /// <summary>
        /// Writes nothing, so the activity object starts directly with Number.
        /// </summary>
        protected override void SaveActivityParameter(
            ref StringBuilder objActivityBuilder, IActivitySession objActivityInfo)
        {
        }

        protected override string ActivitySessionName 
        { 
            get { return CONST_S_AUTOCAD_ACTIVITY_SESSION; } 
        }

        protected override IActivitySession LoadActivitySession(
            IDictionary<string, object> mapActivity, string sNumber, string sFileName, IList<IPeriod> lstPeriods)
        {
            // The parsed activity map is ignored, and every activity gets a fresh default
            // parameter, because nothing was written for it when saving.
            return new AutoCADActivitySession(sNumber, sFileName, lstPeriods, new AutoCADActivityParameter());
        }

        protected override ISoftware LoadClient(string sClientName, IDictionary<string, IActivitySession> mapActivities)
        {
            // Saved files keep periods only inside activities, so the client's own period list
            // starts empty.
            return new AutoCADClient(sClientName, new List<IPeriod>(), mapActivities);
        }

        #endregion
    }
}
