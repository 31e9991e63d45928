/*
 * Adapts the JSON session store to VS sessions. Each saved activity gains a nested VSParameter
 * object holding SolutionName and ProjectName, placed ahead of the shared members, and loading
 * reads that object back into a VSActivityParameter. Writing and reading share the same key
 * constants, so renaming a key leaves files saved under the old name unreadable.
 */
using OblaDex.Core.Model;
using System.Collections.Generic;
using System.Text;

namespace OblaDex.Core.XmlDAO
{
    public class JsonDAOVSClient : AJsonDAOClient
    {
        #region Private Const & Members

        private const string CONST_S_ACTIVITY_ATTR_PARAM = "VSParameter";
        private const string CONST_S_PARAM_ATTR_SOLUTION = "SolutionName";
        private const string CONST_S_PARAM_ATTR_PROJECT = "ProjectName";
        private const string CONST_S_VS_ACTIVITY_SESSION = "VSActivitySessions";

        #endregion

        #region Constructor

        public JsonDAOVSClient(string sSourcePath)
            : base(sSourcePath)
        {
        }

        #endregion
        
        #region Implements JsonDAOClient

        /// <summary>
        /// Expects a VSActivitySession with a VSActivityParameter; any other type gives null and a
        /// NullReferenceException. SolutionName has its backslashes doubled, but ProjectName is
        /// written as it is.
        /// </summary>
        protected override void SaveActivityParameter(
            ref StringBuilder objActivityBuilder, IActivitySession objActivityInfo)
        {
            VSActivitySession objActivity = objActivityInfo as VSActivitySession;
            VSActivityParameter objParam = objActivity.Parameter as VSActivityParameter;

            // For solution C:\src\App.sln and project App this writes
            // "VSParameter":{"SolutionName":"C:\\src\\App.sln","ProjectName":"App"}, and the
            // closing comma is added below.
            objActivityBuilder.Append(string.Format("{0}{1}{0}{2}",
                                CONST_S_JSON_ATTR_REF, CONST_S_ACTIVITY_ATTR_PARAM,
                                CONST_S_JSON_ATTR_VALUE));

            objActivityBuilder.Append(CONST_S_JSON_OBJETO_OPEN);

            // Doubling the backslashes keeps a Windows path valid inside a JSON string; a JSON
            // reader turns each pair back into a single backslash.
            objActivityBuilder.Append(
                GetJson(CONST_S_PARAM_ATTR_SOLUTION,
                                objParam.SolutionName.Replace("\\", "\\\\")));
            objActivityBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);

            objActivityBuilder.Append(
                GetJson(CONST_S_PARAM_ATTR_PROJECT, objParam.ProjectName));

            objActivityBuilder.Append(CONST_S_JSON_OBJETO_CLOSE);
            // Trailing comma is required because the base class appends Number next.
            objActivityBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);
        }

        /// <summary>
        /// Names the array that the base class wraps the VS activities in; changing it changes the
        /// key written to every saved file.
        /// </summary>
        protected override string ActivitySessionName 
        { 
            get { return CONST_S_VS_ACTIVITY_SESSION; } 
        }

        protected override IActivitySession LoadActivitySession(
            IDictionary<string, object> mapActivity, string sNumber, string sFileName, IList<IPeriod> lstPeriods)
        {
            // A missing VSParameter key throws KeyNotFoundException; both values must be strings
            // or null, otherwise the casts throw InvalidCastException.
            var mapParam = (IDictionary<string, object>)mapActivity[CONST_S_ACTIVITY_ATTR_PARAM];
            return new VSActivitySession(sNumber, sFileName, lstPeriods, new VSActivityParameter(
                (string)mapParam[CONST_S_PARAM_ATTR_SOLUTION], (string)mapParam[CONST_S_PARAM_ATTR_PROJECT]));
        }

        protected override ISoftware LoadClient(string sClientName, IDictionary<string, IActivitySession> mapActivities)
        {
            // Saved files keep periods only inside activities, so the client's own period list
            // starts empty.
            return new VSClient(sClientName, new List<IPeriod>(), mapActivities);
        }

        #endregion
    }
}
