using System;
using JaldeFen.Basics.Entities;
using MelnoNia.Core.Entities;
using System.Web;
using JaldeFen.Exception;
using MelnoNia.Core.DAO;

namespace MelnoNia.Core
{
    /// <summary>
    /// Responsible by keeping the methods related to the login service(s).
    /// </summary>
    public class OFCNETLoginServices
    {
        /// <summary>
        /// Method responsible by autenticate the user on the system.
        /// </summary>
        public static OFCNETBasicSession Login(String sEmail, 
            String sPassword, HttpRequest objRequest)
        {
            // Loads the user from the email and password and generates the session key. The login
            // event is logged only after both succeed.
            OFCNETBasicSession objSessionInfo = 
                new OFCNETBasicSession(sEmail, sPassword);
            // IsValid measures expiration from BRAVAFENLogger.GetLastEventDate, so this login
            // event feeds that check.
            GenerateLogService(objSessionInfo, objRequest);
                
            return objSessionInfo;
        }

        /// <summary>
        /// Method responsible by autenticate the user on the system.
        /// </summary>
        public static OFCNETBasicSession LoginWithSessionKey(string sSessionKey, HttpRequest objRequest)
        {
            // Unlike Login, this logs no event and does not call IsValid. objRequest is not used.
            OFCNETBasicSession objSessionInfo =
                new OFCNETBasicSession(sSessionKey);
            return objSessionInfo;
        }

        /// <summary>
        /// Method responsible by generating a log service.
        /// </summary>
        private static void GenerateLogService(OFCNETBasicSession objSessionInfo, HttpRequest objRequest)
        {
            BRAVAFENLogger.LogEvent(objSessionInfo, objRequest, new BRAVAFENLoginEvent());
        }

        /// <summary>
        /// Responsible by returning the session timeout.
        /// This information is retrieved from the database.
        /// </summary>
        public static int GetSessionTimeout()
        {
            // Requires DAOController to be initialized.
            return DAOController.DefaultManager.UserDAO.GetSessionTimeout();
        }

        #region Inner Classe(s)

        /// <summary>
        /// Event for a login.
        /// </summary>
        private class BRAVAFENLoginEvent : OFCIEvent
        {
            /// <summary>
            /// Stored as the event number of every login log entry.
            /// </summary>
            private const String CONST_S_EVENT_NUMBER = "BRAVAFENUserLogin";
            private const String CONST_S_EVENT_NAME = "User Logged In";
            private const String CONST_S_EVENT_DESCRIPTION = "";

            #region OFCIEvent Members

            public string Number
            { get { return BRAVAFENLoginEvent.CONST_S_EVENT_NUMBER; } }

            public string Name
            { get { return BRAVAFENLoginEvent.CONST_S_EVENT_NAME; } }

            public string Description
            { get { return BRAVAFENLoginEvent.CONST_S_EVENT_DESCRIPTION; } }

            #endregion
        }
        #endregion

    }
}
