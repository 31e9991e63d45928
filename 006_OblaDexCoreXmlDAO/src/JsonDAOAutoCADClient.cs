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

        #endregion
    }
}
