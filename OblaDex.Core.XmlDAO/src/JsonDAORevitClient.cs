/*
 * Adapts the JSON session store to Revit. Each saved activity gains a nested RevitParameter object
 * holding IsFamily and ViewName, placed ahead of the shared members, and loading reads that object
 * back into a RevitActivityParameter. The same key constants serve both writing and reading, so
 * renaming one changes the key that is both written and expected, and files saved under the old
 * key no longer load.
 */
using OblaDex.Core.Model;
using System.Collections.Generic;
using System.Text;

namespace OblaDex.Core.XmlDAO
{
    public class JsonDAORevitClient : AJsonDAOClient
    {
        #region Private Const & Members

        private const string CONST_S_ACTIVITY_ATTR_PARAM = "RevitParameter";
        private const string CONST_S_PARAM_ATTR_FAMILY = "IsFamily";
        private const string CONST_S_PARAM_ATTR_VIEW_NAME = "ViewName";
        private const string CONST_S_REVIT_ACTIVITY_SESSION = "RevitActivitySessions";

        #endregion

        #region Constructor

        public JsonDAORevitClient(string sSourcePath)
            : base(sSourcePath)
        {
        }

        #endregion
        
        #region Implements JsonDAOClient

        /// <summary>
        /// Expects a RevitActivitySession with a RevitActivityParameter; any other type gives null
        /// and a NullReferenceException. ViewName is written unescaped.
        /// </summary>
        protected override void SaveActivityParameter(
            ref StringBuilder objActivityBuilder, IActivitySession objActivityInfo)
        {
            RevitActivitySession objActivity = objActivityInfo as RevitActivitySession;
            RevitActivityParameter objParam = 
                objActivity.Parameter as RevitActivityParameter;

            // For a family view named Level 1 this writes
            // "RevitParameter":{"IsFamily":true,"ViewName":"Level 1"}, and the closing comma is
            // added below.
            objActivityBuilder.Append(string.Format("{0}{1}{0}{2}",
                                CONST_S_JSON_ATTR_REF, CONST_S_ACTIVITY_ATTR_PARAM,
                                CONST_S_JSON_ATTR_VALUE));

            objActivityBuilder.Append(CONST_S_JSON_OBJETO_OPEN);

            // The base bool overload lower-cases the value, so it is written as the JSON literal
            // true or false.
            objActivityBuilder.Append(
                GetJson(CONST_S_PARAM_ATTR_FAMILY, 
                objParam.IsFamily));
            objActivityBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);

            objActivityBuilder.Append(
                GetJson(CONST_S_PARAM_ATTR_VIEW_NAME, objParam.ViewName));

            objActivityBuilder.Append(CONST_S_JSON_OBJETO_CLOSE);
            // Trailing comma is required because the base class appends Number next.
            objActivityBuilder.Append(CONST_S_JSON_ATTR_SEPARATOR);
        }

        protected override string ActivitySessionName 
        { 
            get { return CONST_S_REVIT_ACTIVITY_SESSION; } 
        }

        protected override IActivitySession LoadActivitySession(
            IDictionary<string, object> mapActivity, string sNumber, string sFileName, IList<IPeriod> lstPeriods)
        {
            // The activity must carry a RevitParameter object; a missing key throws
            // KeyNotFoundException, and a value of another type throws InvalidCastException.
            var mapParam = (IDictionary<string, object>)mapActivity[CONST_S_ACTIVITY_ATTR_PARAM];
            // IsFamily must unbox to a bool and ViewName must be a string, otherwise these casts
            // throw.
            return new RevitActivitySession(sNumber, sFileName, lstPeriods, new RevitActivityParameter(
                (bool)mapParam[CONST_S_PARAM_ATTR_FAMILY], (string)mapParam[CONST_S_PARAM_ATTR_VIEW_NAME]));
        }

        protected override ISoftware LoadClient(string sClientName, IDictionary<string, IActivitySession> mapActivities)
        {
            // Saved files keep periods only inside activities, so the client's own period list
            // starts empty.
            return new RevitClient(sClientName, new List<IPeriod>(), mapActivities);
        }

        #endregion
    }
}
