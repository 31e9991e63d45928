// Stands in for the OblaDex web service "http://cloud.vendor.example/OblaDexWCF/OblaDexService.svc/<Op>.json"
// that 012's AWebServiceController POSTs JSON to. It listens on http://127.0.0.1:<port>/OblaDexWCF/ (the caller
// picks the port; point 012's base URL at BaseAddress) and answers the 16 operations from OblaDexData, in the
// shapes 012 reads: bools, groups, preferences and group requests as plain JSON; ticks, stats, activity reports,
// friends, notifications and ranking as a JSON string holding JSON (the real service serialized them twice);
// InviteFriendsByEmail as "OK". A request it cannot read gets HTTP 500, which 012 treats as a failed call.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace OblaDexWCF
{
    public sealed class OblaDexServiceStub : IDisposable
    {
        private readonly HttpListener _objListener = new HttpListener();
        private readonly JavaScriptSerializer _objSerializer = new JavaScriptSerializer();
        private Thread _trdListen;

        public OblaDexServiceStub(int iPort)
        {
            BaseAddress = string.Format("http://127.0.0.1:{0}/OblaDexWCF/", iPort);
            Data = new OblaDexData();
            _objListener.Prefixes.Add(BaseAddress);
        }

        /// <summary>What 012's CONST_S_WEBSERVICE_BASE_URL must become to reach this stand-in.</summary>
        public string BaseAddress { get; private set; }

        /// <summary>Everything posted so far; also where a test or host adds users, groups and group invitations.</summary>
        public OblaDexData Data { get; private set; }

        public void Start()
        {
            _objListener.Start();
            _trdListen = new Thread(Listen) { IsBackground = true, Name = "OblaDexServiceStub" };
            _trdListen.Start();
        }

        public void Dispose()
        {
            if (_objListener.IsListening) _objListener.Stop();
            _objListener.Close();
        }

        private void Listen()
        {
            while (_objListener.IsListening)
            {
                HttpListenerContext objContext;
                try { objContext = _objListener.GetContext(); }
                catch (Exception) { return; }

                string sAnswer;
                int iStatus = 200;
                try
                {
                    string sBody;
                    using (var objReader = new StreamReader(objContext.Request.InputStream, Encoding.UTF8)) sBody = objReader.ReadToEnd();
                    string sOperation = Path.GetFileNameWithoutExtension(objContext.Request.Url.AbsolutePath);
                    sAnswer = Answer(sOperation, (IDictionary<string, object>)_objSerializer.DeserializeObject(sBody));
                }
                catch (Exception ex)
                {
                    sAnswer = ex.Message;
                    iStatus = 500;
                }

                // A response that can no longer be written (the stand-in was closed meanwhile) ends only that answer.
                try
                {
                    byte[] arrBytes = Encoding.UTF8.GetBytes(sAnswer);
                    objContext.Response.StatusCode = iStatus;
                    objContext.Response.ContentType = "application/json; charset=utf-8";
                    objContext.Response.ContentLength64 = arrBytes.Length;
                    objContext.Response.OutputStream.Write(arrBytes, 0, arrBytes.Length);
                    objContext.Response.Close();
                }
                catch (Exception) { }
            }
        }

        private string Answer(string sOperation, IDictionary<string, object> mapArgs)
        {
            string sSessionKey = (string)mapArgs["sSessionKey"];
            if (string.IsNullOrEmpty(sSessionKey)) throw new ArgumentException("no session key");

            switch (sOperation)
            {
                case "SaveAutoCADClient":
                case "SaveRevitClient":
                case "SaveVSClient":
                    // "SaveRevitClient" carries "RevitActivitySessions", and so on.
                    string sSessionsName = sOperation.Substring(4, sOperation.Length - 10) + "ActivitySessions";
                    return Json(Data.SaveClient(sSessionKey, (IDictionary<string, object>)mapArgs["objClient"], sSessionsName));
                case "LoadAllGroups": return Json(Data.LoadAllGroups());
                case "LoadUserPreferences": return Json(Data.LoadUserPreferences(sSessionKey));
                case "SaveUserPreferences": return Json(Data.SaveUserPreferences(sSessionKey, (int)mapArgs["iGroupID"]));
                case "LoadGroupRequest":
                    // No pending request: an empty body, which 012 reads as null.
                    var objRequest = Data.LoadGroupRequest(sSessionKey);
                    return objRequest == null ? string.Empty : Json(objRequest);
                case "MarkGroupRequestAsViewed": return Json(Data.MarkGroupRequestAsViewed(sSessionKey, (int)mapArgs["iGroupID"]));
                case "ResponseInvitedGroup": return Json(Data.ResponseInvitedGroup(sSessionKey, (int)mapArgs["iGroupID"], (bool)mapArgs["bAccept"]));
                case "GetUserTicks": return Twice(Data.GetUserTicks(sSessionKey));
                case "GetUserStats": return Twice(Data.GetUserStats(sSessionKey));
                case "GetActivityReports": return Twice(Data.GetActivityReports(sSessionKey));
                case "InviteFriendsByEmail": return Json(Data.InviteFriendsByEmail(sSessionKey, (string)mapArgs["sEmail"]) ? "OK" : "INVALID_EMAIL");
                case "ListAvailableFacebookFriends": return Twice(Data.ListAvailableFacebookFriends(sSessionKey));
                case "GetNewNotifications": return Twice(Data.GetNewNotifications(sSessionKey, ReadDate(mapArgs["dtLastCheck"])));
                case "GetMinimalRankingItems": return Twice(Data.GetMinimalRankingItems(sSessionKey));
                default: throw new ArgumentException("unknown operation " + sOperation);
            }
        }

        private string Json(object objValue)
        {
            return _objSerializer.Serialize(objValue);
        }

        private string Twice(object objValue)
        {
            return Json(Json(objValue));
        }

        /// <summary>012 sends "/Date(ms)/" (its local clock labelled UTC); Mono's serializer already turns it into a DateTime.</summary>
        private static DateTime ReadDate(object objValue)
        {
            if (objValue is DateTime) return DateTime.SpecifyKind((DateTime)objValue, DateTimeKind.Unspecified);
            string sValue = (string)objValue;
            long lMilliseconds = long.Parse(sValue.Substring(sValue.IndexOf('(') + 1).TrimEnd(')', '/'));
            return new DateTime(1970, 1, 1).AddMilliseconds(lMilliseconds);
        }
    }
}
