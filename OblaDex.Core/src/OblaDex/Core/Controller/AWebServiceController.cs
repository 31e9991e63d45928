/*
 * Sends JSON requests to a remote service over HTTP POST and turns the replies into model objects
 * for the controllers. Each public method formats the service and session keys, plus any
 * call-specific values, into a JSON template. It then passes that body and a relative endpoint
 * path to CallJsonWCF and deserializes the reply with JavaScriptSerializer. Several endpoints
 * return their payload as a JSON string that itself holds JSON, so those replies are unwrapped
 * once before the real deserialization. Subclasses supply only the endpoint for SendClient, and
 * failures are logged and turned into false, null or a fallback value instead of being thrown.
 */
using PELRIMEX.Common.Interface.Services;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using OblaDex.Core.Model;
using OblaDex.Core.Requirements;
using OblaDex.Interface.Services;

namespace OblaDex.Core.Controller
{ 
    #region ENUM
    #endregion

    #region ABSTRACT_CLASS
    internal abstract class AWebServiceController : IWebServiceController, Requirement_2013_005
    {
        /// <summary>
        /// Compared with the invite reply after all its double quotes have been stripped.
        /// </summary>
        private const string CONST_S_INVITE_FRIEND_OK_RESULT = "OK";

        /// <summary>
        /// Outer object template: the doubled braces are escapes for literal { and }, so {0}
        /// becomes the comma-joined member list.
        /// </summary>
        private const string CONST_S_BASIC_JSON = "{{ {0} }}";
        private const string CONST_S_JSON_SERVICE_KEY_PARAM_NAME = "sServiceKey";
        private const string CONST_S_JSON_SESSION_KEY_PARAM_NAME = "sSessionKey";
        private const string CONST_S_JSON_LAST_CHECK_DATE_PARAM_NAME = "dtLastCheck";
        private const string CONST_S_JSON_CULTURE_NAME_PARAM_NAME = "sCultureName";
        private const string CONST_S_JSON_IMAGE_WIDTH_PARAM_NAME = "iImageWidth";
        private const string CONST_S_JSON_IMAGE_HEIGHT_PARAM_NAME = "iImageHeight";
        /// <summary>
        /// Renders one name/value pair with both sides quoted, so every value, numbers included, is
        /// sent as a JSON string.
        /// </summary>
        private const string CONST_S_JSON_PARAM_FORMAT = "\"{0}\" : \"{1}\"";
        private const string CONST_S_JSON_ARG_SEPARATOR = ",";

        private const string CONST_S_WEBSERVICE_BASE_URL = "http://cloud.vendor.example/OblaDexWCF/";
        /// <summary>
        /// App setting that, when present, replaces the built-in base address in
        /// CombineServiceName.
        /// </summary>
        private const string CONST_S_WEBSERVICE_BASE_URL_SETTING = "OblaDexWebServiceBaseUrl";
        /// <summary>
        /// The templates take their outer braces as arguments ({3}/{4} here, {2}/{3} in the others)
        /// because literal braces in a format string would need escaping. Here {2} is the caller's
        /// client JSON, inserted as further members: keys k and s with "a":1 give { "sServiceKey" :
        /// "k", "sSessionKey" : "s", "a":1 }.
        /// </summary>
        private const string CONST_S_SAVE_CLIENT_JSON_FORMAT = "{3} \"sServiceKey\" : \"{0}\", \"sSessionKey\" : \"{1}\", {2} {4}";

        private const string CONST_S_BASIC_JSON_PARAM_FORMAT = "{2} \"sServiceKey\" : \"{0}\", \"sSessionKey\" : \"{1}\" {3}";
        private const string CONST_S_INVITE_FRIEND_JSON_PARAM_FORMAT = "{3} \"sServiceKey\" : \"{0}\", \"sSessionKey\" : \"{1}\", \"sEmail\" : \"{2}\" {4}";
        /// <summary>
        /// iGroupID ({4}) is left unquoted so it goes out as a JSON number.
        /// </summary>
        private const string CONST_S_ID_GROUP_AND_BASIC_JSON_PARAM_FORMAT = "{2} \"sServiceKey\" : \"{0}\", \"sSessionKey\" : \"{1}\", \"iGroupID\" : {4} {3}";
        /// <summary>
        /// bAccept ({5}) is unquoted too, so it must already be the lower-case literal true or
        /// false.
        /// </summary>
        private const string CONST_S_RESPONSE_GROUP_INVITE_FORMAT = "{2} \"sServiceKey\" : \"{0}\", \"sSessionKey\" : \"{1}\", \"iGroupID\" : {4}, \"bAccept\" : {5} {3}";

        /// <summary>
        /// Relative endpoint path used only by SendClient; each subclass returns its own
        /// save-client path.
        /// </summary>
        protected abstract string SendClientMethod { get; }

        #region INTERFACE_IWEBSERVICECONTROLLER
        public bool SendClient(string sServiceKey, string sSessionKey, string sClientJson)
        {
            bool bResult = false;

            try
            {
                string sJson = string.Format(CONST_S_SAVE_CLIENT_JSON_FORMAT, sServiceKey, sSessionKey, sClientJson, "{", "}");
                // SendClientMethod is resolved on the concrete subclass, so the same body reaches
                // a different endpoint for each subclass.
                string sResult = CallJsonWCF(sJson, SendClientMethod);

                var serializer = new JavaScriptSerializer();
                // The reply is expected to be a bare JSON boolean; any exception on the way is
                // logged and yields false.
                bResult = serializer.Deserialize<bool>(sResult);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
                return false;
            }

            return bResult;   
        }

        public IGroup[] LoadAllGroups(string sServiceKey, string sSessionKey)
        {
            Group[] objGroups = null;

            try
            {
                // With keys k and s this yields { "sServiceKey" : "k", "sSessionKey" : "s" }.
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sResult = CallJsonWCF(sJson, "OblaDexService.svc/LoadAllGroups.json");

                var serializer = new JavaScriptSerializer();
                // This reply is deserialized directly, without unwrapping; null is returned when
                // the call or the deserialization throws.
                objGroups = serializer.Deserialize<Group[]>(sResult);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return objGroups;
        }

        public IUserPreferences LoadUserPreferences(string sServiceKey, string sSessionKey)
        {
            UserPreferences objUserPreferences = null;

            try
            {
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sResult = CallJsonWCF(sJson, "OblaDexService.svc/LoadUserPreferences.json");

                var serializer = new JavaScriptSerializer();
                // Plain JSON object reply, no unwrapping; null after a logged failure.
                objUserPreferences = serializer.Deserialize<UserPreferences>(sResult);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return objUserPreferences;
        }

        public bool SaveUserPreferences(string sServiceKey, string sSessionKey, int iGroupID)
        {
            bool bResult = false;

            try
            {
                string sJson = string.Format(CONST_S_ID_GROUP_AND_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}", iGroupID);
                string sResult = CallJsonWCF(sJson, "OblaDexService.svc/SaveUserPreferences.json");

                var serializer = new JavaScriptSerializer();
                // Returns the service's boolean answer, or false after a logged failure.
                bResult = serializer.Deserialize<bool>(sResult);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return bResult;
        }

        public IGroupRequest LoadGroupRequest(string sServiceKey, string sSessionKey)
        {
            GroupRequest objGroupRequest = null;

            try
            {
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sResult = CallJsonWCF(sJson, "OblaDexService.svc/LoadGroupRequest.json");

                var serializer = new JavaScriptSerializer();
                objGroupRequest = serializer.Deserialize<GroupRequest>(sResult);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return objGroupRequest;
        }

        public void MarkGroupRequestAsViewed(string sServiceKey, string sSessionKey, int iGroupID)
        {
            try
            {
                string sJson = string.Format(CONST_S_ID_GROUP_AND_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}", iGroupID);
                // The reply body is ignored; only a thrown exception is logged.
                CallJsonWCF(sJson, "OblaDexService.svc/MarkGroupRequestAsViewed.json");
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }
        }

        public bool ResponseInvitedGroup(string sServiceKey, string sSessionKey, int iGroupID, bool bAccept)
        {
            bool bResult = false;

            try
            {
                // bool.ToString() gives "True" or "False", so it is lowered to the JSON literals
                // true/false before filling {5}.
                string sJson = string.Format(CONST_S_RESPONSE_GROUP_INVITE_FORMAT, sServiceKey, sSessionKey, "{", "}", iGroupID, bAccept.ToString().ToLower());
                string sResult = CallJsonWCF(sJson, "OblaDexService.svc/ResponseInvitedGroup.json");

                var serializer = new JavaScriptSerializer();
                bResult = serializer.Deserialize<bool>(sResult);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return bResult;
        }

        public ITick LoadUserTicks(string sServiceKey, string sSessionKey)
        {
            // Starts from an empty Tick so the catch block has an object to fill; after any
            // failure the caller still gets a non-null result.
            ITick objResult = new Tick();

            try
            {
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sObjectJson = CallJsonWCF(sJson, "OblaDexService.svc/GetUserTicks.json");

                //Why? As the result was serialized twice, we need to extract it first before deserializing...
                var serializer = new JavaScriptSerializer();
                sObjectJson = serializer.Deserialize<string>(sObjectJson);

                // After unwrapping, the object reply fills a Tick; properties absent from the
                // reply keep their defaults.
                objResult = serializer.Deserialize<Tick>(sObjectJson);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);

                // The fallback count is read from ServiceRegistry instead of the service, and it
                // is the only value set on the returned Tick.
                objResult.TotalTicks = ServiceRegistry.GetNumberTicks();
            }

            return objResult;
        }

        public IStats LoadUserStats(string sServiceKey, string sSessionKey)
        {
            Stats objStats = null;

            try
            {
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sObjectJson = CallJsonWCF(sJson, "OblaDexService.svc/GetUserStats.json");
                
                //Why? As the result was serialized twice, we need to extract it first before deserializing...
                var serializer = new JavaScriptSerializer();
                sObjectJson = serializer.Deserialize<string>(sObjectJson);
                
                //This code is to force the correct deserialization for TimeSpan values. Why?
                //Deserialize treats TimeSpan as a string sometimes (no idea why - but it does), so we have force it to convert it as an object
                Dictionary<string, object> dicStats = serializer.Deserialize<Dictionary<string, object>>(sObjectJson);
                // A missing WorkedTime key, a missing part key or a value that is not a dictionary
                // throws here, so the method returns null.
                Dictionary<string, object> dicWorkedTime = (Dictionary<string, object>)dicStats["WorkedTime"];

                int iDays = Convert.ToInt32(dicWorkedTime["Days"]);
                int iHours = Convert.ToInt32(dicWorkedTime["Hours"]);
                int iMinutes = Convert.ToInt32(dicWorkedTime["Minutes"]);
                int iSeconds = Convert.ToInt32(dicWorkedTime["Seconds"]);
                int iMilliseconds = Convert.ToInt32(dicWorkedTime["Milliseconds"]);

                // Example: Days 1, Hours 2, Minutes 3, Seconds 4, Milliseconds 5 give the span
                // 1.02:03:04.005.
                TimeSpan objSpan = new TimeSpan(iDays, iHours, iMinutes, iSeconds, iMilliseconds);

                // The typed deserialization runs second, and its WorkedTime is then overwritten
                // through the AWorkedValue base type with the span built above.
                objStats = serializer.Deserialize<Stats>(sObjectJson);
                ((AWorkedValue)objStats).WorkedTime = objSpan;
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return objStats;
        }

        public IActivityReport[] LoadActivityReports(string sServiceKey, string sSessionKey)
        {
            ActivityReport[] objArray = null;

            try
            {
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sObjectJson = CallJsonWCF(sJson, "OblaDexService.svc/GetActivityReports.json");
                
                //Why? As the result was serialized twice, we need to extract it first before deserializing...
                var serializer = new JavaScriptSerializer();
                sObjectJson = serializer.Deserialize<string>(sObjectJson);

                objArray = serializer.Deserialize<ActivityReport[]>(sObjectJson);

                //The same TimeSpan fix as for the stats, for each report
                Dictionary<string, object>[] arrDicReports = serializer.Deserialize<Dictionary<string, object>[]>(sObjectJson);
                // Pairs report i with dictionary i, relying on both deserializations of the same
                // text giving arrays of equal length and order; an empty array skips the loop.
                for (int i = 0; i < objArray.Length; i++)
                {
                    Dictionary<string, object> dicWorkedTime = (Dictionary<string, object>)arrDicReports[i]["WorkedTime"];
                    objArray[i].WorkedTime = new TimeSpan(Convert.ToInt32(dicWorkedTime["Days"]), Convert.ToInt32(dicWorkedTime["Hours"]),
                        Convert.ToInt32(dicWorkedTime["Minutes"]), Convert.ToInt32(dicWorkedTime["Seconds"]), Convert.ToInt32(dicWorkedTime["Milliseconds"]));
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return objArray;
        }

        public bool InviteFriendsByEmail(string sServiceKey, string sSessionKey, string sEmail)
        {
            try
            {
                string sJson = string.Format(CONST_S_INVITE_FRIEND_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, sEmail, "{", "}");
                // Stripping every double quote lets a JSON string reply "OK" compare equal to OK;
                // any other reply, including the empty text of a failed call, gives false.
                string sObjectJson = CallJsonWCF(sJson, "OblaDexService.svc/InviteFriendsByEmail.json").Replace("\"","");

                return sObjectJson == CONST_S_INVITE_FRIEND_OK_RESULT;
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
                return false;
            }
        }

        public ISocialUser[] GetFacebookFriendsWithoutOblaDexFriendship(string sServiceKey, string sSessionKey)
        {
            try
            {
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sObjectJson = CallJsonWCF(sJson, "OblaDexService.svc/ListAvailableFacebookFriends.json");

                //Why? As the result was serialized twice, we need to extract it first before deserializing...
                var serializer = new JavaScriptSerializer();
                sObjectJson = serializer.Deserialize<string>(sObjectJson);

                return serializer.Deserialize<SocialUser[]>(sObjectJson);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return null;
        }

        public INotification[] GetNewNotifications(string sServiceKey, string sSessionKey, DateTime dtLastCheck, int iImageWidth, int iImageHeight)
        {
            try
            {
                // Each member is built on its own. The date goes out in the /Date(milliseconds)/
                // form, the culture is the calling thread's current culture name, and the image
                // sizes are sent as quoted strings.
                string[] sJsonArgs = { 
                    string.Format(CONST_S_JSON_PARAM_FORMAT, CONST_S_JSON_SERVICE_KEY_PARAM_NAME, sServiceKey),
                    string.Format(CONST_S_JSON_PARAM_FORMAT, CONST_S_JSON_SESSION_KEY_PARAM_NAME, sSessionKey),
                    string.Format(CONST_S_JSON_PARAM_FORMAT, CONST_S_JSON_LAST_CHECK_DATE_PARAM_NAME, ConvertToASPNetJSONDateValue(dtLastCheck)),
                    string.Format(CONST_S_JSON_PARAM_FORMAT, CONST_S_JSON_CULTURE_NAME_PARAM_NAME, Thread.CurrentThread.CurrentCulture.Name),
                    string.Format(CONST_S_JSON_PARAM_FORMAT, CONST_S_JSON_IMAGE_WIDTH_PARAM_NAME, iImageWidth),
                    string.Format(CONST_S_JSON_PARAM_FORMAT, CONST_S_JSON_IMAGE_HEIGHT_PARAM_NAME, iImageHeight)
                };

                string sParams = string.Join(CONST_S_JSON_ARG_SEPARATOR, sJsonArgs);

                // Members are joined with commas and wrapped in braces, giving { "sServiceKey" :
                // "...", "sSessionKey" : "...", ..., "iImageHeight" : "64" }.
                string sJson = string.Format(CONST_S_BASIC_JSON, sParams);

                string sObjectJson = CallJsonWCF(sJson, "OblaDexService.svc/GetNewNotifications.json");

                //Why? As the result was serialized twice, we need to extract it first before deserializing...
                var serializer = new JavaScriptSerializer();
                sObjectJson = serializer.Deserialize<string>(sObjectJson);

                // The reply is read as GenericNotification items and returned as the INotification
                // array.
                return serializer.Deserialize<GenericNotification[]>(sObjectJson);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return null;
        }

        public IRankingItem[] GetMinimalRankingItems(string sServiceKey, string sSessionKey)
        {
            try
            {
                string sJson = string.Format(CONST_S_BASIC_JSON_PARAM_FORMAT, sServiceKey, sSessionKey, "{", "}");
                string sObjectJson = CallJsonWCF(sJson, "OblaDexService.svc/GetMinimalRankingItems.json");

                //Why? As the result was serialized twice, we need to extract it first before deserializing...
                var serializer = new JavaScriptSerializer();
                sObjectJson = serializer.Deserialize<string>(sObjectJson);

                return serializer.Deserialize<RankingItem[]>(sObjectJson);
            }
            catch (Exception ex)
            {
                ServiceLogger.LogError(ex);
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Performs one POST: the JSON is encoded as UTF-8 and written as the body, and the whole
        /// response body is read back as text. Any failure is logged and string.Empty is returned,
        /// so callers get an empty reply instead of an exception. This includes network errors,
        /// error statuses that GetResponse reports as WebException, and stream errors.
        /// </summary>
        private string CallJsonWCF(string sJson, string sServiceName)
        {
            string sResult = string.Empty;

            try
            {
                HttpWebRequest httpRequest = CreateJsonRequest(sServiceName);

                byte[] utfBytes = Encoding.UTF8.GetBytes(sJson);
                
                // Uses the UTF-8 byte count rather than the character count because non-ASCII
                // characters take several bytes; it has to be set before the request stream is
                // opened.
                httpRequest.ContentLength = utfBytes.Length;

                using (Stream stream = httpRequest.GetRequestStream())
                {
                    stream.Write(utfBytes, 0, utfBytes.Length);
                    stream.Flush();
                }

                // Response, stream and reader are each disposed by their using blocks, which
                // releases the connection even if reading throws.
                using (var response = (HttpWebResponse)httpRequest.GetResponse())
                {
                    using (var reader = response.GetResponseStream())
                    {
                        using (var responseReader = new StreamReader(reader))
                        {
                            sResult = responseReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ServiceLogger.LogMessage("***ERROR Calling WCF. See details below.");
                ServiceLogger.LogError(ex);
            }

            return sResult;
        }

        private HttpWebRequest CreateJsonRequest(string sServiceName)
        {
            HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(CombineServiceName(sServiceName));
            // The service is reached only by POST, and the JSON content type tells it how to parse
            // the body.
            httpRequest.Method = "POST";
            httpRequest.ContentType = "application/json";
            // Each call opens a fresh connection instead of reusing a pooled one.
            httpRequest.KeepAlive = false;

            return httpRequest;
        }

        private string CombineServiceName(string sServiceName)
        {
            // Plain concatenation, so the base address must end with a slash (the built-in one
            // does) and endpoint paths must not start with one.
            return (ConfigurationManager.AppSettings[CONST_S_WEBSERVICE_BASE_URL_SETTING] ?? CONST_S_WEBSERVICE_BASE_URL) + sServiceName;
        }

        /// <summary>
        /// Reference point for the millisecond count sent in /Date(...)/ values.
        /// </summary>
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private string ConvertToASPNetJSONDateValue(DateTime dtValue)
        {

            // Copies the clock fields as if they were UTC, dropping milliseconds and ignoring the
            // value's original Kind. For example, 1970-01-02 00:00:00 gives a span of one day and
            // "/Date(86400000)/".
            var converted = new DateTime(dtValue.Year, dtValue.Month, dtValue.Day, dtValue.Hour, dtValue.Minute, dtValue.Second, DateTimeKind.Utc);
            var ts = new TimeSpan(converted.Ticks - UnixEpoch.Ticks);
            return "/Date(" + ts.TotalMilliseconds.ToString("#") + ")/";
        }
    }
    #endregion

    #region CLASSES
    #endregion
}
